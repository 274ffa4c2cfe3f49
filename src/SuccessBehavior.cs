/*
 * Drives one line of the mission summary. Each instance types out the text for its m_successState
 * one character at a time with a tick sound, and may reveal a diamond and a bucks bonus. The text
 * sits in a static table that each instance's first Tally rewrites in full, including the
 * completion time and the fat bucks total. Start reads from the GamePlay object's CNR_GameManager
 * whether this goal's reward is new. Tallying starts on the first Update, or on enable when
 * m_startOnEnable is set.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuccessBehavior : MonoBehaviour
{
	/// <summary>
	/// Only the three diamond states read a new-reward flag; START and TALLY_BUCKS keep m_newReward
	/// false.
	/// </summary>
	void Start()
    {
        GameObject gamePlay = GameObject.Find("GamePlay");
        m_cnrGameManager = gamePlay.GetComponent<CNR_GameManager>();

        switch (m_successState)
        {
            case SuccessState.TALLY_TIME:
                m_newReward = m_cnrGameManager.m_newTime;
                break;

            case SuccessState.TALLY_FIRST_BEAT:
                m_newReward = m_cnrGameManager.m_newBeat;
                break;

            case SuccessState.TALLY_DANGER_DIAMOND:
                m_newReward = m_cnrGameManager.m_newDanger;
                break;

            default:
                break;
        }
    }

    void Update()
    {
        // Without m_startOnEnable, the tally starts on the first Update.
        if (!m_startOnEnable)
        {
            m_tally = true;
        }

        Tally();
    }

    void OnEnable()
    {
        if (m_startOnEnable)
        {
            m_tally = true;
        }
    }

    void Tally()
    {
        if (!m_tally)
            return;

        // One-time setup: records the start time, decides the diamond reward and fills the shared
        // text table.
        if (m_init)
        {
            if (m_text == null)
            {
                m_text = GetComponent<TextMesh>();
            }

            m_startTime = Time.timeSinceLevelLoad;

            // Shown as 1 or 0 against the calling-card goal in the danger line.
            int currentCP = MissionManager.Get().DidCompleteCallingCardGoal(Application.loadedLevelName) ? 1 : 0;

            switch (m_successState)
            {
                case SuccessState.TALLY_TIME:
                    // A met goal shows the diamond, and its bucks amount is read for the +bucks
                    // label.
                    if (MissionManager.Get().DidCompleteTimeGoal(Application.loadedLevelName))
                    {
                        m_rewardDiamond = true;
                        m_bucksCount = MissionManager.Get().GetTimeDiamondBucks(Application.loadedLevelName);
                    }
                    break;

                case SuccessState.TALLY_FIRST_BEAT:
                    if (MissionManager.Get().DidCompleteItemUseGoal(Application.loadedLevelName))
                    {
                        m_rewardDiamond = true;
                        m_bucksCount = MissionManager.Get().GetBeatDiamondBucks(Application.loadedLevelName);
                    }
                    break;

                case SuccessState.TALLY_DANGER_DIAMOND:
                    if (MissionManager.Get().DidCompleteCallingCardGoal(Application.loadedLevelName))
                    {
                        m_rewardDiamond = true;
                        m_bucksCount = MissionManager.Get().GetDangerDiamondBucks(Application.loadedLevelName);
                    }
                    break;

                default:
                    break;
            }

            // Times go through FormatToTime; the fat bucks total uses the N0 format, which adds
            // group separators.
            SetInfo(SuccessState.TALLY_TIME, "COMPLETION TIME: " + FormatToTime(m_cnrGameManager.m_executionTime) + " / " + FormatToTime(MissionManager.Get().GetCompletionTimeGoal(Application.loadedLevelName)));
            SetInfo(SuccessState.TALLY_FIRST_BEAT, "LEVEL COMPLETED");
            SetInfo(SuccessState.TALLY_DANGER_DIAMOND, "DANGER DIAMOND: " + currentCP + " / " + MissionManager.Get().GetCallingCardGoal(Application.loadedLevelName));
            SetInfo(SuccessState.TALLY_BUCKS, "FAT BUCKS: " + InventoryManager.Get().GetFatBucks().ToString("N0"));

            if (m_rewardDiamond)
            {
                m_diamond.gameObject.SetActive(true);

                // A goal met on an earlier run shows the diamond without the New marker or the
                // bucks label.
                if (m_newReward)
                {
                    m_new.gameObject.SetActive(true);

                    // Adds a diamond only for a newly earned reward (FatBucksCounter.AddDiamond
                    // below counts it).
                    m_bucksText.gameObject.SetActive(true);
                    m_bucksText.text = "+" + m_bucksCount.ToString();
                    FatBucksCounter.AddDiamond();
                }
                else
                {
                    m_bucksText.gameObject.SetActive(false);
                }
            }

            m_cnrGameManager.m_inExecution = false;
            m_init = false;
        }

        if (m_text == null)
            return;

        // Looks up this instance's line in the shared table filled during setup.
        string info = m_info[m_successState];
        // Characters revealed grow by one per m_tallySpeed milliseconds, capped at the text
        // length; with the default of 1000 that is one per second, so a 20-character line takes 20
        // seconds.
        int count = Mathf.Min((int)((Time.timeSinceLevelLoad - m_startTime) * 1000f / m_tallySpeed), info.Length);
        // The tick sound plays only when the count changes, so it sounds once for each newly
        // revealed character.
        if (m_tallyCount != count)
        {
            m_tallyCount = count;
            GameManager.PlaySound(m_tallySound);
        }
        m_text.text = info.Substring(0, m_tallyCount);
    }

    /// <summary>
    /// Formats seconds as MM:SS.hh with two-digit hundredths, e.g. 75.5 gives 01:15.50; minutes are
    /// not wrapped, so 3600 gives 60:00.00.
    /// </summary>
    private string FormatToTime(float t)
    {
        int seconds = ((int)t) % 60;
        int minutes = (int)(t / 60f);
        int milliseconds = (int)((t - (int)t) * 100f);

        string minutesText = (minutes < 10 ? "0" : string.Empty) + minutes + ":";
        string secondsText = (seconds < 10 ? "0" : string.Empty) + seconds + ".";
        string millisecondsText = (milliseconds < 10 ? "0" : string.Empty) + milliseconds;
        return minutesText + secondsText + millisecondsText;
    }

    public enum SuccessState
    {
        START,
        TALLY_FIRST_BEAT,
        TALLY_TIME,
        TALLY_DANGER_DIAMOND,
        TALLY_BUCKS
    };

    /// <summary>
    /// Inserts the text, or replaces it if the state already has an entry in the shared table.
    /// </summary>
    private void SetInfo(SuccessState successState, string info)
    {
        if (m_info.ContainsKey(successState))
            m_info[successState] = info;
        else
            m_info.Add(successState, info);
    }

    /// <summary>
    /// Milliseconds per revealed character.
    /// </summary>
    public float m_tallySpeed = 1000;
    public SuccessState m_successState;
    public TextMesh m_text;
    public Transform m_diamond;
    public Transform m_new;
    public bool m_startOnEnable;
    public TextMesh m_bucksText;

    /// <summary>
    /// Static, so every instance shares it and it persists across scene loads.
    /// </summary>
    protected static Dictionary<SuccessState, string> m_info = new Dictionary<SuccessState, string>();

    private float m_startTime;
    private int m_tallyCount;
    /// <summary>
    /// True until the one-time setup in Tally has run.
    /// </summary>
    private bool m_init = true;
    private bool m_tally;
    private bool m_rewardDiamond;
    private bool m_newReward;
    private CNR_GameManager m_cnrGameManager;
    private int m_bucksCount;
    public string m_tallySound;
}
