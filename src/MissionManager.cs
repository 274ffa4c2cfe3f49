/*
 * Builds a table of mission definitions from the Mission_Briefings CSV and tracks each mission's
 * progress: level state, times beaten, cash high score, revealed path and the three bonus goals.
 * Missions are keyed by their LevelName column. Lookups for unknown names return neutral defaults
 * rather than throwing, except in GetMissionsSkipped and IsMissionSetDone, which index the
 * dictionary directly. Progress is saved and loaded as JSON through delegates that the constructor
 * registers with SaveManager. Reset rebuilds the table from the CSV, which drops all progress;
 * LoadMissions then lays saved progress onto missions whose names still exist. The class also
 * computes completion and diamond statistics and builds the hint popup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SimpleJSON;

public class MissionManager 
{
    /// <summary>
    /// Four hint slots. SetHintItems writes them and CreateHintPopup reads them. When slot 0 holds
    /// defaultHint, the popup shows only the reveal-path tip and ignores the other slots.
    /// </summary>
    public string[]	hintItems			= new string[4]{string.Empty,string.Empty,string.Empty,string.Empty}; 
    public string	defaultHint			= "HeistPlanner";
    /// <summary>
    /// Keyed by the CSV LevelName column. Reset fills it, and every save, load and query goes
    /// through these keys.
    /// </summary>
    private Dictionary<string, MissionInfo> m_missions;
    /// <summary>
    /// Holds both the static CSV data and the progress fields. SaveMissions persists LevelState,
    /// m_cashHighScore, m_timesBeaten, m_revealedPath and the reward's three Completed flags; the
    /// other fields come back from the CSV on each Reset.
    /// </summary>
    private class MissionInfo
    {
        public Reward m_reward;
        public string m_jobName;
        public string m_jobDesc;
        public string m_location;
        public int m_timesBeaten;
        public string m_requiredAccomplices = string.Empty;
        public string m_requiredItems = string.Empty;
        /// <summary>
        /// Stays a single empty string when the CSV has no OptionalItems column.
        /// </summary>
        public string[] m_optionalItems = new string[1] {string.Empty};
        public string m_mainRobber = string.Empty;
        private LevelSelection.LevelSelectState m_levelState;
        public LevelSelection.LevelSelectState LevelState
        {
            get { return m_levelState; }
			set { m_levelState = value; }
        }
        public int m_cashHighScore;
        public bool m_tutorialCompleted;
        public bool m_isTutorial;
        public bool m_revealedPath;
        /// <summary>
        /// Holds prerequisite level names separated by semicolons. An empty value means no
        /// prerequisites, which CompletedRequiredMissions treats as satisfied.
        /// </summary>
        public string m_requiredMissions = string.Empty;
    }
     
    /// <summary>
    /// Filled from one CSV row in Reset. Its Completed flags are player progress rather than
    /// definition data, and SaveMissions writes them out.
    /// </summary>
    private class Reward
    {
        public string[] AccompliceName = new string[1] {string.Empty};
        public string[] ItemName = new string[1] {string.Empty};
        public string[] Missions = new string[1] {string.Empty};
        /// <summary>
        /// Given in seconds and parsed from the MM:SS text. For example, "02:30" becomes 2*60+30 =
        /// 150.
        /// </summary>
        public float CompletionTimeGoal;
        public string CompletionTimeGoalString = string.Empty;
        /// <summary>
        /// One payout per completion count, from the FatBucks, FatBucks2 and FatBucks3 columns.
        /// GetBux indexes it by the times-beaten count, clamped to 2.
        /// </summary>
        public int[] FatBucks = new int[3];
        public int Cash;
        public int ItemUseGoal = 1;
        public int CallingCardGoal = 1;
        public int BeatDiamondBucks;
        public int TimeDiamondBucks;
        public int DangerDiamondBucks;
        public bool CompletedTimeGoal;
        public bool CompletedItemUseGoal;
        public bool CompletedCallingCardGoal;
        public int TimeGoalFatBucks;
        public int CallingCardFatBucks;
        public int ItemUseFatBucks;
        public string RewardBorough = string.Empty;
    }
     
	#region tutorial levels
	/// <summary>
	/// Chooses which private tutorial enum IsMissionSetDone walks. The member names of those enums
	/// are used as dictionary keys, so each must exactly match a LevelName in the CSV.
	/// </summary>
	public enum MISSION_SET
	{
		TutorialKnox,
		TutorialDemo,
		TutorialHack,
		TutorialWheel
	}
	private enum WHEELMAN_TUTORIALS
	{
		Tutorial_Wheelman_Turbo,
		Tutorial_Wheelman_Turbo_2,
		Tutorial_Wheelman_Caltrops
	}
	
	private enum HACKER_TUTORIALS
	{
		Tutorial_Alarm,
		Tutorial_Hacker_Tool_Door,
		Tutorial_Hacker_Tool_Alarm,
		Tutorial_Hacker_Defense
	}
	
	private enum DEMOMAN_TUTORIALS
	{
		Tutorial_Demoman_Tool_Wall,
		Tutorial_Demoman_Tool_Bridge,
		Tutorial_AccompliceDefense
	}
	
	private enum KNOX_TUTORIALS
	{
		Tutorial_Pathing,
		Generic_Cops_SquareAndAlleys,
		Generic_Cop_FollowPath
	}
	#endregion

    /// <summary>
    /// Reset runs first so the dictionary is filled before the load delegate can apply saved
    /// progress to it.
    /// </summary>
    public MissionManager()
    {
        Reset();
     
        // Under the "Missions" key, SaveMissions produces the node and LoadMissions consumes it.
        // The next line puts the level fail record into the same save data under its own key.
        SaveManager.AddSaveLoadDelegate("Missions", SaveMissions, LoadMissions);
		SaveManager.AddSaveLoadDelegate("LevelFailRecord", CNR_GameManager.SaveFailRecord, CNR_GameManager.LoadFailRecord);
    }

    /// <summary>
    /// Multiplies the values returned by the three diamond-bucks getters. It is private and this
    /// class never assigns it, so those getters return the CSV values unchanged.
    /// </summary>
    private static int m_bucksMultiplier = 1;
    
    /// <summary>
    /// Writes one JSON object per mission into an array; in SimpleJSON, assigning to index -1
    /// appends. The key spellings, including the lowercase "completedTimeGoal" next to the
    /// capitalised goal keys, must match the ones LoadMissions reads.
    /// </summary>
    private JSONNode SaveMissions()
    {
        JSONNode missions = new JSONArray();
        foreach (KeyValuePair<string, MissionInfo> pair in m_missions)
        {
            JSONNode curMission = new JSONClass();
            curMission["name"] = pair.Key;
            curMission["levelState"] = pair.Value.LevelState.ToString();
            curMission["cashHighScore"].AsInt = pair.Value.m_cashHighScore;
            curMission["completedTimeGoal"].AsBool = pair.Value.m_reward.CompletedTimeGoal;
            curMission["CompletedItemUseGoal"].AsBool = pair.Value.m_reward.CompletedItemUseGoal;
            curMission["CompletedCallingCardGoal"].AsBool = pair.Value.m_reward.CompletedCallingCardGoal;
            curMission["timesBeaten"].AsInt = pair.Value.m_timesBeaten;
			curMission["revealedPath"].AsBool = pair.Value.m_revealedPath;
            missions[-1] = curMission;
        }
        
        return missions;
    }
    
    /// <summary>
    /// Applies saved entries only to names still in the dictionary and ignores the rest. Enum.Parse
    /// runs before that name check, so even an unknown entry needs a valid levelState string or it
    /// throws.
    /// </summary>
    private void LoadMissions(JSONNode node)
    {
        JSONArray missions = node.AsArray;
        for (int i = 0; i < missions.Count; ++i)
        {
            JSONClass curMission = missions[i].AsObject;
            string name = curMission["name"];
            LevelSelection.LevelSelectState levelState = (LevelSelection.LevelSelectState)System.Enum.Parse(typeof(LevelSelection.LevelSelectState), curMission["levelState"]);            
            
            if (m_missions.ContainsKey(name))
            {
                m_missions[name].LevelState = levelState;
                // SetCashHighScore only ever raises the score, and the goal calls below only set
                // flags to true. Loading over existing progress therefore merges it rather than
                // replacing it; call Reset first to get exactly the saved state.
                SetCashHighScore(name, curMission["cashHighScore"].AsInt);
                if (curMission["completedTimeGoal"].AsBool)
                { CompletedTimeGoal(name);}
                if (curMission["CompletedItemUseGoal"].AsBool)
                { CompletedItemUseGoal(name);}
                if (curMission["CompletedCallingCardGoal"].AsBool)
                { CompletedCallingCardGoal(name); }

                m_missions[name].m_timesBeaten = curMission["timesBeaten"].AsInt;
                // m_tutorialCompleted is not part of the save, so every loaded mission starts with
                // it cleared.
                m_missions[name].m_tutorialCompleted = false;
				m_missions[name].m_revealedPath = curMission["revealedPath"].AsBool;
            }
        }
    }
    
    private static MissionManager m_instance = null;
	/// <summary>
	/// Creates the instance on first use. That first call runs the constructor, which reads the CSV
	/// and registers the save delegates.
	/// </summary>
	public static MissionManager Get()
    {
        if (m_instance == null)
        {
            m_instance = new MissionManager();
        }
        return m_instance;
    }
	
	/// <summary>
	/// Caches the result of GetTotalDiamondCount; -1 means not yet computed. Reset does not clear
	/// it, so the cached value stays based on the mission set that existed when it was first
	/// computed.
	/// </summary>
	private static int totalDiamondCount = -1;
    
    /// <summary>
    /// An unknown mission gives two empty strings, unlike the one-element defaults of the other
    /// array getters. For a known mission, the stored array itself is returned, so changes made by
    /// the caller alter the mission data.
    /// </summary>
    public string[] GetRewardMissions(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return new string[2] {(string.Empty), (string.Empty)};   
        }
        return m_missions[missionName].m_reward.Missions;
    }
    public string[] GetRewardAccomplice(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return new string[1] { (string.Empty) };
        }
        return m_missions[missionName].m_reward.AccompliceName;
    }
    public string[] GetRewardItem(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return new string[1] { (string.Empty) };
        }
        return m_missions[missionName].m_reward.ItemName;   
    }
    public float GetCompletionTimeGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;   
        }
        return m_missions[missionName].m_reward.CompletionTimeGoal;   
    }
    
    public string GetCompletionTimeGoalString(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;   
        }
        return m_missions[missionName].m_reward.CompletionTimeGoalString;   
    }
    
    public int GetCallingCardGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;   
        }
        return m_missions[missionName].m_reward.CallingCardGoal;   
    }
    
    public int GetItemUseGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;   
        }
        return m_missions[missionName].m_reward.ItemUseGoal;   
    }
    
    /// <summary>
    /// The times-beaten count is clamped to 0..2 and used to pick the payout. A mission beaten 0
    /// times returns FatBucks[0], once returns FatBucks[1], and five times returns FatBucks[2].
    /// </summary>
    public int GetBux(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;   
        }
        int beatAmount = m_missions[missionName].m_timesBeaten;
        if(beatAmount > 2)
            beatAmount = 2;
        
        return m_missions[missionName].m_reward.FatBucks[beatAmount];  
    }
    public int GetCash(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;   
        }
        return m_missions[missionName].m_reward.Cash;   
    }
    public string GetJobName(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_jobName;   
    }
    public string GetMainRobber(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_mainRobber;   
    }
    public string GetJobDesc(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_jobDesc;   
    }
    public string GetLocation(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_location;   
    }

    /// <summary>
    /// Finds accomplice types by substring match on the raw column text. The list always comes out
    /// in the order DEMOLITION, HACKER, WHEEL_MAN, whatever the order in the text. An unknown
    /// mission yields an empty accString and an empty list.
    /// </summary>
    public List<RobberInfo.ACCOMPLICE_TYPE> GetRequiredAccomplices(string missionName, out string accString)
    {
        if(m_missions.ContainsKey(missionName))
            accString = m_missions[missionName].m_requiredAccomplices;
        else
            accString = string.Empty;
        
        List<RobberInfo.ACCOMPLICE_TYPE> requiredAcc = new List<RobberInfo.ACCOMPLICE_TYPE>();
        if (accString.Contains("DEMOLITION"))
        {
            requiredAcc.Add(RobberInfo.ACCOMPLICE_TYPE.DEMOLITION);
        }
        if (accString.Contains("HACKER"))
        {
            requiredAcc.Add(RobberInfo.ACCOMPLICE_TYPE.HACKER);
        }
        if (accString.Contains("WHEELMAN"))
        {
            requiredAcc.Add(RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN);
        }

        return requiredAcc;
        
    }
    public bool IsTutorial(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;
        }
        return m_missions[missionName].m_isTutorial;
    }
    
    public bool IsMissionRevealed(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;   
        }
        return m_missions[missionName].m_revealedPath;
    }
    
    public void SetMissionRevealed(string missionName, bool revealed)
    {
        if (m_missions.ContainsKey(missionName))
        {
            m_missions[missionName].m_revealedPath = revealed;   
        }
    }
    
    public string GetRequiredItems(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_requiredItems;
    }
    public string[] GetOptionalItems(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return new string[1] {string.Empty};
        }
        return m_missions[missionName].m_optionalItems;   
    }
    public string GetRewardBorough(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return string.Empty;
        }
        return m_missions[missionName].m_reward.RewardBorough;
    }
    
    public int GetMissionTimesBeaten(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;       
        }
        
        return m_missions[missionName].m_timesBeaten;
    }
    
    public bool GetTutorialCompleted(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;       
        }
        
        return m_missions[missionName].m_tutorialCompleted;
    }
    
    public void SetTutorialCompleted(string missionName, bool tutorialCompleted)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return;
        }
        
        m_missions[missionName].m_tutorialCompleted = tutorialCompleted;    
    }
    
    public int TotalMissionCount()
    {
        return m_missions.Count;
    }
    
    /// <summary>
    /// Returns true only when the state was stored. UNLOCKED is applied only when every
    /// prerequisite is at COMPLETED_0 or above; otherwise the state is left as it was. LOCKED is
    /// always applied. Both of those cases notify the Store when one exists. Any other state is
    /// stored without a Store notice.
    /// </summary>
    public bool SetMissionState(string missionName, LevelSelection.LevelSelectState state)
    {
        bool ret = false;
        if (m_missions.ContainsKey(missionName))
        {
            switch (state)
            {
                case LevelSelection.LevelSelectState.UNLOCKED:
				// a mission is only unlocked once its required missions are completed
					if(CompletedRequiredMissions(missionName)){
                    m_missions[missionName].LevelState = state;
					if (Store.Get() != null)
					{
						Store.Get().NotifyLockMission(missionName, false);
					}
                    ret = true;
					}
					break;
				case LevelSelection.LevelSelectState.LOCKED:
                   m_missions[missionName].LevelState = state; 
					if (Store.Get() != null)
					{
						Store.Get().NotifyLockMission(missionName, false);
					}
                    ret = true;
                    break;
                default:
                    m_missions[missionName].LevelState = state;
                    ret = true;
                    break;
            }
        }
        return ret;
    }

    /// <summary>
    /// An unknown name reads as LOCKED. CompletedRequiredMissions relies on this, so a misspelled
    /// prerequisite blocks unlocking.
    /// </summary>
    public LevelSelection.LevelSelectState GetMissionState(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return LevelSelection.LevelSelectState.LOCKED;
        }
        return m_missions[missionName].LevelState;
    }
    
    /// <summary>
    /// Sets states directly, skipping the prerequisite check and Store notice that SetMissionState
    /// applies.
    /// </summary>
    public void LockAllLevels()
    {
        foreach (var value in m_missions)
        {
            value.Value.LevelState = LevelSelection.LevelSelectState.LOCKED;
        }
    }
    
    public void UnlockAllLevels()
    {
        foreach (var value in m_missions)
        {
            value.Value.LevelState = LevelSelection.LevelSelectState.UNLOCKED;
        }
    }
    
    /// <summary>
    /// Sets the flag and returns that goal's bucks award, even when the goal was already completed.
    /// LoadMissions calls this only to restore the flag and discards the return value. The item-use
    /// and calling-card versions below work the same way.
    /// </summary>
    public int CompletedTimeGoal(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
        {
            m_missions[missionName].m_reward.CompletedTimeGoal = true;
            return m_missions[missionName].m_reward.TimeGoalFatBucks;
        }
        return 0;
    }
    public bool DidCompleteTimeGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;   
        }
        return m_missions[missionName].m_reward.CompletedTimeGoal;
    }
    
    public int CompletedItemUseGoal(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
        {
            m_missions[missionName].m_reward.CompletedItemUseGoal = true;
            return m_missions[missionName].m_reward.ItemUseFatBucks;
        }
        return 0;
    }
    public bool DidCompleteItemUseGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;   
        }
        return m_missions[missionName].m_reward.CompletedItemUseGoal;
    } 

    public int CompletedCallingCardGoal(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
        {
            m_missions[missionName].m_reward.CompletedCallingCardGoal = true;
            return m_missions[missionName].m_reward.CallingCardFatBucks;
        }
        return 0;
    }
    public bool DidCompleteCallingCardGoal(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return false;   
        }
        return m_missions[missionName].m_reward.CompletedCallingCardGoal;
    }
    
    public int GetTimeGoalFatBucks(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;
        }
        return m_missions[missionName].m_reward.TimeGoalFatBucks;    
    }
    
    public int GetItemUseFatBucks(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;
        }
        return m_missions[missionName].m_reward.ItemUseFatBucks;    
    }
    
    public int GetCallingCardFatBucks(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;
        }
        return m_missions[missionName].m_reward.CallingCardFatBucks;    
    }
    
    public int GetCashHighScore(string missionName)
    {
        if (!m_missions.ContainsKey(missionName))
        {
            return 0;
        }    
        return m_missions[missionName].m_cashHighScore;
    }
    
    /// <summary>
    /// Keeps the maximum. With 500 stored, a score of 300 is ignored and 800 replaces it.
    /// </summary>
    public void SetCashHighScore(string missionName, int cash)
    {
        if (m_missions.ContainsKey(missionName) && m_missions[missionName].m_cashHighScore < cash)
        {
            m_missions[missionName].m_cashHighScore = cash;
        }
    }
    
    /// <summary>
    /// The count is not capped here; GetBux clamps it when choosing a payout.
    /// </summary>
    public void IncreaseMissionTimesBeaten(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
            m_missions[missionName].m_timesBeaten++;
    }
    /// <summary>
    /// The three diamond getters return the CSV value times m_bucksMultiplier, and 0 for an unknown
    /// mission.
    /// </summary>
    public int GetBeatDiamondBucks(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
            return m_missions[missionName].m_reward.BeatDiamondBucks * m_bucksMultiplier;
        return 0;
    }
    
    public int GetDangerDiamondBucks(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
            return m_missions[missionName].m_reward.DangerDiamondBucks * m_bucksMultiplier;
        return 0;
    }
    
    public int GetTimeDiamondBucks(string missionName)
    {
        if (m_missions.ContainsKey(missionName))
            return m_missions[missionName].m_reward.TimeDiamondBucks * m_bucksMultiplier;
        return 0;
    }
    
    /// <summary>
    /// Rebuilds every mission from the CSV, so all in-memory progress is lost until LoadMissions
    /// runs again.
    /// </summary>
    public void Reset()
    {
        if (m_missions == null)
        {
            m_missions = new Dictionary<string, MissionInfo>();
        }
        else
        {
            m_missions.Clear();
        }
        LockAllLevels();
        // Each row is a dictionary from column header to cell text. Columns read without a
        // ContainsKey check below must exist in every row, or the lookup throws.
        List<Dictionary<string, string>> levelList = CSVReader.ReadCSVFile("TextAssets/Mission_Briefings");
        
        for (int i = 0; i < levelList.Count; ++i)
        {
            string levelName = levelList[i]["LevelName"];
            
            // Rows without a level name are skipped, which lets the CSV hold blank or spacer rows.
            if (levelName.Length == 0 || levelName == null || levelName == string.Empty)
            {   
                continue;   
            }
            
            
            MissionInfo info = new MissionInfo();
            Reward reward = new Reward();
            // The reward cells are lists separated by semicolons. "A;B" gives two entries, and an
            // empty cell gives one empty string.
            reward.AccompliceName = levelList[i]["RewardAccomplice"].Split(';');
            reward.ItemName = levelList[i]["RewardItem"].Split(';');
            reward.Missions = levelList[i]["RewardMission"].Split(';');
            if (levelList[i].ContainsKey("GoToBorough"))
            {
                reward.RewardBorough = levelList[i]["GoToBorough"];
            }
            
			//MM:SS ; $BUX
            string[] parseVal = levelList[i]["BonusTime"].Split(';');
            reward.CompletionTimeGoalString = parseVal[0].Trim();
			string[] min_sec = reward.CompletionTimeGoalString.Split(':');
			reward.CompletionTimeGoal = int.Parse(min_sec[0])*60 + int.Parse(min_sec[1]);
            if (parseVal.Length > 1)
            {
                reward.TimeGoalFatBucks = int.Parse(parseVal[1]);
            }

            // Uses the same "count;bux" layout as the calling-card cell below. A missing bucks
            // part leaves the award at 0.
            parseVal = levelList[i]["BonusItems"].Split(';');
            reward.ItemUseGoal = int.Parse(parseVal[0]);
            if (parseVal.Length > 1)
            {
                reward.ItemUseFatBucks = int.Parse(parseVal[1]);
            }
            
            parseVal = levelList[i]["BonusCallingCards"].Split(';');
            reward.CallingCardGoal = int.Parse(parseVal[0]);
            if (parseVal.Length > 1)
            {
                reward.CallingCardFatBucks = int.Parse(parseVal[1]);
            }

            // These numeric columns are required. Empty or non-numeric cells make int.Parse throw.
            reward.FatBucks[0] = int.Parse(levelList[i]["FatBucks"]);
            reward.FatBucks[1] = int.Parse(levelList[i]["FatBucks2"]);
            reward.FatBucks[2] = int.Parse(levelList[i]["FatBucks3"]);
            reward.BeatDiamondBucks = int.Parse(levelList[i]["BeatDiamond"]);
            reward.TimeDiamondBucks = int.Parse(levelList[i]["TimeDiamond"]);
            reward.DangerDiamondBucks = int.Parse(levelList[i]["DangerDiamond"]);
            reward.Cash = int.Parse(levelList[i]["Cash"]);
            
            info.m_reward = reward;
            info.m_jobName = levelList[i]["JobName"];
            info.m_jobDesc = levelList[i]["JobDesc"];
            info.m_location = levelList[i]["Location"];
            info.m_requiredAccomplices = levelList[i]["RequiredAccomplices"];
            info.m_mainRobber = levelList[i]["MainRobber"];
            if(!levelList[i].ContainsKey("RequiredItems"))
                info.m_requiredItems = string.Empty;
            else
                info.m_requiredItems = levelList[i]["RequiredItems"];
            if(levelList[i].ContainsKey("OptionalItems"))
                info.m_optionalItems = levelList[i]["OptionalItems"].Split(';');
            
            if (levelList[i].ContainsKey("RequiredMissions"))
            {
                info.m_requiredMissions = levelList[i]["RequiredMissions"];
            }
            
            // Only the exact text "YES" marks a tutorial; any other value, including lowercase
            // "yes", counts as false.
            info.m_isTutorial = (levelList[i]["IsTutorial"] == "YES")?true:false;
            
            // Dictionary.Add throws when two rows share a LevelName, so level names must be
            // unique.
            m_missions.Add(levelName, info);
        }
        
    }
	
	/// <summary>
	/// Counts one diamond per completed bonus goal across all missions, including those whose names
	/// contain "_LOST", which GetTotalDiamondCount leaves out.
	/// </summary>
	public int GetDiamondCount(){
		int count = 0;
		foreach (var pair in m_missions)
        {
			count += (pair.Value.m_reward.CompletedItemUseGoal)?1:0;
			count += (pair.Value.m_reward.CompletedCallingCardGoal)?1:0;
			count += (pair.Value.m_reward.CompletedTimeGoal)?1:0;
		}
		
		return count;
	}
	
	/// <summary>
	/// Allows three diamonds per mission whose key, uppercased, does not contain "_LOST". For
	/// example, 10 missions with 2 such keys give 24.
	/// </summary>
	public int GetTotalDiamondCount(){
		if(totalDiamondCount == -1){
			totalDiamondCount = 0;
			foreach(var pair in m_missions)
			{
				if(pair.Key.ToUpper().Contains("_LOST"))
					continue;
				totalDiamondCount += 3;
			}
		}
		return totalDiamondCount;
	}
	
	/// <summary>
	/// A mission counts as done if it has been beaten once or has any bonus goal complete. Location
	/// matching is a substring test on the translated location text. "_LOST" missions are included
	/// only when the location argument itself contains "_LOST"; that test is case-sensitive, while
	/// the key test uppercases the key. If no mission matches, the method returns true.
	/// </summary>
	public bool IsLocationDone(string location)
    {
		bool allMissionsComplete = true;
		
		bool lostSkipped = !location.Contains("_LOST");
		
		foreach(var pair in m_missions)
        {
			if(lostSkipped && pair.Key.ToUpper().Contains("_LOST"))
				continue;
			
			bool isCorrectBorough = StringTranslator.GetString(pair.Value.m_location).Contains(location);				
			
			if(isCorrectBorough && pair.Value.m_timesBeaten == 0 && 
				!pair.Value.m_reward.CompletedItemUseGoal &&
				!pair.Value.m_reward.CompletedCallingCardGoal &&
				!pair.Value.m_reward.CompletedTimeGoal)
			{
				allMissionsComplete = false;
				break;
			}
		}
		
		return allMissionsComplete;
	}
	
	/// <summary>
	/// Unlike IsLocationDone, this requires all three goal flags on every matching mission, and
	/// beating the mission does not count.
	/// </summary>
	public bool IsGemsDoneForLocation(string location)
    {
		bool allGemsComplete = true;
		
		bool lostSkipped = !location.Contains("_LOST");
		
		foreach(var pair in m_missions)
        {
			if(lostSkipped && pair.Key.ToUpper().Contains("_LOST"))
				continue;
			
			bool isCorrectBorough = StringTranslator.GetString(pair.Value.m_location).Contains(location);									
			
			if(isCorrectBorough && (
				!pair.Value.m_reward.CompletedItemUseGoal ||
				!pair.Value.m_reward.CompletedCallingCardGoal ||
				!pair.Value.m_reward.CompletedTimeGoal))
			{
				allGemsComplete = false;
				break;
			}
		}
		
		return allGemsComplete;
	}
	
	/// <summary>
	/// Looks up each enum member name directly in m_missions, so a name with no matching level
	/// throws KeyNotFoundException. A set counts as done when each of its missions has been beaten
	/// or has at least one goal complete.
	/// </summary>
	public bool IsMissionSetDone(MISSION_SET levels){
		
		string[] set;
		
		switch(levels){
		
		case MISSION_SET.TutorialDemo:
			set = System.Enum.GetNames(typeof(DEMOMAN_TUTORIALS));
			break;
		case MISSION_SET.TutorialHack:
			set = System.Enum.GetNames(typeof(HACKER_TUTORIALS));
			break;
		case MISSION_SET.TutorialKnox:
			set = System.Enum.GetNames(typeof(KNOX_TUTORIALS));
			break;
		case MISSION_SET.TutorialWheel:
			set = System.Enum.GetNames(typeof(WHEELMAN_TUTORIALS));
			break;
		default:
			set = null;
			break;
		}
		
		bool allComplete = true;
		
		foreach(string mission in set){
			MissionInfo info = m_missions[mission];
			if(info.m_timesBeaten == 0 && 
				!info.m_reward.CompletedItemUseGoal &&
				!info.m_reward.CompletedCallingCardGoal &&
				!info.m_reward.CompletedTimeGoal)
			{
				allComplete = false;
				break;
			}
		}
		
		return allComplete;
	}
	
	/// <summary>
	/// Adds six location percentages, each 0 to 100, and divides by 600 to give a 0-to-1 fraction.
	/// For example, a fully completed Brooklyn with nothing done elsewhere gives 100/600, about
	/// 0.167.
	/// </summary>
	public float GetGameCompletion()
	{
		float totalCompletion = 0;
		
		totalCompletion += GetLocationCompletion("BROOKLYN");
		totalCompletion += GetLocationCompletion("STATEN");
		totalCompletion += GetLocationCompletion("QUEENS");
		totalCompletion += GetLocationCompletion("BRONX");
		totalCompletion += GetLocationCompletion("MANHATTAN SOUTH");
		totalCompletion += GetLocationCompletion("MANHATTAN NORTH");
		
		return totalCompletion/600;
	}
	
	/// <summary>
	/// Returns the percentage of goals completed at the given location.
	/// Each won level and each challenge completed on it counts as one goal.
	/// </summary>
	/// <returns>
	/// The location completion.
	/// </returns>
	/// <param name='location'>
	/// Location.
	/// </param>
	private float GetLocationCompletion(string location)
	{
		// Each level is worth four goals: the win plus three bonus goals. Goals count only on
		// levels at COMPLETED_0 or above, which relies on completed states being ordered at or
		// after COMPLETED_0. For example, 5 levels with 2 won and one time goal give 3/20*100 =
		// 15.
		int numGoals = 0;
		List<string> missionsAtLocation = LevelsAtLocation(location);
		foreach(string mission in missionsAtLocation)
		{
			if(MissionManager.Get().GetMissionState(mission) >= LevelSelection.LevelSelectState.COMPLETED_0) //Check to see if the level has been won
			{
				numGoals++;
				if(MissionManager.Get().DidCompleteTimeGoal(mission))
				{
					numGoals++;
				}
				if(MissionManager.Get().DidCompleteItemUseGoal(mission))
				{
					numGoals++;
				}
				if(MissionManager.Get().DidCompleteCallingCardGoal(mission))
				{
					numGoals++;
				}
			}
		}
		return (((float)numGoals/(float)(missionsAtLocation.Count*4))*100);
	}
	
	/// <summary>
	/// Returns the list of level names that are at the given location
	/// </summary>
	/// <returns>
	/// The levels at the location.
	/// </returns>
	/// <param name='location'>
	/// Location.
	/// </param>
	private List<string> LevelsAtLocation(string location)
	{
		List<string> result = new List<string>();
		foreach(var pair in m_missions)
		{
			// Uses a substring test on the translated location, so a location name that is
			// contained in another would match both. "_LOST" missions are not filtered out here.
			bool isCorrectBorough = StringTranslator.GetString(pair.Value.m_location).Contains(location);				
			if(isCorrectBorough)
			{
				// The list holds dictionary keys (level names), which callers pass to GetMissionState.
				result.Add(pair.Key);
				
			}
		}
		return result;
	}
	
	/// <summary>
	/// Gets the number of incomplete missions at the locations before the given mission's location.
	/// BROOKLYN is the first location, so a mission there returns 0.
	/// 
	/// If the given mission was in QUEENS then this would return BROOKLYN + STATEN
	/// </summary>
	/// <returns>
	/// The missions skipped.
	/// </returns>
	/// <param name='currentMissionName'>
	/// Current mission name.
	/// </param>
	public int GetMissionsSkipped(string currentMissionName)
	{
		// Compares the raw m_location value exactly, unlike LevelsAtLocation, which matches
		// translated text. Brooklyn or any unlisted location returns 0, and an unknown mission
		// name makes the indexer throw.
		string location = m_missions[currentMissionName].m_location;
		if(location == "STATEN")
		{
			return GetNumLevelsSkippedAtLocation("BROOKLYN");
		}
		else if(location == "QUEENS")
		{
			return GetNumLevelsSkippedAtLocation("BROOKLYN") + GetNumLevelsSkippedAtLocation("STATEN"); 
		}
		else if(location == "BRONX")
		{
			return GetNumLevelsSkippedAtLocation("BROOKLYN") + GetNumLevelsSkippedAtLocation("STATEN") + GetNumLevelsSkippedAtLocation("QUEENS");
		}
		else if(location == "MANHATTAN SOUTH")
		{
			return GetNumLevelsSkippedAtLocation("BROOKLYN") + GetNumLevelsSkippedAtLocation("STATEN") + GetNumLevelsSkippedAtLocation("QUEENS") + GetNumLevelsSkippedAtLocation("BRONX");
		}
		else if(location == "MANHATTAN NORTH")
		{
			return GetNumLevelsSkippedAtLocation("BROOKLYN") + GetNumLevelsSkippedAtLocation("STATEN") + GetNumLevelsSkippedAtLocation("QUEENS") + GetNumLevelsSkippedAtLocation("BRONX") + GetNumLevelsSkippedAtLocation("MANHATTAN SOUTH");
		}
		return 0;
	}
	
	/// <summary>
	/// Gets the number of incomplete levels at a given location
	/// </summary>
	/// <returns>
	/// The number of levels skipped at the location.
	/// </returns>
	/// <param name='location'>
	/// Id of the location
	/// </param>
	private int GetNumLevelsSkippedAtLocation(string location)
	{
		// Starts from the level count and subtracts each level at COMPLETED_0 or above. For
		// example, 6 levels with 4 won leave 2 skipped.
		List<string> levels = LevelsAtLocation(location);
		int numSkipped = levels.Count;
		foreach(string levelID in levels)
		{
			if(Get().GetMissionState(levelID) >= LevelSelection.LevelSelectState.COMPLETED_0)
			{
				--numSkipped;
			}
		}
		return numSkipped;
	}
	
	/// <summary>
	/// A null array, or a first entry that is empty or "NONE", puts defaultHint in slot 0 and
	/// leaves the other slots untouched. Otherwise the items are copied from slot 0 onward, and any
	/// slot past items.Length keeps its previous value.
	/// </summary>
	public void SetHintItems(string[] items)
    {
		if(items != null)
		{
			if(items[0] == string.Empty || items[0] == "NONE")
				hintItems[0] = defaultHint;
			else
				for (int i = 0, n = items.Length; i < n; i++)
				{
				    hintItems[i] = items[i];
				}
		}
		else {
			hintItems[0] = defaultHint;
		}
	}

    /// <summary>
    /// Creates the buttons in the order decline, then purchase. The default hint shows the
    /// reveal-path icon with tip text 00. Any other hints load one large icon per slot that is
    /// neither empty nor the default, named by the item, and use tip text 01. Either way the level
    /// fail record is reset afterwards.
    /// </summary>
    public void CreateHintPopup()
    {
		Debug.Log("PRINTING HINT");

        List<Popup.ButtonInfo> hintButtons = new List<Popup.ButtonInfo>();
        Popup.ButtonInfo buttonInfo = new Popup.ButtonInfo();
		buttonInfo.m_text = StringTranslator.GetString("NO_THANKS");

        hintButtons.Add(buttonInfo);

        buttonInfo = new Popup.ButtonInfo();
		buttonInfo.m_text = StringTranslator.GetString("PURCHASE_TEXT");

        hintButtons.Add(buttonInfo);
		
		List<Texture2D> itemIcons = new List<Texture2D>();
		List<string> itemNames = new List<string>();
		
		if(hintItems[0] == defaultHint){
			Texture2D icon = (Texture2D) Resources.Load("Textures/ItemIcons/Items_Icon_RevealPathQ", typeof(Texture2D));
			itemIcons.Add(icon);
			itemNames.Add(hintItems[0]);
			
            PopupCreator.CreatePopupWithButtons(StringTranslator.GetString("QUICK_TIP_TITLE"), 
						StringTranslator.GetString("QUICK_TIP_DESC_00"), hintButtons, itemIcons, itemNames);
		}else
		{
			for(int i = 0; i < hintItems.Length; i++)
			{
				if(!hintItems[i].Equals(defaultHint) && !hintItems[i].Equals(string.Empty)){
					Texture2D icon = (Texture2D) Resources.Load("Textures/ItemIcons/Items_Icon_Large_"+hintItems[i], typeof(Texture2D));
					itemIcons.Add(icon);
					itemNames.Add(hintItems[i]);
				}
			}
			
			PopupCreator.CreatePopupWithButtons(StringTranslator.GetString("QUICK_TIP_TITLE"), 
						StringTranslator.GetString("QUICK_TIP_DESC_01"), hintButtons, itemIcons, itemNames);
		}
		// Reset the level fail record
		CNR_GameManager.ResetTimesLevelFailed();
    }
	
	/// <summary>
	/// Returns false for an unknown mission and true when nothing is required. Otherwise every
	/// entry separated by semicolons must be at COMPLETED_0 or above. For example, "A;B" with A
	/// completed and B locked returns false.
	/// </summary>
	private bool CompletedRequiredMissions(string missionName){
		if(!m_missions.ContainsKey(missionName))
			return false;
		bool reqMissions = true;
		
		string reqString = m_missions[missionName].m_requiredMissions;
		if(reqString != string.Empty)
		{
			string[] reqMissionList = reqString.Split(';');
			
			foreach(string mission in reqMissionList)
			{
				if(GetMissionState(mission) < LevelSelection.LevelSelectState.COMPLETED_0)
				{
					reqMissions = false;
					break;
				}
			}
		}//else no required missions
		
		return reqMissions;
	}
	
	/// <summary>
	/// Skips missions whose job name, not their key, contains "_LOST". It returns true when the
	/// dictionary is empty and false only when it is null.
	/// </summary>
	public bool CompletedEveryMission()
	{
		if(m_missions == null)
		{
			return false;
		}
		bool everyMission = true;
		
		foreach(MissionInfo info in m_missions.Values)
		{
			if(info.m_jobName.ToUpper().Contains("_LOST"))
				continue;
			
			if(info.LevelState < LevelSelection.LevelSelectState.COMPLETED_0)
			{
				everyMission = false;
				break;
			}
		}
		
		return everyMission;
	}
}
