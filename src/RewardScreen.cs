/*
 * Works out and presents the rewards earned by finishing the loaded level. SetRewards applies
 * unlocks for missions, accomplices, items and boroughs through the mission, inventory and store
 * managers. It fills the m_rewards slots in order, counting them in m_numRewards, then saves and
 * returns the count; SuccessScreen calls it before Show. Once Show starts the intro animation,
 * Update waits for that animation to stop, reveals one slot at a time as each slot's typewriter
 * text finishes, and then shows the end buttons. Text meshes filled from string IDs are remembered
 * so OnLanguageChanged can translate them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardScreen : MonoBehaviour
{
    /// <summary>
    /// Pairs a slot's text mesh with the string ID its caption was translated from, so the caption
    /// can be read again in another language.
    /// </summary>
    struct RewardInformation
    {
        public TextMesh TextMeshReference;
        public string StringID;

        public RewardInformation(TextMesh textMeshReference, string stringID)
        {
            TextMeshReference = textMeshReference;
            StringID = stringID;
        }
    }

    /// <summary>
    /// One reward slot set up in the inspector: m_gameObj is activated to reveal it, m_icon's
    /// material receives the reward texture, and m_text receives the translated caption.
    /// </summary>
    [Serializable]
    public class RewardElement
    {
        public GameObject m_gameObj;
        public GameObject m_icon;
        public TextMesh m_text;
    }
    
    public GameObject m_endButtons;
    public List<RewardElement> m_rewards;

    /// <summary>
    /// Slot being revealed by Update; it climbs from 0 to m_numRewards and then stays there.
    /// </summary>
    private int m_curRewardIndex;
    /// <summary>
    /// Animation state from the previous frame; a change from true to false marks the end of the
    /// intro animation.
    /// </summary>
    private bool m_wasPlayingAnimation;
    /// <summary>
    /// False until the intro animation ends; after that, Update reveals slots instead of watching
    /// the animation.
    /// </summary>
    private bool m_startInfo;
    /// <summary>
    /// Number of slots SetRewards filled; while it runs, this is also the next free slot index.
    /// </summary>
    private int m_numRewards;
    /// <summary>
    /// Only slots captioned from a string ID are listed here; caught-robber slots are not added, so
    /// their text is not retranslated.
    /// </summary>
    private List<RewardInformation> mRecentlyUnlockedRewards = new List<RewardInformation>();

    /// <summary>
    /// Fills slots from index 0 in a fixed order: accomplices, items, boroughs, then caught
    /// robbers. Each unlock is applied as a side effect. m_numRewards is reset here, but
    /// mRecentlyUnlockedRewards is not cleared. Slots are indexed by the running count, so
    /// m_rewards needs one element per reward earned.
    /// </summary>
    public int SetRewards()
    {
        m_numRewards = 0;
        //unlock new levels
        MissionManager missionManager = MissionManager.Get();
        string currentLevel = Application.loadedLevelName;
        string[] missions = missionManager.GetRewardMissions(currentLevel);

        // Only missions still LOCKED are touched, so replaying a level whose missions were already
        // unlocked neither unlocks anything nor shows a borough popup.
        for (int missionIndex = 0; missionIndex < missions.Length; ++missionIndex)
        {
            if (missionManager.GetMissionState(missions[missionIndex]) == LevelSelection.LevelSelectState.LOCKED)
            {
                // didUnlock is whatever SetMissionState reports; only the first reward mission,
                // when it reports a change, is passed on to BoroughSelect.
                bool didUnlock = missionManager.SetMissionState(missions[missionIndex], LevelSelection.LevelSelectState.UNLOCKED);

                //if the first mission is played first time then unlock the next one
                if (missionIndex == 0 && didUnlock)
                {
                    BoroughSelect.SetLastUnlockedMission(missions[missionIndex]);
                }

                //check unlock boroughs
                string boroughToUnlock = missionManager.GetRewardBorough(currentLevel);
                // Evaluated inside the mission loop, so it runs once for each mission unlocked
                // here; an empty value or "None" means there is no borough reward.
                if (boroughToUnlock != string.Empty && boroughToUnlock != "None")
                {
                    // For a Brooklyn reward, the popup appears only when the Bronx is still listed
                    // as next to unlock, has not been purchased, and costs more diamonds than the
                    // player holds; any other borough name always gets the popup.
                    if (boroughToUnlock == "BROOKLYN")
                    {
                        BoroughSelect.BoroughInfo bronxBoroughInfo = null;
                        foreach (BoroughSelect.BoroughInfo b in BoroughSelect.m_nextBoroughsToUnlock)
                        {
                            if (b.name.ToUpper() == "BRONX" && !BronxHasBeenPurchased())
                            {
                                bronxBoroughInfo = b;
                                break;
                            }
                        }

                        if (bronxBoroughInfo != null && GameManager.Instance.m_globalDiamondCount < bronxBoroughInfo.diamondsToUnlock)
                        {
                            List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
                            Popup.ButtonInfo ok = new Popup.ButtonInfo();
                            ok.m_text = "OK";
                            buttons.Add(ok);
                            // The message key is built from the borough name, e.g. GOTO_BROOKLYN;
                            // only the OK button's text is set.
                            PopupCreator.CreatePopup(StringTranslator.GetString("GOTO_TITLE"), StringTranslator.GetString("GOTO_" + boroughToUnlock), buttons);
                        }
                    }
                    else
                    {
                        List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
                        Popup.ButtonInfo ok = new Popup.ButtonInfo();
                        ok.m_text = "OK";
                        buttons.Add(ok);
                        PopupCreator.CreatePopup(StringTranslator.GetString("GOTO_TITLE"), StringTranslator.GetString("GOTO_" + boroughToUnlock), buttons);
                    }
                }
            }
        }

        //unlock accomplices
        string[] accompliceToUnlock = missionManager.GetRewardAccomplice(currentLevel);
        // A slot is filled only when the name is neither empty nor "None" and UnlockAccomplice
        // returns true; short-circuit evaluation keeps placeholder names away from the inventory.
        for (int i = 0; i < accompliceToUnlock.Length; i++)
        {
            if (accompliceToUnlock[i] != string.Empty && accompliceToUnlock[i] != "None" && InventoryManager.Get().UnlockAccomplice(accompliceToUnlock[i]))
            {
                // Keys use the upper-cased name, e.g. an accomplice named Hacker gives
                // UNLOCKED_HACKER for the caption and HACKER_NAME for the texture lookup.
                m_rewards[m_numRewards].m_text.text = StringTranslator.GetString("UNLOCKED_" + accompliceToUnlock[i].ToUpper());
                m_rewards[m_numRewards].m_icon.renderer.material.mainTexture = InventoryManager.Get().GetRobberTexture((accompliceToUnlock[i].ToUpper() + "_NAME"));
                // The same key is stored with the text mesh so OnLanguageChanged can translate it
                // again.
                mRecentlyUnlockedRewards.Add(new RewardInformation(m_rewards[m_numRewards].m_text, "UNLOCKED_" + accompliceToUnlock[i].ToUpper()));
                ++m_numRewards;
            }
        }

        //unlock items
        string[] itemToUnlock = missionManager.GetRewardItem(currentLevel);
        for (int i = 0; i < itemToUnlock.Length; i++)
        {
            // Item names go into the UNLOCKED_ key as given, without upper-casing, and a slot is
            // filled only when Store.UnlockItem returns true.
            if (itemToUnlock[i] != string.Empty && itemToUnlock[i] != "None" && Store.UnlockItem(itemToUnlock[i], false, null))
            {
                m_rewards[m_numRewards].m_text.text = StringTranslator.GetString("UNLOCKED_" + itemToUnlock[i]);
                m_rewards[m_numRewards].m_icon.renderer.material.mainTexture = Store.Get().GetIcon(Store.GetItemWithName(itemToUnlock[i]));
                mRecentlyUnlockedRewards.Add(new RewardInformation(m_rewards[m_numRewards].m_text, "UNLOCKED_" + itemToUnlock[i]));
                ++m_numRewards;
            }
        }

        //check for new boroughs
        foreach (BoroughSelect.BoroughInfo b in BoroughSelect.m_nextBoroughsToUnlock)
        {
            // Null entries in the static borough list are skipped.
            if (b == null)
                continue;

            // A borough counts as this level's reward only when its name matches exactly,
            // including case.
            string boroughReward = missionManager.GetRewardBorough(currentLevel);
            bool boroughUnlocked = b.name.Equals(boroughReward);

            // A locked borough opens when the player's global diamonds reach its price or when
            // this level rewards it by name; boroughs already unlocked fall to the else branch.
            if (b.locked && (GameManager.Instance.m_globalDiamondCount >= b.diamondsToUnlock || boroughUnlocked))
            {
                string boroughName = b.name.ToUpper();

                // Names containing _LOST are skipped entirely, so they are neither shown nor
                // unlocked here.
                if (boroughName.Contains("_LOST"))
                {
                    continue;
                }

                // Manhattan names swap their first two underscore-separated parts, e.g.
                // MANHATTAN_X becomes X_MANHATTAN, before the texture and string keys are built.
                if (boroughName.Contains("MANHATTAN"))
                {
                    string[] partsOfBoroughName = boroughName.Split('_');

                    if (boroughName.Contains("_LOST"))
                    {
                        boroughName = partsOfBoroughName[1] + '_' + partsOfBoroughName[0] + '_' + partsOfBoroughName[2];
                    }
                    else
                    {
                        boroughName = partsOfBoroughName[1] + '_' + partsOfBoroughName[0];
                    }
                }

                // Only an unlock paid for by diamond count gets a reward slot; a borough opened
                // purely as this level's reward is unlocked below without being shown.
                if (GameManager.Instance.m_globalDiamondCount >= b.diamondsToUnlock)
                {
                    //show the newly unlocked borough
                    Texture2D boroughImage = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_UNLOCK_" + boroughName, typeof(Texture2D));
                    // The large unlock icon is loaded from Resources by the adjusted name; if no
                    // such texture exists, the load yields null.
                    m_rewards[m_numRewards].m_text.text = StringTranslator.GetString("UNLOCKED_" + boroughName);
                    m_rewards[m_numRewards].m_icon.renderer.material.mainTexture = boroughImage;
                    mRecentlyUnlockedRewards.Add(new RewardInformation(m_rewards[m_numRewards].m_text, "UNLOCKED_" + boroughName));
                    ++m_numRewards;
                }

                //allow future unlocks
                missionManager.SetMissionState(StringTranslator.GetString("FIRST_LEVEL_" + b.name), LevelSelection.LevelSelectState.UNLOCKED);
                // The first mission's name is read through StringTranslator and also stored as
                // lastUnlockedMission; clearing locked keeps this borough out of the branch on
                // later calls.
                b.lastUnlockedMission = StringTranslator.GetString("FIRST_LEVEL_" + b.name);
                b.locked = false;
            }
            else
            {
                // Reached by boroughs already unlocked and by locked ones that are neither
                // affordable nor rewarded; only the Bronx is handled here.
                string boroughName = b.name.ToUpper();

                if (boroughName.Contains("_LOST"))
                {
                    continue;
                }

                if (boroughName.Contains("BRONX"))
                {
                    // A purchase through the store also counts, even when the player has too few
                    // diamonds.
                    if (GameManager.Instance.m_globalDiamondCount >= b.diamondsToUnlock || BronxHasBeenPurchased())
                    {
                        string key = StringTranslator.GetString("DIAMONDUNLOCK_LEVEL_" + b.name);

                        // The Bronx diamond level opens only while it is still LOCKED and the
                        // tutorial mission is at least UNLOCKED; this comparison relies on the
                        // order of the LevelSelectState values.
                        if (missionManager.GetMissionState(key) == LevelSelection.LevelSelectState.LOCKED && missionManager.GetMissionState("Tutorial_Hacker_Tool_Alarm") >= LevelSelection.LevelSelectState.UNLOCKED)
                        {
                            missionManager.SetMissionState(key, LevelSelection.LevelSelectState.UNLOCKED);

                            //show the newly unlocked bronx level
                            Texture2D boroughImage = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_UNLOCK_" + boroughName, typeof(Texture2D));
                            m_rewards[m_numRewards].m_text.text = StringTranslator.GetString("UNLOCKED_" + boroughName);
                            m_rewards[m_numRewards].m_icon.renderer.material.mainTexture = boroughImage;
                            mRecentlyUnlockedRewards.Add(new RewardInformation(m_rewards[m_numRewards].m_text, "UNLOCKED_" + boroughName));
                            ++m_numRewards;
                        }
                    }
                }
            }
        }

        //check for caught robbers
        List<RobberInfo> robbers = InventoryManager.Get().Robbers;
        // Caught robbers fill the last slots and are not recorded for retranslation.
        int robberCount = robbers.Count;
        for (int i = 0; i < robberCount; ++i)
        {
            // Robbers with no owner object are skipped; an owner must carry a Robber component.
            if (robbers[i].GetOwner() != null && robbers[i].GetOwner().GetComponent<Robber>().IsCaught)
            {
                m_rewards[m_numRewards].m_text.text = StringTranslator.GetString("CAUGHT_" + robbers[i].GetNameText());
                m_rewards[m_numRewards].m_icon.renderer.material.mainTexture = robbers[i].GetTexture();
                ++m_numRewards;
            }
        }

        // Saves every unlock change made above in one call before returning the count.
        SaveManager.Save();

        return m_numRewards;
    }

    /// <summary>
    /// Activates the screen and starts its PlayAnim intro, keyed by the object name; Update watches
    /// the Animation component to know when the intro ends.
    /// </summary>
    public void Show()
    {
        gameObject.SetActive(true);
        gameObject.GetComponent<PlayAnim>().StartAction(gameObject.name);
    }
	
    // Update is called once per frame
    void Update()
    {
	    // First phase: wait for the frame where the animation goes from playing to stopped.
	    // m_wasPlayingAnimation starts false, so an animation that is never seen playing never
	    // starts the reveal.
	    if (!m_startInfo)
	    {
            if (m_wasPlayingAnimation && !animation.isPlaying)
            {
                m_curRewardIndex = 0;
                m_rewards[m_curRewardIndex].m_gameObj.SetActive(true);
                m_startInfo = true;

                // The panel tabs are shown again once the rewards begin to appear.
                PanelManager.Get().ShowPanelTab("PausePanel");
                PanelManager.Get().ShowPanelTab("StorePanel");
                PanelManager.Get().ShowPanelTab("AccomplicePanel");
            }

            m_wasPlayingAnimation = animation.isPlaying;
	    }
        else
        { 
            // Second phase: move past the current slot once its TypewriteText reports done, or at
            // once if it has none; this reveals slots one after another, at most one per frame.
            int oldRewardIndex = m_curRewardIndex;
            if (m_curRewardIndex < m_numRewards)
            {
                TypewriteText tw = m_rewards[m_curRewardIndex].m_text.GetComponent<TypewriteText>();
                if (tw)
                {
                    if (tw.IsDone())
                        ++m_curRewardIndex;
                }
                else
                    ++m_curRewardIndex;
            }

            // A new index either reveals the next slot or, past the last one, shows the panels and
            // end buttons; the index then stays at m_numRewards, so this runs once.
            if (m_curRewardIndex != oldRewardIndex)
            {
                if (m_curRewardIndex < m_numRewards)
                {
                    m_rewards[m_curRewardIndex].m_gameObj.SetActive(true);
                }
                else
                {
                    //loaded from rewards after a simple mission
                    PanelManager.Get().Show();
                    m_endButtons.SetActive(true);
                    m_endButtons.animation.Play();

                    HideContinueButton();
                }
            }
	    }
    }

    /// <summary>
    /// The child named 2_Next is shown only when the level lists exactly one reward mission, that
    /// mission is non-empty, and it is no longer LOCKED; with several reward missions the button is
    /// hidden. If there is no such child, nothing changes.
    /// </summary>
    private void HideContinueButton()
    {
        //if this is the last mission, don't show the next option
        Transform nextButton = m_endButtons.transform.Find("2_Next");
        if (nextButton != null)
        {
            bool showNextButton = false;
            string[] missions = MissionManager.Get().GetRewardMissions(Application.loadedLevelName);
            if (missions.Length == 1)
            {
                if (missions[0] != null && missions[0] != string.Empty &&
                    MissionManager.Get().GetMissionState(missions[0]) != LevelSelection.LevelSelectState.LOCKED)
                {
                    showNextButton = true;
                }
            }
            nextButton.gameObject.SetActive(showNextButton);
        }
    }

    /// <summary>
    /// Static entry point that finds the object named RewardScreen and rewrites each remembered
    /// text mesh from its stored string ID in the current language. It does nothing when that
    /// object is absent. Destroyed meshes compare equal to null through Unity's overload, so they
    /// are skipped.
    /// </summary>
    public static void OnLanguageChanged()
    {
        RewardScreen reward = GameObject.Find("RewardScreen") != null ? GameObject.Find("RewardScreen").GetComponent<RewardScreen>() : null;

        if (reward != null)
        {
            foreach (RewardInformation rewardInfo in reward.mRecentlyUnlockedRewards)
            {
                if (rewardInfo.TextMeshReference != null)
                {
                    rewardInfo.TextMeshReference.text = StringTranslator.GetString(rewardInfo.StringID);
                }
            }
        }
    }

    /// <summary>
    /// Counts as not purchased when there is no Store instance.
    /// </summary>
    bool BronxHasBeenPurchased()
    {
        if (Store.Get() != null)
        {
            return Store.Get().HasBoroughBeenPurchased("BRONX");
        }

        return false;
    }
}
