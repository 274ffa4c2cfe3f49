/*
 * Runs the borough layer of the level-selection map. It binds each configured borough to a tagged
 * selectable object and derives lock state and completion from the MissionManager states of the
 * borough's child level objects. The active borough and its last-unlocked mission live in static
 * fields, so they carry over when the scene is loaded again. Start binds the boroughs, refreshes
 * lock state, picks the initial or the previously active borough and fires its Relay, can jump
 * straight into it, and then loads the bail text. SetBorough swaps the remembered mission between
 * the outgoing and the incoming borough, and static hooks pick the translation key for the zone
 * title.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Cinema;

public class BoroughSelect : MonoBehaviour
{
    /// <summary>
    /// Translation key used as the zone-name default and restored by OnDeselectedBorough.
    /// </summary>
    private const string NEW_YORK_CITY_NAME = "NEW_YORK_CITY_NAME";
    /// <summary>
    /// Assigned at the start of Start; static SetBorough does nothing until it is set.
    /// </summary>
    public static BoroughSelect Instance;
    /// <summary>
    /// Filled at the end of Start with a new list that holds the same BoroughInfo references as
    /// m_boroughLevelHolder, so changes to an entry show through both lists.
    /// </summary>
    public static List<BoroughInfo> m_nextBoroughsToUnlock;
    /// <summary>
    /// Empty means no borough has been chosen yet, and Start then falls back to m_initialBorough.
    /// </summary>
    private static string m_activeBoroughName = string.Empty;
    /// <summary>
    /// Mission remembered for the active borough; SetBorough saves it into the outgoing borough's
    /// entry and loads the incoming borough's value.
    /// </summary>
    private static string m_lastUnlockedMission = string.Empty;
    public List<BoroughInfo> m_boroughLevelHolder;
    /// <summary>
    /// Must equal some levelsObject name, because Start looks up that borough's selectable and
    /// calls GetComponent on the result without a null check.
    /// </summary>
    public string m_initialBorough = "BROOKLYN";
    /// <summary>
    /// Started by Start when it re-enters the previously active borough, and by BoroughSelection
    /// when an unlocked borough with a finished connection line is activated.
    /// </summary>
    public Action m_goBoroughAction;
    public Action m_goLevelAction;
    public string lostLevelsSuffix = "_LOST";
    /// <summary>
    /// One-shot flag: Start clears it after using it to stay on the city map instead of jumping
    /// into the active borough.
    /// </summary>
    public static bool stayOnOverallMap = false;
    public static bool onLostLevels = false;
    public TextMesh zoneTitle;

    // UI stuff
    static string sCurrentZoneName = NEW_YORK_CITY_NAME;

    /// <summary>
    /// Scene name that UpdateZoneName checks before touching the ZoneName object.
    /// </summary>
    static string LEVEL_SELECTION_NAME = "2_Selection";


    /// <summary>
    /// Per-borough setup; the hidden fields are filled at runtime, name and selectableObject by
    /// Start and lastUnlockedMission by SetBorough.
    /// </summary>
    [Serializable]
    public class BoroughInfo
    {
        [HideInInspector]
        public string name;
        [HideInInspector]
        public bool locked;
        [HideInInspector]
        public GameObject selectableObject;
        [HideInInspector]
        public string lastUnlockedMission;

        public GameObject levelsObject;
        public int diamondsToUnlock;

        /// <summary>
        /// Set by InitializeBoroughBailInformation when a parsed line's BoroughName equals this
        /// entry's name; stays null otherwise.
        /// </summary>
        public BoroughBailInformation BailInformation = null;
    }

    public static string GetActiveBoroughName()
    {
        return m_activeBoroughName;
    }

    public static void SetLastUnlockedMission(string missionName)
    {
        m_lastUnlockedMission = missionName;
    }

    public static string GetLastUnlockedMission()
    {
        return m_lastUnlockedMission;
    }

    private void Start()
    {
        // Set first so that the SetBorough calls further down do not return early.
        Instance = this;

        // Prevent needing to bind if we don't we have to.
        if (!zoneTitle)
        {
            // Fallback lookup by object name, used only when no TextMesh was assigned in the
            // inspector.
            GameObject zoneNameObject = GameObject.Find("ZoneName");
            if (zoneNameObject)
            {
                zoneTitle = zoneNameObject.GetComponent<TextMesh>();
            }
        }

        // A borough with no selectable gets the first tagged object in the returned array whose
        // name is contained in its levelsObject name.
        GameObject[] objects = GameObject.FindGameObjectsWithTag("SELECT_BOROUGH");
        foreach (BoroughInfo boroughInfo in m_boroughLevelHolder)
        {
            if (boroughInfo.selectableObject == null)
            {
                foreach (GameObject go in objects)
                {
                    if (boroughInfo.levelsObject.name.Contains(go.name))
                    {
                        boroughInfo.selectableObject = go;
                        break;
                    }
                }
            }

            // Other lookups such as SetBorough, GetActiveBorough and the bail-info matching
            // compare against this copied name, so it has to be set before they run.
            boroughInfo.name = boroughInfo.levelsObject.name;
        }

        RefreshLockState();

        // The short-circuit keeps GetTotalJobsUnlocked from running on an empty name; the fallback
        // also applies when the remembered borough has no unlocked jobs.
        if (m_activeBoroughName == string.Empty || GetTotalJobsUnlocked(m_activeBoroughName) <= 0)
        {
            SetBorough(m_initialBorough);
            Relay relay = GetBoroughSelectable(m_initialBorough).GetComponent<Relay>();
            if (relay)
            {
                relay.StartAction(name + "-" + this.GetType().ToString());
            }

            BoroughSelected selected = GetComponent<BoroughSelected>();
            // Requires a BoroughSelected component on this object; false keeps the view on the
            // city map.
            selected.SetJumpToBorough(false);
        }
        else
        {
            SetBorough(m_activeBoroughName);
            Relay relay = GetBoroughSelectable(m_activeBoroughName).GetComponent<Relay>();
            if (relay)
            {
                relay.StartAction(name + "-" + this.GetType().ToString());
            }

            // Returning to a borough that still has unlocked jobs jumps into it, unless the
            // one-shot stayOnOverallMap flag asks to stay on the map.
            if (!stayOnOverallMap)
            {
                BoroughSelected selected = GetComponent<BoroughSelected>();
                selected.SetJumpToBorough(true);

                
                if (m_goBoroughAction != null)
                {
                    m_goBoroughAction.StartAction(name + "-" + this.GetType().ToString());
                }
            }
            else
            {
                // Cleared so that the next load jumps into the borough again.
                stayOnOverallMap = false;
            }
        }
        m_nextBoroughsToUnlock = new List<BoroughInfo>(m_boroughLevelHolder);

        // Runs after the loop above has set every borough name, because the bail lines are matched
        // by name.
        InitializeBoroughBailInformation();
    }

    public bool GetIsJumping()
    {
        // Returns false when no BoroughSelected component is attached.
        BoroughSelected selected = GetComponent<BoroughSelected>();
        if (selected)
        {
            return selected.IsJumping();
        }
        return false;
    }

    /// <summary>
    /// Selects the active borough again without jumping into it. Its selectable must have a
    /// Relay-bearing object with a TranslateHere child, which becomes the LineController selection.
    /// </summary>
    public void SelectLastBorough()
    {
        SetBorough(m_activeBoroughName);

        GameObject go = GetBoroughSelectable(m_activeBoroughName);
        Relay relay = go.GetComponent<Relay>();
        if (relay)
        {
            relay.StartAction(name + "-" + this.GetType().ToString());
        }

        BoroughSelected selected = GetComponent<BoroughSelected>();
        selected.SetJumpToBorough(false);

        LineController.selectedObject = go.GetComponentInChildren<TranslateHere>().gameObject;

        for (int i = 0; i < m_boroughLevelHolder.Count; ++i)
        {
            if (m_boroughLevelHolder[i].name == m_activeBoroughName)
            {
                m_boroughLevelHolder[i].lastUnlockedMission = m_lastUnlockedMission;
                break;
            }
        }
    }

    /// <summary>
    /// First loop stores the current mission into the outgoing borough, second loads the incoming
    /// one's. Example: active A holds m1, SetBorough("B") writes m1 into A's entry, then takes B's
    /// stored mission. An unknown name still becomes active but keeps the previous mission.
    /// </summary>
    public static void SetBorough(string name)
    {
        if (!Instance)
        {
            return;
        }

        for (int i = 0; i < Instance.m_boroughLevelHolder.Count; ++i)
        {
            if (Instance.m_boroughLevelHolder[i].name == m_activeBoroughName)
            {
                Instance.m_boroughLevelHolder[i].lastUnlockedMission = m_lastUnlockedMission;
                break;
            }
        }

        m_activeBoroughName = name;

        for (int i = 0; i < Instance.m_boroughLevelHolder.Count; ++i)
        {
            if (Instance.m_boroughLevelHolder[i].name == m_activeBoroughName)
            {
                m_lastUnlockedMission = Instance.m_boroughLevelHolder[i].lastUnlockedMission;
                break;
            }
        }
    }

    /// <summary>
    /// Matches on levelsObject.name and returns null when no borough has that name.
    /// </summary>
    public GameObject GetBorough(string boroughName)
    {
        for (int i = 0; i < m_boroughLevelHolder.Count; ++i)
        {
            if (m_boroughLevelHolder[i].levelsObject.name == boroughName)
            {
                return m_boroughLevelHolder[i].levelsObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetBorough but returns the bound selectable, which can itself be null if
    /// Start found no tagged match.
    /// </summary>
    GameObject GetBoroughSelectable(string boroughName)
    {
        for (int i = 0; i < m_boroughLevelHolder.Count; ++i)
        {
            if (m_boroughLevelHolder[i].levelsObject.name == boroughName)
            {
                return m_boroughLevelHolder[i].selectableObject;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns -1 when the name matches no borough.
    /// </summary>
    public int GetDiamondsToUnlockBorough (string boroughName)
    {
        for (int i = 0; i < m_boroughLevelHolder.Count; ++i)
        {
            if (m_boroughLevelHolder[i].levelsObject.name == boroughName)
            {
                return m_boroughLevelHolder[i].diamondsToUnlock;
            }
        }
        return -1;
    }

    /// <summary>
    /// Each direct child of the borough's levels object counts as one job; an unknown name gives 0.
    /// </summary>
    public int GetTotalJobsInBorough(string boroughName)
    {
        GameObject levels = GetBorough(boroughName);

        if (levels != null)
        {
            return levels.transform.GetChildCount();
        }

        return 0;
    }

    /// <summary>
    /// Counts direct children whose mission state, keyed by the child's name, is anything other
    /// than LOCKED. The name must resolve to a borough, because the levels object is used without a
    /// null check.
    /// </summary>
    public int GetTotalJobsUnlocked(string boroughName)
    {
        GameObject levels = GetBorough(boroughName);

        int numChildren = levels.transform.GetChildCount();
        int totalUnlocked = 0;

        for (int i = 0; i < numChildren; ++i)
        {
            GameObject child = levels.transform.GetChild(i).gameObject;

            if (MissionManager.Get().GetMissionState(child.name) != LevelSelection.LevelSelectState.LOCKED)
            {
                ++totalUnlocked;
            }
        }

        return totalUnlocked;
    }

    /// <summary>
    /// A borough counts as unlocked as soon as any one of its jobs is not LOCKED.
    /// </summary>
    public bool IsBoroughUnlocked(string boroughName)
    {
        return GetTotalJobsUnlocked(boroughName) > 0;
    }

    /// <summary>
    /// Each mission is worth four points: three goals plus one for completion. Only missions at
    /// UNLOCKED or above score. The method also upgrades a plain UNLOCKED state to reflect goals
    /// already met, and it returns the total goals met through diamondsAcquired.
    /// </summary>
    public int BoroughPercentCompletion(string boroughName, out int diamondsAcquired)
    {
        GameObject levels = GetBorough(boroughName);
        diamondsAcquired = 0;

        int numChildren = levels.transform.GetChildCount();
        // Example: two missions give 8 points, and one completed mission with two goals scores 3,
        // so the result is 3 / 8 * 100 = 37.5, truncated to 37.
        int totalPoints = numChildren * 4;
        float curPoints = 0.0f;

        for (int i = 0; i < numChildren; ++i)
        {
            GameObject child = levels.transform.GetChild(i).gameObject;

            LevelSelection.LevelSelectState state = MissionManager.Get().GetMissionState(child.name);

            // Relies on the enum order, with UNLOCKED and the COMPLETED_ values ranked above
            // LOCKED.
            if (state >= LevelSelection.LevelSelectState.UNLOCKED)
            {
                int numGoalsCompleted = 0;

                if (MissionManager.Get().DidCompleteTimeGoal(child.name))
                {
                    ++curPoints;
                    ++numGoalsCompleted;
                }

                if (MissionManager.Get().DidCompleteItemUseGoal(child.name))
                {
                    ++curPoints;
                    ++numGoalsCompleted;
                }

                if (MissionManager.Get().DidCompleteCallingCardGoal(child.name))
                {
                    ++curPoints;
                    ++numGoalsCompleted;
                }

                // State is unlocked - first time viewing current state of diamonds
                // - Update state to indicate current status of diamonds completed
                if (numGoalsCompleted > 0 && state == LevelSelection.LevelSelectState.UNLOCKED)
                {
                    // Offsets from COMPLETED_0 by the goal count, so two goals give the state two
                    // steps above COMPLETED_0.
                    MissionManager.Get().SetMissionState(child.name, (LevelSelection.LevelSelectState)((int)LevelSelection.LevelSelectState.COMPLETED_0 + numGoalsCompleted));
                }

                if (state >= LevelSelection.LevelSelectState.COMPLETED_0)
                {
                    ++curPoints;
                }

                diamondsAcquired = diamondsAcquired + numGoalsCompleted;
            }
        }

        // The float result is truncated by the int cast, not rounded.
        return (int)(curPoints / totalPoints * 100.0f);
    }

    /// <summary>
    /// Marks a borough as locked exactly when none of its jobs is unlocked; a null list is skipped.
    /// </summary>
    public void RefreshLockState()
    {
        if (m_boroughLevelHolder != null)
        {
            foreach (BoroughInfo bi in m_boroughLevelHolder)
            {
                if (GetTotalJobsUnlocked(bi.levelsObject.name) == 0)
                {
                    bi.locked = true;
                }
                else
                {
                    bi.locked = false;
                }
            }
        }
    }

    /// <summary>
    /// Every borough must have a bound selectableObject here; boroughs without a BoroughSelection
    /// component are skipped.
    /// </summary>
    public void RefreshMaterials()
    {
        if (m_boroughLevelHolder != null)
        {
            foreach (BoroughInfo bi in m_boroughLevelHolder)
            {
                BoroughSelection m = bi.selectableObject.GetComponent<BoroughSelection>();
                if (m)
                {
                    m.RefreshMat();
                }
            }
        }
    }


    /// <summary>
    /// Loads the bail text resource, splits it on CR and LF characters and drops empty entries, so
    /// CRLF endings leave no blank lines. It skips the first line and parses each remaining line
    /// into a BoroughBailInformation.
    /// </summary>
    private void InitializeBoroughBailInformation()
    {
        TextAsset borough_info = Resources.Load("TextAssets/Borough_Information", typeof(TextAsset)) as TextAsset;

        if (borough_info != null)
        {
            // Fetch all lines
            string[] lines = borough_info.text.Split(Environment.NewLine.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            // Read in quotes and bail rating per borough
            List<BoroughBailInformation> bail_information = new List<BoroughBailInformation>();
            // Starts at index 1, so the first non-empty line is never parsed.
            for (int currLine = 1; currLine < lines.Length; ++currLine)
            {
                bail_information.Add(new BoroughBailInformation(lines[currLine]));
            }

            // Link textual information to the associated borough
            foreach (BoroughInfo borough in m_boroughLevelHolder)
            {
                // No break, so if several lines share a borough name, the last one wins.
                foreach (BoroughBailInformation borough_bail_info in bail_information)
                {
                    if (borough.name == borough_bail_info.BoroughName)
                    {
                        borough.BailInformation = borough_bail_info;
                    }
                }
            }
        }
        else
        {
            Debug.LogError("Error in { BoroughSelect.cs } : call to InitializeBoroughBailInformation failed! Unable to locate file: { TextAssets/Borough_Information.txt } or the file is not properly formatted!");
        }
    }

    /// <summary>
    /// Skips null entries and returns null when no entry carries the active name.
    /// </summary>
    public BoroughInfo GetActiveBorough()
    {
        foreach (BoroughInfo borough in m_boroughLevelHolder)
        {
            if (borough != null)
            {
                if (borough.name == m_activeBoroughName)
                {
                    return borough;
                }
            }
        }
    
        return null;
    }

    /// <summary>
    /// Clears only the remembered mission; the active borough name is kept.
    /// </summary>
    public static void Reset()
    {
        m_lastUnlockedMission = string.Empty;
    }

    /// <summary>
    /// Builds the key from the active name, so BROOKLYN gives BROOKLYN_NAME; the title text changes
    /// only when UpdateZoneName runs.
    /// </summary>
    public static void OnSelectedBorough()
    {
        sCurrentZoneName = m_activeBoroughName +  "_NAME";
    }

    public static void OnDeselectedBorough()
    {
        sCurrentZoneName = NEW_YORK_CITY_NAME;
    }

    public static void OnLanguageChanged()
    {
        UpdateZoneName();
    }

    /// <summary>
    /// Static, so it cannot use the zoneTitle field and finds the ZoneName object again on every
    /// call; outside the selection scene it does nothing.
    /// </summary>
    static private void UpdateZoneName()
    {
        if (Application.loadedLevelName == LEVEL_SELECTION_NAME)
        {
            GameObject go = GameObject.Find("ZoneName");
            TextMesh text = go != null ? go.GetComponent<TextMesh>() : null;

            if (text != null)
            {
                text.text = StringTranslator.GetString(sCurrentZoneName);
            }
        }
    }
}
