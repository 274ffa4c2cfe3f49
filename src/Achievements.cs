/*
 * Keeps a fixed table of achievement names with one id string per store service, and a singleton
 * manager that totals progress per achievement and passes it on to a reporter. A caller hands an
 * Achievements.Ids value to AddAchievementProgress on Instance. The enum name is the key into both
 * the progress totals and the static table, and the Service value picks the array index of the id
 * string that is sent on. Instance builds a GooglePlayAchievements on first use and calls
 * Initialize on it; the virtual methods here only give defaults.
 */
using UnityEngine;
using System.Collections.Generic;


public class Achievements {

	/// <summary>
	/// Each value doubles as an index into the id arrays of Achievements.achievements: GameCenter,
	/// 0, picks the first string, and GooglePlay, 1, picks the second.
	/// </summary>
	public enum Service {
        GameCenter,     //iOS only
        GooglePlay      //Android only
    };

	/// <summary>
	/// Member names are looked up as strings, so each must match a key in Achievements.achievements
	/// letter for letter; LAST has no entry there.
	/// </summary>
	public enum Ids {
		LevelOne,
		KnoxTrain,

		CompleteBrooklyn,
		DiamondBrooklyn,

		CompleteStaten,
		DiamondStatenIsland,

		FishTrain,

		CompleteQueens,
		DiamondQueens,

		TrainAce,

		CompleteBronx,
		DiamondBronx,

		TrainDali,

		CompleteManhattanS,
		DiamondManhattanS,

		CompleteManhattanN,
		DiamondManhattanN,

		CompleteFatCity,
		DiamondFatCity,

		//max progress
		DemoMan1,
		DemoMan2,
		MadBomb1,
		MadBomb2,
		Fog1,
		Fog2,
		Infiltrator1,
		Infiltrator2,
		MasterHacker,
		MasterHacker2,
		Pinch,
		Pinch2,
		Burnout1,
		Burnout2,
		PopAWheel1,
		PopAWheel2,
		SleightOfHand,
		SleightOfHand2,
		Matrix,
		Matrix2,

		//time
		SmashnGrab,
		Ninja,

		NoManBehind,
		KnoxFour,
		SlowAndSteady,
		Fast,

		//misc
		NoSucceed,
		FallGuy,
		BackToTheScene,

		ProperVillian,
		MoreTheMerrier,

		LAST
	};

	/// <summary>
	/// Maps an achievement name to its id strings, ordered as the Service enum: index 0 holds the
	/// plain name, index 1 the string starting ACHIEVEMENT_ID_.
	/// </summary>
	public static Dictionary<string, string[]> achievements;

	/// <summary>
	/// Runs once before the table is first used; Dictionary.Add throws on a repeated key, so each
	/// name may be added only once.
	/// </summary>
	static Achievements(){
		achievements = new Dictionary<string, string[]>();

		achievements.Add("LevelOne", 			new string[] {"LevelOne",		 			"ACHIEVEMENT_ID_LevelOne"});
		achievements.Add("KnoxTrain", 			new string[] {"KnoxTrain",		 			"ACHIEVEMENT_ID_KnoxTrain"});
		achievements.Add("CompleteBrooklyn", 	new string[] {"CompleteBrooklyn",		 	"ACHIEVEMENT_ID_CompleteBrooklyn"});
		achievements.Add("DiamondBrooklyn", 	new string[] {"DiamondBrooklyn",		 	"ACHIEVEMENT_ID_DiamondBrooklyn"});
		achievements.Add("CompleteStaten", 		new string[] {"CompleteStaten",		 		"ACHIEVEMENT_ID_CompleteStaten"});
		achievements.Add("DiamondStatenIsland", new string[] {"DiamondStatenIsland",	 	"ACHIEVEMENT_ID_DiamondStatenIsland"});
		achievements.Add("FishTrain", 			new string[] {"FishTrain",		 			"ACHIEVEMENT_ID_FishTrain"});
		achievements.Add("CompleteQueens", 		new string[] {"CompleteQueens",		 		"ACHIEVEMENT_ID_CompleteQueens"});
		achievements.Add("DiamondQueens", 		new string[] {"DiamondQueens",		 		"ACHIEVEMENT_ID_DiamondQueens"});
		achievements.Add("TrainAce", 			new string[] {"TrainAce",		 			"ACHIEVEMENT_ID_TrainAce"});
		achievements.Add("CompleteBronx", 		new string[] {"CompleteBronx",		 		"ACHIEVEMENT_ID_CompleteBronx"});
		achievements.Add("DiamondBronx", 		new string[] {"DiamondBronx",		 		"ACHIEVEMENT_ID_DiamondBronx"});
		achievements.Add("TrainDali", 			new string[] {"TrainDali",		 			"ACHIEVEMENT_ID_TrainDali"});
		achievements.Add("CompleteManhattanS", 	new string[] {"CompleteManhattanS",		 	"ACHIEVEMENT_ID_CompleteManhattanS"});
		achievements.Add("DiamondManhattanS",	new string[] {"DiamondManhattanS",		 	"ACHIEVEMENT_ID_DiamondManhattanS"});
		achievements.Add("CompleteManhattanN", 	new string[] {"CompleteManhattanN",		 	"ACHIEVEMENT_ID_CompleteManhattanN"});
		achievements.Add("DiamondManhattanN",	new string[] {"DiamondManhattanN",		 	"ACHIEVEMENT_ID_DiamondManhattanN"});
		achievements.Add("CompleteFatCity", 	new string[] {"CompleteFatCity",		 	"ACHIEVEMENT_ID_CompleteFatCity"});
		achievements.Add("DiamondFatCity",		new string[] {"DiamondFatCity",		 		"ACHIEVEMENT_ID_DiamondFatCity"});
		achievements.Add("DemoMan1", 			new string[] {"DemoMan1",		 			"ACHIEVEMENT_ID_DemoMan1"});
		achievements.Add("DemoMan2", 			new string[] {"DemoMan2",		 			"ACHIEVEMENT_ID_DemoMan2"});
		achievements.Add("MadBomb1", 			new string[] {"MadBomb1",		 			"ACHIEVEMENT_ID_MadBomb1"});
		achievements.Add("MadBomb2", 			new string[] {"MadBomb2",		 			"ACHIEVEMENT_ID_MadBomb2"});
		achievements.Add("Fog1", 				new string[] {"Fog1",		 				"ACHIEVEMENT_ID_Fog1"});
		achievements.Add("Fog2", 				new string[] {"Fog2",		 				"ACHIEVEMENT_ID_Fog2"});
		achievements.Add("Infiltrator1", 		new string[] {"Infiltrator1",		 		"ACHIEVEMENT_ID_Infiltrator1"});
		achievements.Add("Infiltrator2", 		new string[] {"Infiltrator2",		 		"ACHIEVEMENT_ID_Infiltrator2"});		
		achievements.Add("MasterHacker", 		new string[] {"MasterHacker",		 		"ACHIEVEMENT_ID_MasterHacker"});
		achievements.Add("MasterHacker2", 		new string[] {"MasterHacker2",		 		"ACHIEVEMENT_ID_MasterHacker2"});
		achievements.Add("Pinch", 				new string[] {"Pinch",		 				"ACHIEVEMENT_ID_Pinch"});
		achievements.Add("Pinch2", 				new string[] {"Pinch2",		 				"ACHIEVEMENT_ID_Pinch2"});
		achievements.Add("Burnout1", 			new string[] {"Burnout1",		 			"ACHIEVEMENT_ID_Burnout1"});
		achievements.Add("Burnout2", 			new string[] {"Burnout2",		 			"ACHIEVEMENT_ID_Burnout2"});
		achievements.Add("PopAWheel1", 			new string[] {"PopAWheel1",		 			"ACHIEVEMENT_ID_PopAWheel1"});
		achievements.Add("PopAWheel2", 			new string[] {"PopAWheel2",		 			"ACHIEVEMENT_ID_PopAWheel2"});		
		achievements.Add("SleightOfHand", 		new string[] {"SleightOfHand",		 		"ACHIEVEMENT_ID_SleightOfHand"});
		achievements.Add("SleightOfHand2", 		new string[] {"SleightOfHand2",		 		"ACHIEVEMENT_ID_SleightOfHand2"});
		achievements.Add("Matrix", 				new string[] {"Matrix",		 				"ACHIEVEMENT_ID_Matrix"});
		achievements.Add("Matrix2", 			new string[] {"Matrix2",		 			"ACHIEVEMENT_ID_Matrix2"});
		achievements.Add("SmashnGrab", 			new string[] {"SmashnGrab",		 			"ACHIEVEMENT_ID_SmashnGrab"});
		achievements.Add("Ninja", 				new string[] {"Ninja",		 				"ACHIEVEMENT_ID_Ninja"});
		achievements.Add("NoManBehind", 		new string[] {"NoManBehind",		 		"ACHIEVEMENT_ID_NoManBehind"});
		achievements.Add("KnoxFour", 			new string[] {"KnoxFour",		 			"ACHIEVEMENT_ID_KnoxFour"});
		achievements.Add("SlowAndSteady", 		new string[] {"SlowAndSteady",		 		"ACHIEVEMENT_ID_SlowAndSteady"});
		achievements.Add("Fast", 				new string[] {"Fast",		 				"ACHIEVEMENT_ID_Fast"});		
		achievements.Add("NoSucceed", 			new string[] {"NoSucceed",		 			"ACHIEVEMENT_ID_NoSucceed"});
		achievements.Add("FallGuy", 			new string[] {"FallGuy",		 			"ACHIEVEMENT_ID_FallGuy"});
		achievements.Add("BackToTheScene", 		new string[] {"BackToTheScene",		 		"ACHIEVEMENT_ID_BackToTheScene"});
		achievements.Add("ProperVillian", 		new string[] {"ProperVillian",		 		"ACHIEVEMENT_ID_ProperVillian"});
		achievements.Add("MoreTheMerrier", 		new string[] {"MoreTheMerrier",		 		"ACHIEVEMENT_ID_MoreTheMerrier"});
	}
}

public class AchievementsManager {

	//private variables
    private static AchievementsManager instance;
	/// <summary>
	/// Progress per achievement as a whole-number total, keyed by the enum name; a key appears on
	/// the first progress added for it.
	/// </summary>
	protected Dictionary<string, int> completedProgress = new Dictionary<string, int>();

    /// <summary>
    /// Protected so that outside code goes through Instance, while subclasses can still be built.
    /// </summary>
    protected AchievementsManager(){
	}

	//publicly accessed methods
    public static AchievementsManager Instance {
        // Built lazily: the first read creates the subclass and runs its Initialize before any
        // caller gets it, so later reads return that same object.
        get {
            if (instance == null) {
				instance = new GooglePlayAchievements();
				instance.Initialize();
            }
            return instance;
        }
    }

	//protected virtual

	protected virtual bool ReportAchievementProgress(string achievementId, float curPercentage, float step) {
        return false;
    }

	protected virtual void LoadAchievements() {
	}

	protected virtual void Initialize() {
	}

	//publicly acceessed virtual methods
	public virtual bool IsUserAuthenticated(){
		return false;
	}
	
	public virtual void ShowAchievementUI()	{
	}
	
	public virtual void ShowLeaderboardUI() {
	}

	public virtual bool ReportScore(long score, string leaderBoardId) {
        return false;
    }

	public virtual void ResetAchievements() {
	}



    /// <summary>
    /// Adds to the total, then reports it. With steps of 40 the totals are 40, then 80, then 120,
    /// each reported with step 40; the next call sees 120, which is at least 100, and returns true
    /// without reporting. The default of 100 completes an achievement in one call.
    /// </summary>
    public bool AddAchievementProgress(Achievements.Ids id, float percentageToAdd=100) {
		string key = id.ToString();
		if(completedProgress.ContainsKey(key)) {
            // A finished achievement is not reported again; the call returns true at once.
            if(completedProgress[key]>=100) return true;
            // The cast drops any fraction, so 12.5 adds 12, and the total is not capped at 100.
            completedProgress[key] += (int)percentageToAdd;
        }
        else {
            completedProgress.Add(key, (int)percentageToAdd);
		}

		// Fixed to GooglePlay, so index 1, the ACHIEVEMENT_ID_ string, is the one sent.
		Achievements.Service service = Achievements.Service.GooglePlay;
        // The total goes out as a float built from the int total, while the step passes unchanged,
        // fraction included.
        return ReportAchievementProgress(Achievements.achievements[key][(int)service], completedProgress[key], percentageToAdd);
    }
}
