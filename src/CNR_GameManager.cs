/*
 * Runs one heist level from planning to its end. Start gathers the scene's actors, bank nodes and
 * swap button, and ApproachNode/RemoveNode track the approach and escape steps as the player adds
 * or removes nodes. ActivateAllRobbers starts execution and its timer, and Update watches for a
 * stuck leader and for robbers that could swap loot. Either CompleteLevel or FailLevel ends the
 * level; both stop entities and the clock, then run TransitionLevel, which logs, waits, and then
 * plays the success action or saves and picks jail, reload after an accomplice arrest, or a plain
 * reload. The pause flag, unpaused-time counter and per-level fail counts are static, so they
 * outlive scene loads and are read by the static pause helpers.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CNR_GameManager : MonoBehaviour {

	/// <summary>
	/// Used two ways: Awake shows a hint every 4 failures, and it is the bit width of each level's
	/// field in the fail record, which caps a stored count at 15.
	/// </summary>
	private const int LEVEL_FAILURE_THRESHOLD = 4;
	private const int PLAYER_JAIL_FAILURE_THRESHOLD = 5;

	/// <summary>
	/// Defaults copied into Robber's static slow-motion settings by Awake unless
	/// useExtendedSlowMotion selects the inspector values SlowDown and SlowTime.
	/// </summary>
	private const float SLOW_DOWN = 0.2f;
	private const float SLOW_TIME = 2f;

	private CNR_InputManager inputManager;
	/// <summary>
	/// Built in Start from CNR_Object components under the object named "Actors"; it stays null
	/// when that object is missing, which StopAllEntities, Update and CanSwap check for.
	/// </summary>
	private List<CNR_Object> EntityList;
	/// <summary>
	/// Every BANK node under "Map"; ApproachNode treats the approach step as done once the count of
	/// approached banks reaches its size.
	/// </summary>
	private List<NavNode> bankList;
	/// <summary>
	/// Written by IsRobberOutOfMoves only on its top-level call and passed to the input manager
	/// when FailLevel runs.
	/// </summary>
	private string failReason = string.Empty;

	public Action m_successAction;
	public Action m_playerJailAction;

	[HideInInspector]
	public bool m_newTime = false, m_newBeat = false, m_newDanger = false;
	
	public GameObject briefingWindow;
	
	[HideInInspector]
	public float m_executionTime;

	[HideInInspector]
	public bool m_inExecution = false;

	/// <summary>
	/// Static; Start zeroes it per level and Update adds frame time only while Paused is false.
	/// </summary>
	static private float m_pauseTime = 0f;

	/// <summary>
	/// Packed fail counts, four bits per scene index; created lazily and kept across scene loads.
	/// </summary>
	static private List<int> mLevelFailRecord = null;
	
	/// <summary>
	/// Static session count of failures, raised by FailLevel and cleared on success in
	/// AwardAchievements or by ResetTimesLevelFailed.
	/// </summary>
	private static int m_timesLevelFailed = 0;

	/// <summary>
	/// Number of bank nodes currently on the planned path; ApproachNode raises it and RemoveNode
	/// and ClearPath lower it.
	/// </summary>
	private int banksApproached;

	public float SlowDown = SLOW_DOWN;
	public float SlowTime = SLOW_TIME;
	public bool useExtendedSlowMotion = false;

	/// <summary>
	/// Set when ActivateAllRobbers is called while the pause menu is open, so UnpauseGame can start
	/// the robbers once the menu closes.
	/// </summary>
	private bool bShouldActivateRobbers = false;

	// Will need to re-activate if reactivate in UnpauseGame
	// after deactivated by PauseGame.
	private bool briefingReactivate = false;

	public SetAudioClip approachSound, escapeSound, snatchSound, diamondSound, nodeSound;

	/// <summary>
	/// isAlreadyFailing keeps Update from starting a new StuckFailLevel coroutine every frame while
	/// one is already waiting.
	/// </summary>
	private bool clockBegun = false, m_bBankCracked = false, bLevelComplete = false, isAlreadyFailing = false;
	
	/// <summary>
	/// Static, so it is still readable after the scene loaded by the jail action; set in
	/// TransitionLevel when the leader reached the arrest limit.
	/// </summary>
	public static bool isPlayerInJail = false;

	// Preparation variables
	public bool bApproachReady = false, bEscapeReady = false, bSnatchReady = false;
	
	/// <summary>
	/// Snapshots of the inspector ready flags taken once in Start by SetDefaultPreps, before any
	/// node is added.
	/// </summary>
	private bool m_bDefaultApproach = false, m_bDefaultEscape = false, m_bDefaultSnatch = false;
	
	private int m_numStars = 0, m_itemUseCount = 0;

	/// <summary>
	/// Rewritten every frame by Update through CanSwap; SwapLoot acts on whatever pair the last
	/// frame found.
	/// </summary>
	Robber toGive, toTake;
	ActionButtonScript swapButton;

	/// <summary>
	/// Visited set for the recursive IsRobberOutOfMoves search, replaced with a fresh list on each
	/// top-level call.
	/// </summary>
	public List<Robber> dependentRobbers = new List<Robber>();
	/// <summary>
	/// Recomputed each frame by Update; StuckFailLevel reads it again after its delay so a leader
	/// that got moving in between does not fail the level.
	/// </summary>
	private bool leaderOutOfMoves = false;

	// Static functions

	public static int ResetTimesLevelFailed()
	{
		// Always returns 0 after clearing the static session count.
		m_timesLevelFailed = 0;
		return m_timesLevelFailed;
	}

	void Awake()
	{
		// Record the level start event if it has not previously been completed
		string loadedLevelName = Application.loadedLevelName;
		MissionManager missionMgr = MissionManager.Get();

		// The start event is logged only while the item-use goal is open, the same test
		// CompleteLevel uses to tell a first clear from a replay.
		if (missionMgr.DidCompleteItemUseGoal(loadedLevelName) == false &&
		   	 AdManager.Apmetrix != null)
		{
			AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
				new string[] {	
				EventEnums.LEVEL_EVENT.LEVEL_START.ToString(),
				Application.loadedLevelName,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				string.Empty,
				LevelManager.GetLoadedLevelIndex(),
				StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
				SystemInfo.deviceUniqueIdentifier } );
		}
		
		// Shows a hint on every positive multiple of 4 session failures: after the 4th and 8th
		// failed reload it shows, after the 5th to 7th it does not.
		if (m_timesLevelFailed % LEVEL_FAILURE_THRESHOLD == 0 && m_timesLevelFailed > 0)
		{
			MissionManager.Get().CreateHintPopup();
		}
		
		// These are static on Robber, so each level's Awake overwrites the values for every
		// robber.
		if (useExtendedSlowMotion)
		{
			Robber.SlowMoSlowDown = SlowDown;
			Robber.SlowMoTime = SlowTime;
		}
		else
		{
			Robber.SlowMoSlowDown = SLOW_DOWN;
			Robber.SlowMoTime = SLOW_TIME;
		}
	}
	
	public void AutoWin()
	{
		CompleteLevel();		
	}

	private static bool b_gamePaused = false;

	/// <summary>
	/// Chooses by the static flag, so a pause set through the static Pause() is undone here by
	/// UnpauseGame as well.
	/// </summary>
	public void TogglePause()
	{
		if (b_gamePaused)
		{
			UnpauseGame();
		}
		else
		{
			PauseGame();
		}
	}

	/// <summary>
	/// Besides setting the flag, hides the briefing window if it is showing and pauses game audio;
	/// the static Pause() only sets the flag.
	/// </summary>
	public void PauseGame()
	{
		// briefingWindow may be null if in Cinematic game mode.
		if (briefingWindow)
		{
			PlayNextAnim playAnim = briefingWindow.GetComponent<PlayNextAnim>();
			
			// When the next clip is "SlideWindowOutOver" the window is on screen, so that clip is
			// started and briefingReactivate tells UnpauseGame to play the next one.
			if (playAnim && playAnim.GetNextAnimClip ().name == "SlideWindowOutOver")
			{
				playAnim.StartAction(name + "-" + GetType().ToString());
				briefingReactivate = true;
			}
			else
			{
				briefingReactivate = false;
			}
		}
		
		b_gamePaused = true;
		GameManager.Instance.m_audioMng.Pause();
	}
	
	public void UnpauseGame()
	{
		// Unpausing is refused while the PausePanel is current and showing, so the menu has to
		// close before play resumes.
		if (IsMenuOpen())
		{
			return;
		}

		if (briefingWindow != null && briefingReactivate)
		{
			PlayNextAnim playAnim = briefingWindow.GetComponent<PlayNextAnim>();
			
			if (playAnim)
			{
				playAnim.StartAction(name + "-" + GetType().ToString());
				briefingReactivate = false;
			}
		}
		
		b_gamePaused = false;
		GameManager.Instance.m_audioMng.Resume();

		// Runs an activation that ActivateAllRobbers deferred while the menu was open.
		if (bShouldActivateRobbers)
		{
			ActivateAllRobbers();
			bShouldActivateRobbers = false;
		}
	}

	public bool GetGamePaused()
	{
		return b_gamePaused;
	}

	// Sound functions
	public void PlayApproachSound()
	{
		// Each Play*Sound method plays its clip by name through GameManager and does nothing when
		// the clip is unassigned.
		if (approachSound)
		{
			GameManager.PlaySound(approachSound.name);
		}
	}

	public void PlayEscapeSound()
	{
		if (escapeSound)
		{
			GameManager.PlaySound(escapeSound.name);
		}
	}

	public void PlaySnatchSound()
	{
		if (snatchSound)
		{
			GameManager.PlaySound(snatchSound.name);
		}
	}

	public void PlayDiamondSound()
	{
		if (diamondSound)
		{
			GameManager.PlaySound(diamondSound.name);
		}
	}

	public void PlayNodeSound()
	{
		if (nodeSound)
		{
			GameManager.PlaySound(nodeSound.name);
		}
	}

	// Level state functions
	public bool GetClockBegun()
	{
		return clockBegun;
	}

	public bool GetBankCracked()
	{
		return m_bBankCracked;
	}

	public void SetBankCracked(bool valueIn)
	{
		m_bBankCracked = valueIn;
	}
	
	public bool GetLevelComplete()
	{
		return bLevelComplete;
	}

	public void ResetPath()
	{
		// Puts the plan back in the APPROACH step; OnAccompliceArrested calls it before reloading.
		Plan.SetState(Plan.PlanType.APPROACH);
	}

	/// <summary>
	/// Ends the level as a success: freezes the scene, scores the three goals, unlocks item slots,
	/// raises the stored mission state, logs, then starts TransitionLevel with a 2 second wait.
	/// </summary>
	public void CompleteLevel()
	{
		// make sure to hide the pause menu before moving on
		PanelManager.Get().HidePanelTab("PausePanel");

		StopClock();
		Plan.SetState(Plan.PlanType.NONE);
		InputSelection.PauseDisabled = true;
		// UnpauseGame returns early while the pause panel is showing, so it relies on the panel
		// having been hidden above.
		UnpauseGame();
		StopAllEntities();
		bLevelComplete = true;

		// Read before any SetMissionState below, so the star comparison later sees the state
		// stored before this run.
		int missionState = (int)MissionManager.Get().GetMissionState(Application.loadedLevelName);
		int itemUseStars = 0;

		MissionManager missionMgr = MissionManager.Get();
		string loadedLevelName = Application.loadedLevelName;

		// itemUseStars counts goals completed for the first time this run; the item-use goal is
		// marked done on any clear, so it gives a star only on the first one.
		if (missionMgr.DidCompleteItemUseGoal(loadedLevelName) == false)
		{
			++itemUseStars;
		}
		
		missionMgr.CompletedItemUseGoal(loadedLevelName);
		
		// A replay is any clear after the first; example: a first clear under time with enough
		// calling cards gives itemUseStars 3 and isReplay false.
		bool isReplay = itemUseStars == 0;
		
		float completionTimeGoal = missionMgr.GetCompletionTimeGoal(loadedLevelName);
		// The goal is met only when execution time is strictly under it; goal 30 and time 29.5
		// meets it, time 30 does not.
		if (completionTimeGoal - m_executionTime > 0f)
		{
			if (missionMgr.DidCompleteTimeGoal(loadedLevelName) == false)
			{
				++itemUseStars; // Tie time star to item use star - need the hack to know when all stars have been earned at the end of a level.
			}
			missionMgr.CompletedTimeGoal(loadedLevelName);
		}
		
		int numStarsToComplete = missionMgr.GetCallingCardGoal(loadedLevelName);
		// m_numStars counts AddStar calls made during this run.
		if (m_numStars >= numStarsToComplete)
		{
			if (missionMgr.DidCompleteCallingCardGoal(loadedLevelName) == false)
			{
				++itemUseStars; // Tie callingCard star to item use star - need the hack to know when all stars have been earned at the end of a level.
			}
			missionMgr.CompletedCallingCardGoal(loadedLevelName);
		}

		// A replay that newly meets the time or calling-card goal gives itemUseStars of 1 or 2 and
		// earns BackToTheScene.
		if (isReplay && itemUseStars > 0)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.BackToTheScene, 100);
		}
		// No replay, all three stars means achievement is available
		else if (isReplay == false && itemUseStars == 3 && !missionMgr.IsTutorial(loadedLevelName))
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.ProperVillian, 100);
		}

		// SetupConclusionCinematic does nothing unless every mission is completed, so calling it
		// from both places is harmless to the result.
		if (GameManager.ShouldShowConclusion())
		{
			SetupConclusionCinematic();
		}

		// A first clear moves the state up to COMPLETED_0 and then checks whether that finished
		// the whole game.
		if (missionState < (int)LevelSelection.LevelSelectState.COMPLETED_0)
		{
			MissionManager.Get().SetMissionState(Application.loadedLevelName, LevelSelection.LevelSelectState.COMPLETED_0);

			if (MissionManager.Get().CompletedEveryMission())
			{
				SetupConclusionCinematic();
			}
		}
		
		// Slot 1 opens when global diamonds plus this run's new stars exceed 10, slot 2 when they
		// exceed 20; example: 9 + 2 = 11 opens slot 1 only, and only LOCKED slots change.
		if (GameManager.Instance.m_globalDiamondCount + itemUseStars > 10)
		{
			for (int i = 0; i < InventoryManager.Get().AllRobbers.Count; i++)
			{
				RobberInfo robber = InventoryManager.Get().AllRobbers[i];
				
				if (robber.GetSlotState(1) == RobberInfo.ItemSlot.SLOT_STATE.LOCKED)
				{
					robber.SetSlotState(1, RobberInfo.ItemSlot.SLOT_STATE.EMPTY);
				}
			}
		}
		
		if (GameManager.Instance.m_globalDiamondCount + itemUseStars > 20)
		{
			for (int i = 0; i < InventoryManager.Get().AllRobbers.Count; i++)
			{
				RobberInfo robber = InventoryManager.Get().AllRobbers[i];
				
				if (robber.GetSlotState(2) == RobberInfo.ItemSlot.SLOT_STATE.LOCKED)
				{
					robber.SetSlotState(2, RobberInfo.ItemSlot.SLOT_STATE.EMPTY);
				}
			}
		}	

		// Stars already stored are the state's distance above COMPLETED_0, floored at 0; a first
		// clear read its state before COMPLETED_0 was written, so it counts as 0.
		int numStarsEarned = Mathf.Max(0, missionState - (int)LevelSelection.LevelSelectState.COMPLETED_0);

		int numStars = this.GetNumStars();
		// The stored state only rises: stored COMPLETED_1 and 2 stars this run writes COMPLETED_2,
		// while 0 or 1 star leaves it unchanged.
		if (numStars > numStarsEarned)
		{
			// The new state is written as COMPLETED_0 + stars. Example: 2 stars gives COMPLETED_2.
			MissionManager.Get().SetMissionState(Application.loadedLevelName, (LevelSelection.LevelSelectState)((int)LevelSelection.LevelSelectState.COMPLETED_0 + numStars));
		}
		
		InventoryManager.Get().LevelSuccess();
		
		// Resolved the level complete event with unique and repeat visits to this level.
		if (AdManager.Apmetrix != null)
		{
			if (isReplay)
			{
				AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
					new string[] {	
						EventEnums.LEVEL_EVENT.LEVEL_REPLAY.ToString(),
						Application.loadedLevelName,
						"#" + itemUseStars.ToString(),
						string.Empty,
						string.Empty,
						string.Empty,
						string.Empty,
						string.Empty,
						LevelManager.GetLoadedLevelIndex(),
						StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
						SystemInfo.deviceUniqueIdentifier} );
			}
			else
			{
				AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
					new string[] {
						EventEnums.LEVEL_EVENT.LEVEL_COMPLETE.ToString(),
						Application.loadedLevelName,
						"#" + itemUseStars.ToString(),
						m_executionTime.ToString(),
						"#" + m_timesLevelFailed.ToString(), 
						"#" + missionMgr.GetGameCompletion().ToString(),
						"#" + missionMgr.GetMissionsSkipped(loadedLevelName).ToString(),
						string.Empty,
						string.Empty,
						string.Empty,
						string.Empty,
						LevelManager.GetLoadedLevelIndex(),
						StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
						SystemInfo.deviceUniqueIdentifier} );
			}
		}
		
		// AwardAchievements runs at the end of this coroutine, after the wait.
		StartCoroutine(TransitionLevel(true, 2));
	}
	
	/// <summary>
	/// Called at the end of TransitionLevel; on failure it returns at once, so the fail count
	/// cleared at its end is cleared only after a success.
	/// </summary>
	void AwardAchievements(bool levelSuccess)
	{
		if(!levelSuccess)
		{
			return;
		}
		
		MissionManager missionMgr = MissionManager.Get();
		string missionName = Application.loadedLevelName;
		
		// level 1 - first tutorial is complete
		if (missionName == "Tutorial_Pathing")
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.LevelOne, 100);				
		}
		
		// step by step tutorial section is complete
		if (missionMgr.IsMissionSetDone(MissionManager.MISSION_SET.TutorialDemo))
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.FishTrain, 100);				
		}
		
		if (missionMgr.IsMissionSetDone(MissionManager.MISSION_SET.TutorialHack))
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.TrainAce, 100);				
		}
		
		if (missionMgr.IsMissionSetDone(MissionManager.MISSION_SET.TutorialKnox))
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.KnoxTrain, 100);				
		}
		
		if (missionMgr.IsMissionSetDone(MissionManager.MISSION_SET.TutorialWheel))
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.TrainDali, 100);				
		}
		
		// all levels of a region are complete
		bool Brooklyn  = missionMgr.IsLocationDone("BROOKLYN");
		if (Brooklyn)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteBrooklyn, 100);				
		}
		
		bool statenIsland  = missionMgr.IsLocationDone("STATEN");
		if (statenIsland)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteStaten, 100);				
		}
		
		bool queens  = missionMgr.IsLocationDone("QUEENS");
		if (queens)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteQueens, 100);				
		}
		
		bool bronx  = missionMgr.IsLocationDone("BRONX");
		if (bronx)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteBronx, 100);				
		}
		
		bool manhattanS  = missionMgr.IsLocationDone("MANHATTAN SOUTH");
		if (manhattanS)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteManhattanS, 100);				
		}
		
		bool manhattanN  = missionMgr.IsLocationDone("MANHATTAN NORTH");
		if (manhattanN)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteManhattanN, 100);				
		}
		
		// The city-wide award needs all six regions done.
		bool FatCity = Brooklyn && statenIsland && queens && bronx && manhattanS && manhattanN;
		if(FatCity)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.CompleteFatCity, 100);				
		}
		
		// all diamonds of a region are collected
		bool gemsBrooklyn  = missionMgr.IsGemsDoneForLocation("BROOKLYN");
		if (gemsBrooklyn)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondBrooklyn, 100);				
		}
		
		bool gemsStaten  = missionMgr.IsGemsDoneForLocation("STATEN");
		if (gemsStaten)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondStatenIsland, 100);				
		}
		
		bool gemsQueens  = missionMgr.IsGemsDoneForLocation("QUEENS");
		if (gemsQueens)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondQueens, 100);				
		}
		
		bool gemsBronx  = missionMgr.IsGemsDoneForLocation("BRONX");
		if (gemsBronx)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondBronx, 100);				
		}
		
		bool gemsManhattanS  = missionMgr.IsGemsDoneForLocation("MANHATTAN SOUTH");
		if (gemsManhattanS)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondManhattanS, 100);				
		}
		
		bool gemsManhattanN  = missionMgr.IsGemsDoneForLocation("MANHATTAN NORTH");
		if (gemsManhattanN)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondManhattanN, 100);				
		}
		
		bool gems  = gemsBrooklyn && gemsStaten && gemsQueens && gemsBronx && gemsManhattanS && gemsManhattanN;
		if(gems)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DiamondFatCity, 100);				
		}
		
		// level completed in less than half of the time
		if(m_executionTime < missionMgr.GetCompletionTimeGoal(Application.loadedLevelName)/2)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Fast, 100);				
		}

		// level completed in more than 60 seconds
		if(m_executionTime > 60f)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.SlowAndSteady, 100);				
		}

		// level completed successfully after 10 or more failures
		if(GetTimesPlayerFailedLevel(Application.loadedLevel) >= 10 && levelSuccess)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.NoSucceed, 100);				
		}
		
		// acomplice has been captured
		bool accompliceCaught = false;
		
		// Robbers with no owner object are not in this level and are skipped.
		for (int i=0; i<InventoryManager.Get().AllRobbers.Count; ++i)
		{
			RobberInfo robber = InventoryManager.Get().AllRobbers[i];
			
			if(robber.GetOwner()!=null)
			{
				Robber r = robber.GetOwner().GetComponent<Robber>();
				if(r.IsCaught && r.IsAccomplice)
				{
					accompliceCaught = true;
					break;
				}
			}
		}
		
		if(accompliceCaught)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.FallGuy, 100);				
		}

		int numEnemies = 0;
		// countedEnemies keeps a cop's GameObject from being counted twice if it appears more than
		// once in EntityList; SmashnGrab is reported once per chasing cop.
		List<GameObject> countedEnemies = new List<GameObject>();
		
		foreach (CNR_Object actor in EntityList)
		{
			Cop enemy = actor.GetComponent<Cop>();
			if (enemy && !countedEnemies.Contains(enemy.gameObject))
			{
				countedEnemies.Add(enemy.gameObject);
				++numEnemies;
				
				if(enemy.IsChasingRobber)
				{
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.SmashnGrab, 100);					
				}
			}
		}
				
		// Ninja needs at least five distinct cops present in the level when it ended.
		if(numEnemies >= 5)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Ninja, 100);				
		}

		// More the Merrier
		string outString;
		List<RobberInfo.ACCOMPLICE_TYPE> requiredAccomplices = missionMgr.GetRequiredAccomplices(missionName, out outString);
		bool usingSomeoneElse = false;

		// usingSomeoneElse is overwritten for each showing accomplice that used an item, so the
		// last such accomplice in list order decides it.
		foreach (CNR_Object actor in EntityList)
		{
			if(!actor)
			{
				continue;
			}

			Robber r = actor.GetComponent<Robber>();			
			if (r && r.IsAccomplice && r.IsShowing() && r.HasUsedItem)
			{
				usingSomeoneElse = !requiredAccomplices.Contains(r.robberType);
			}
		}

		if(usingSomeoneElse)
		{
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.MoreTheMerrier, 100);				
		}

		// Because the level was completed, reset the level fail record
		if (levelSuccess)
		{
			m_timesLevelFailed = 0;
			SetTimesPlayerFailedLevel(Application.loadedLevel, 0);
		}
	}
	
	/// <summary>
	/// Marks a failure as pending, waits, and fails the level as stuck only if the leader is still
	/// out of moves; otherwise clears the mark so Update can try again.
	/// </summary>
	IEnumerator StuckFailLevel(float waitForSeconds)
	{
		isAlreadyFailing = true;
		yield return new WaitForSeconds(waitForSeconds);
		
		if (leaderOutOfMoves)
		{
			FailLevel(false);
		}
		else
		{
			isAlreadyFailing = false;
		}
	}
	
	/// <summary>
	/// StopAllEntities runs on every call, but the rest runs once per level because bLevelComplete
	/// is set here and by CompleteLevel.
	/// </summary>
	public void FailLevel(bool busted = true)
	{
		StopAllEntities();

		if (!bLevelComplete)
		{
			SetInExecution(false);
			StopClock();
			bLevelComplete = true;
		
			if (inputManager != null)
			{
				inputManager.FailLevel(busted, failReason);
			}
			
			InventoryManager.Get().LevelFailed();

			// Record the level fail event
			if (AdManager.Apmetrix != null)
			{
				AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
					new string[] {
						EventEnums.LEVEL_EVENT.LEVEL_FAIL.ToString(),
						Application.loadedLevelName,
						busted ? "Busted" : "Stuck",
						string.Empty,
						string.Empty,
						string.Empty,
						string.Empty,
						LevelManager.GetLoadedLevelIndex(),
						StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)), SystemInfo.deviceUniqueIdentifier} );
			}

			// Save number of times player failed this level before the game exits
			int loadedLevel = Application.loadedLevel;
			// The stored per-level count saturates at 15 in SetTimesPlayerFailedLevel.
			SetTimesPlayerFailedLevel(loadedLevel, GetTimesPlayerFailedLevel(loadedLevel) + 1);
			
			m_timesLevelFailed++;
			
			// Failure waits 4 seconds before the load, against 2 for success.
			StartCoroutine(TransitionLevel(false, 4));
		}
	}
	
	/// <summary>
	/// Load next level for success or failure.
	/// </summary>
	/// <param name="bLevelSuccess">If set to <c>true</c> then this is level success.</param>
	/// <param name="waitTime">Wait time in seconds.</param>
	IEnumerator TransitionLevel(bool bLevelSuccess, float waitTime)
	{
		FPS.Reset(true);
		
		// Record the number of arrests for this level playthrough.
		if (AdManager.Apmetrix != null)
		{
			bool wasPlayerArrested = false;
			int numAccomplicesArrested = 0;
			
			for (int i=0; i<InventoryManager.Get().AllRobbers.Count; i++)
			{
				RobberInfo robberInfo = InventoryManager.Get().AllRobbers[i];
				
				if (robberInfo.GetOwner() == null)
				{
					continue;
				}
				
				Robber robber = robberInfo.GetOwner().GetComponent<Robber>();
				
				// A caught robber that is not an accomplice is taken to be the player.
				if (robber.IsCaught)
				{
					if (robber.IsAccomplice)
					{
						++numAccomplicesArrested;
					}
					else
					{
						wasPlayerArrested = true;
					}
				}
			}
			
			if (wasPlayerArrested || numAccomplicesArrested > 0)
			{
				if (AdManager.Apmetrix != null)
				{
					AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
						new string[] {
							"Arrest Counter",
							Application.loadedLevelName,
							wasPlayerArrested ? "Player arrested" : string.Empty,
							"#" + numAccomplicesArrested.ToString(),
							string.Empty,
							string.Empty,
							string.Empty,
							string.Empty,
							LevelManager.GetLoadedLevelIndex(),
							StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
							SystemInfo.deviceUniqueIdentifier} );
				}
			}
		}
		
		yield return new WaitForSeconds(waitTime);
		
		// Stopped after the wait so effects play through the pause before the next screen.
		GameManager.Instance.m_effectMng.StopEffect(true);
		
		if (bLevelSuccess)
		{
			m_successAction.StartAction(name + "-" + GetType().ToString());
			
			List<Robber> robberList = new List<Robber>();
			
			foreach (CNR_Object cnrObj in EntityList)
			{
				if (!cnrObj)
				{
					continue;
				}
				
				Robber robber = cnrObj.GetComponent<Robber>();
				
				if (robber)
				{
					robber.MissionCompleted(true);
					robberList.Add(robber);
				}
			}
			
			bool driverPresent = false;
			int robbersUsed = 0, robbersOnHideout = 0;
			
			// The wheel man is not counted; a riding robber counts as 2 both when used and when on
			// the hideout.
			foreach (Robber robber in robberList)
			{
				if (robber.robberType == RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN)
				{
					driverPresent = true;
				}
				else if (robber.IsShowing())
				{
					robbersUsed += robber.IsRiding ? 2 : 1;
					
					if (robber.isOnHideout)
					{
						robbersOnHideout += robber.IsRiding ? 2 : 1;
					}
				}
			}
			
			// KnoxFour needs a count of at least 4 by the rule above.
			if (robbersUsed >= 4)
			{
				AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.KnoxFour, 100);
			}
			
			// NoManBehind needs every counted robber on the hideout and at least 2 counted, or at
			// least 3 with a wheel man; example: wheel man plus one riding robber and one more
			// gives 3 and earns it.
			if (robbersUsed >= 2 && robbersOnHideout == robbersUsed)
			{
				if (driverPresent)
				{
					if (robbersUsed >= 3)
					{
						AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.NoManBehind, 100);
					}
				}
				else
				{
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.NoManBehind, 100);
				}
			}
			
			if (AdManager.Apmetrix != null)
			{
				AdManager.Apmetrix.logEvent(eventTypes.LEVEL,
					new string[] {	EventEnums.STATUS_EVENT.STATUS_UPDATE.ToString(),
									Application.loadedLevelName,
									"#" + GameManager.Instance.m_globalDiamondCount.ToString(),
									"#" + InventoryManager.Get().GetFatBucks().ToString(),
									string.Empty,
									string.Empty,
									string.Empty,
									string.Empty,
									string.Empty,
									LevelManager.GetLoadedLevelIndex(),
									StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
									SystemInfo.deviceUniqueIdentifier } );
			}
		}
		else
		{
			bool leaderArrested = false;
			bool accompliceArrested = false;
			
			string outString;
			List<RobberInfo.ACCOMPLICE_TYPE> requiredAccomplices = MissionManager.Get().GetRequiredAccomplices(Application.loadedLevelName, out outString);
			
			foreach (CNR_Object entity in EntityList)
			{
				if (entity != null)
				{
					Robber robber = entity.GetComponent<Robber>();
					RobberInfo robberInfo = robber ? robber.GetInfo() : null;
					
					// Arrest here means TimesCaught reached the bail limit, not just IsCaught; an
					// accomplice counts only if the mission requires its type.
					if (robberInfo != null && robberInfo.RobberBailInformation.TimesCaught >= robberInfo.RobberBailInformation.MaxTimesCaughtBeforeArrested)
					{
						if (robber.robberType == RobberInfo.ACCOMPLICE_TYPE.LEADER)
						{
							isPlayerInJail = true;
							leaderArrested = true;
						}
						else if (requiredAccomplices.Contains(robber.robberType))
						{
							accompliceArrested = true;
						}
					}
				}
			}
			
			// Saved before the jail action or reload takes over.
			SaveManager.Save();

			// A leader arrest takes priority over an accomplice arrest; with neither, the level
			// reloads as it was.
			if (leaderArrested)
			{
				OnLeaderArrested();
			}
			else if (accompliceArrested)
			{
				OnAccompliceArrested();
			}
			else
			{
				ReloadLevel();
			}
		}

		AwardAchievements(bLevelSuccess);
	}
	
	/// <summary>
	/// Cancels every actor's current activity; a no-op when Start found no actor root.
	/// </summary>
	void StopAllEntities()
	{
		if (EntityList == null)
		{
			return;
		}
		
		foreach (CNR_Object actor in EntityList)
		{
			actor.Cancel();
		}
	}

	void SetDefaultPreps()
	{
		m_bDefaultApproach = bApproachReady;
		m_bDefaultEscape = bEscapeReady;
		m_bDefaultSnatch = bSnatchReady;
	}

	// Preparation functions
	public bool GetApproachReady()
	{
		return bApproachReady;
	}
	
	/// <summary>
	/// Setting the same value does nothing, and the sound plays only on a false-to-true change, so
	/// ClearPath's false calls are silent.
	/// </summary>
	void SetApproachReady(bool valueIn)
	{
		if (bApproachReady == valueIn)
		{
			return;
		}
		
		bApproachReady = valueIn;
		
		if (bApproachReady)
		{
			PlayApproachSound();
		}
	}
	
	public bool GetDefaultApproach()
	{
		return m_bDefaultApproach;
	}
	
	public bool GetEscapeReady()
	{
		return bEscapeReady;
	}
	
	void SetEscapeReady(bool valueIn)
	{
		if (bEscapeReady == valueIn)
		{
			return;
		}
		
		bEscapeReady = valueIn;

		if (bEscapeReady)
		{
			PlayEscapeSound();
		}
	}
	
	public bool GetDefaultEscape()
	{
		return m_bDefaultEscape;
	}
	
	public bool GetSnatchReady()
	{
		return bSnatchReady;
	}
	
	public void SetSnatchReady(bool valueIn)
	{
		if (bSnatchReady == valueIn)
		{
			return;
		}
		
		bSnatchReady = valueIn;

		if (bSnatchReady)
		{
			PlaySnatchSound();
		}
	}
	
	public bool GetDefaultSnatch()
	{
		return m_bDefaultSnatch;
	}

	public int GetNumStars()
	{
		return m_numStars;
	}

	/// <summary>
	/// Counts calling cards collected this run; CompleteLevel compares the count with the
	/// calling-card goal.
	/// </summary>
	public void AddStar()
	{
		PlayDiamondSound();
		
		++m_numStars;
	}

	public void AddItemUseToCount()
	{
		++m_itemUseCount;
	}

	public List<CNR_Object> GetEntityList()
	{
		return EntityList;
	}

	// Start is called just before the Update function the first time this script is enabled
	void Start()
	{
		// Zeroed per level because the counter is static.
		m_pauseTime = 0f;
		
		if(!MissionManager.Get().DidCompleteTimeGoal(Application.loadedLevelName))
		{
			m_newTime = true;
		}
		
		if(!MissionManager.Get().DidCompleteItemUseGoal(Application.loadedLevelName))
		{
			m_newBeat = true;
		}
		
		if(!MissionManager.Get().DidCompleteCallingCardGoal(Application.loadedLevelName))
		{
			m_newDanger = true;
		}
		
		// The input manager must sit on this same GameObject; without it FailLevel skips showing
		// the fail message.
		if(gameObject.GetComponent<CNR_InputManager>())    // grab refs. to input and cam managers at start so I don't have to use slow BroadcastMessage!!!
		{
			inputManager = gameObject.GetComponent<CNR_InputManager>();
		}
		else
		{
			Debug.LogError("No Input Manager Detected!");
		}
		
		PlayerPrefs.SetInt("GameStarted",1);

		SetDefaultPreps();
		
		GameObject actorRoot = GameObject.Find("Actors");
			
		// Returning here, or at the "Map" check, also skips finding the swap button and creating
		// the fail record; the fail-record helpers create it on demand instead.
		if(actorRoot == null)
		{
			return;
		}
		
		// Initially capture all childed Actors into the list for use throughout the game session
		CNR_Object[] entities = actorRoot.GetComponentsInChildren<CNR_Object>();
		
		EntityList = new List<CNR_Object>();
		
		foreach (CNR_Object entity in entities)
		{
			if (entity)
			{
				EntityList.Add(entity);

				if (!entity.GetComponent<Robber>())
				{
					continue;
				}
				
				Robber robber = entity.GetComponent<Robber>();
				
				// Each non-accomplice robber becomes the camera's cinematic target in turn, so the
				// last one found keeps it.
				if (robber != null && robber.IsAccomplice == false)
				{
					CameraSystem.Instance.SetCinematicTarget(robber.transform);
				}
			}
		}
		
		GameObject navRoot = GameObject.Find("Map");
			
		if(navRoot == null)
		{
			return;
		}
		
		bankList = new List<NavNode>();

		NavNode[] navNodes = navRoot.GetComponentsInChildren<NavNode>();
		
		foreach (NavNode node in navNodes)
		{
			if (node != null && node.nodeType == NavNode.NodeType.BANK)
			{
				bankList.Add(node);
			}
		}

		// find the swap button in scene
		GameObject[] actionButtons = GameObject.FindGameObjectsWithTag("ACTION_BUTTON");

		// If several buttons are of type SWAP, the last one found is used.
		foreach(GameObject actionButton in actionButtons)
		{
			if(actionButton.GetComponent<ActionButtonScript>() && actionButton.GetComponent<ActionButtonScript>().buttonType == ActionButtonScript.ButtonType.SWAP)
			{
				swapButton = actionButton.GetComponent<ActionButtonScript>();
			}
		}

		// Creates the packed fail record only if this process has none yet.
		InitializeFailRecord();

	}

	/// <summary>
	/// Moves the payload from the carrier to the nearby robber that Update's last CanSwap call
	/// found.
	/// </summary>
	public void SwapLoot()
	{
		if (toGive != null && toTake != null)
		{
			toGive.RemovePayload();
			toTake.GivePayload();
		}
	}
	
	void Update()
	{	
		// find canswitch and set swap button
		if(CanSwap(out toGive, out toTake))
		{
			if(swapButton != null)
			{
				swapButton.SetButtonActive();
			}
		}
		else
		{
			if(swapButton != null)
			{
				swapButton.SetButtonInactive();
			}
		}
	
		// Execution time stops counting once the level completes, so CompleteLevel and
		// AwardAchievements see the final time.
		if (!GetGamePaused() && m_inExecution && !bLevelComplete)
		{
			m_executionTime += Time.deltaTime;
		}
		
		if (!Paused)
		{
			m_pauseTime += Time.deltaTime;
		}

		if (EntityList == null)
		{
			return;
		}
		
		foreach (CNR_Object actor in EntityList)
		{
			// With more than one non-accomplice robber, leaderOutOfMoves holds the result for the
			// last one in the list.
			Robber robber = actor.gameObject.GetComponent<Robber>();
			
			if (robber && !robber.IsAccomplice)
			{
				if (robber.IsStuck)
				{
					leaderOutOfMoves = IsRobberOutOfMoves(robber, true);
				}
				else
				{
					leaderOutOfMoves = false;
				}
				
				if (leaderOutOfMoves && !isAlreadyFailing)
				{
					// StartCoroutine runs the coroutine up to its first yield at once, so
					// isAlreadyFailing is already true for the rest of this loop.
					StartCoroutine(StuckFailLevel(1f));
				}
			}
	
			if (robber && robber.IsAccomplice)
			{
				// Overlap is checked only against the first other actor tagged ROBBER; a squared
				// distance under 0.5 means closer than about 0.71 units.
				foreach (CNR_Object secondActor in EntityList)
				{
					if (secondActor != actor && secondActor.tag == "ROBBER")
					{
						float sqrDist = (secondActor.transform.position - robber.transform.position).sqrMagnitude;
						robber.SetOverlap(sqrDist < 0.5f);
						break;
					}
				}
			}
		}
	}

	public void NextLevel()
	{
		//LOAD THE next level
		if (Application.loadedLevel+1 < Application.levelCount)
		{
			LoadingScreen.Get().LoadLevel(Application.loadedLevel+1);
		}
		else
		{
			LoadingScreen.Get().LoadLevel(0);
		}
		
	}

	public void ResetLevel()
	{
		SetInExecution(false);
		LoadingScreen.Get().LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Input stops even when activation is deferred or dropped; while paused it starts robbers
	/// later only if the pause menu is open, and otherwise activation does not happen.
	/// </summary>
	public void ActivateAllRobbers()
	{
		CNR_InputManager.m_stopInput = true;
		
		if (GetGamePaused())
		{
			if (IsMenuOpen())
			{
				bShouldActivateRobbers = true;
			}
			
			return;
		}
		
		SetInExecution(true);
		// Timing starts from the moment robbers are told to run.
		m_executionTime = 0f;
		
		foreach (CNR_Object actor in EntityList)
		{
			Robber robber = actor.GetComponent<Robber>();
		
			if (robber)
			{
				robber.Run();
			}
		}
		
		// Turn off the reveal path icon
		RevealPath.Instance.HideIcon();

		RobberAndItemsTopDisplay.Get().Clean();
	}
	
	/// <summary>
	/// Cracks the safes/rings bells/laser doors(Start the execution phase) on all banks that were approached but not robbed
	/// </summary>
	public void StartExecution()
	{
		//Activate the all the node that was approachced but not being initilaized by robber, for exanple Bank2, bank3  
		GameObject[] navNodeList = GameObject.FindGameObjectsWithTag("NAVNODE");
		
		// Every NAVNODE-tagged object that targets a building starts that building's execution,
		// whether or not a robber has reached it.
		foreach (GameObject navObj in navNodeList)
		{
			NavNode node = navObj.GetComponent<NavNode>();
			if (node != null && node.targetBuilding != null)
			{
				node.targetBuilding.GetComponent<CNR_Building>().StartExecution();
			}
		}

		PanelManager.OnBeganExecutionPhase();
	}

	//COP ACCESS FUNCTIONS//
	//This function returns a reference for the first cop found in the cop search
	public Cop GetFirstCop()
	{
		// Returns the first enabled cop in EntityList order, or null.
		foreach (CNR_Object actor in EntityList)
		{
			Cop cop = actor.GetComponent<Cop>();
								
			if (cop && cop.bEnabled)
			{
				return cop;
			}
		}
		
		return null;
	}

	//ROBBER ACCESS FUNCTIONS//
	//This function returns a reference for the first robber found in the robber search
	public Robber GetFirstRobber()
	{
		foreach (CNR_Object actor in EntityList)
		{
			Robber robber = actor.GetComponent<Robber>();
								
			if (robber && robber.bEnabled)
			{
				return robber;
			}
		}
		
		return null;
	}
	
	//This function returns a reference for the second robber found in the robber search
	public Robber GetSecondRobber()
	{
		// Skips the first enabled robber and returns the next one, or null when fewer than two are
		// enabled.
		bool foundFirst = false;
		
		foreach (CNR_Object actor in EntityList)
		{
			Robber robber = actor.GetComponent<Robber>();
			
			if (robber && robber.bEnabled)
			{
				if (foundFirst)
				{
					return robber;
				}
				else foundFirst = true;
			}
		}
		
		return null;
	}
	
	//This function will allow you to retrieve the two robbers who are in close proximity to each other, assuming the first robber to be the one to receive the payload.
	public bool CanSwap(out Robber toGive, out Robber toTake)
	{
		if (EntityList == null)
		{
			toGive = null;
			toTake = null;
			return false;
		}
		
		float closeRobberDistance = 5;
		
		foreach (CNR_Object actor in EntityList)
		{
			Robber robber = actor.GetComponent<Robber>();
		
			if (robber && robber.GetHasPayload())
			{
				toGive = robber;
				foreach (CNR_Object secondActor in EntityList)
				{
					Robber secondRobber = secondActor.GetComponent<Robber>();
				
					if (secondRobber && !secondRobber.Equals(robber) && Vector3.Distance(robber.transform.position,secondRobber.transform.position) < closeRobberDistance)
					{
						toTake = secondRobber;
						return true;
					}
				}
			}
		}
		
		toGive = null;
		toTake = null;
		return false;
	}
	
	public void StartClock()
	{
		// clockBegun makes StartClock and StopClock safe to call repeatedly; the ticking sound is
		// the AudioSource on this GameObject.
		if (!clockBegun)
		{
			AudioSource clockAudio = gameObject.GetComponent<AudioSource>();
			
			if (clockAudio)
			{
				clockAudio.Play();
			}
				
			clockBegun = true;
		}
	}
	
	void StopClock()
	{
		if (clockBegun)
		{
			AudioSource clockAudio = gameObject.GetComponent<AudioSource>();
			
			if (clockAudio)
			{
				clockAudio.Stop();
			}
			
			clockBegun = false;
		}
	}

	/// <summary>
	/// True when the robber is stuck at a node it cannot handle and no showing accomplice can clear
	/// that node for it, checked recursively for each candidate helper.
	/// </summary>
	bool IsRobberOutOfMoves(Robber robber, bool firstIter)
	{
		if (!robber.IsStuck || robber.CanDealWithNode(robber.StuckNode))
		{
			return false;
		}
		
		// Null when the blocking building has no ObstacleBuilding; then no fail reason is set and
		// the item check is skipped.
		ObstacleBuilding stuckObstacle = robber.StuckNode.targetBuilding.GetComponent<ObstacleBuilding>();

		if (firstIter)
		{
			dependentRobbers = new List<Robber>();
		}
		
		// A robber met again in the same chain counts as out of moves, which stops the recursion
		// from cycling between robbers.
		if (dependentRobbers.Contains(robber))
		{
			return true;
		}
		
		dependentRobbers.Add(robber);

		// if the robber got here for the first time, tell them why they failed (get item cost from school hall?)
		// only do this at the beginning when the first robber is out of moves.  Having later robbers
		// overwrite the fail reason isn't helpful.
		if (firstIter && stuckObstacle)
		{
			switch (stuckObstacle.GetInteractableRobberType())
			{
			case RobberInfo.ACCOMPLICE_TYPE.DEMOLITION:
				if (stuckObstacle.blockerObstacle)
					failReason = StringTranslator.GetString("FAIL_MSG_NEED_DEMOMAN");
				else
					failReason = StringTranslator.GetString("FAIL_MSG_STUCK_BRIDGE");
				break;
			case RobberInfo.ACCOMPLICE_TYPE.HACKER:
				failReason = StringTranslator.GetString("FAIL_MSG_NEED_HACKER");
				break;
			default:
				break;
			}
		}

		bool cantDoIt = true;

		foreach (CNR_Object actor in EntityList)
		{
			Robber accomplice = actor.GetComponent<Robber>();
			
			// A helper must be another showing accomplice that can handle the node and is not
			// itself out of moves; example: a stuck leader at a hacker node is not out of moves if
			// a showing hacker has the item and one of the node's objects on its path.
			if (accomplice && accomplice != robber && accomplice.IsAccomplice && accomplice.IsShowing())
			{
				if (accomplice.CanDealWithNode(robber.StuckNode))
				{
					if (IsRobberOutOfMoves(accomplice, false))
					{
						continue;
					}

					// The helper's planned path must include one of the stuck node's objects.
					foreach (GameObject node in robber.StuckNode.NodeObjects)
					{
						if (accomplice.NavNodeList.Contains(node.GetComponent<NavNode>()))
						{
							// make sure that the robber in the tutorial actually has their item (or they don't have the item and have the type that needs it as well (maybe this should still fail?))
							if (stuckObstacle && !stuckObstacle.RobberHasRequiredItem(accomplice))
							{
								// A missing-item reason replaces the obstacle reason set above;
								// continue moves on to the node's next object.
								if (firstIter)
								{
									if (accomplice.robberType == RobberInfo.ACCOMPLICE_TYPE.DEMOLITION)
									{
										failReason = StringTranslator.GetString("FAIL_MSG_DEMOMAN_NOITEM");
									} else if (accomplice.robberType == RobberInfo.ACCOMPLICE_TYPE.HACKER)
									{
										failReason = StringTranslator.GetString("FAIL_MSG_HACKER_NOITEM");
									}
								}
								continue;
							}
							else
							{
								cantDoIt = false;
								break;
							}
						}
					}
				}
			}
		}
		
		return cantDoIt;
	}
	
	/// <summary>
	/// Only set or clear the flag; unlike PauseGame and UnpauseGame they leave audio and the
	/// briefing window alone.
	/// </summary>
	public static void Pause()
	{
		b_gamePaused = true;
	}
	
	public static void Resume()
	{
		b_gamePaused = false;
	}
	
	/// <summary>
	/// Sets every state to speed 0 or 1 from the current flag, so it must be called again after the
	/// flag changes, and resuming always restores speed 1.
	/// </summary>
	public static void PauseAnimation(Animation anim)
	{
		if (anim == null)
		{
			return;
		}
		
		if (Paused)
		{
			foreach (AnimationState animState in anim)
			{
				animState.speed = 0f; 
			}
		}
		else
		{
			foreach (AnimationState animState in anim)
			{
				animState.speed = 1f; 
			}
		}
	}
	
	/// <summary>
	/// Resumes only systems that are paused, so stopped systems are not restarted.
	/// </summary>
	public static void PauseParticleSystem(ParticleSystem particleSystem)
	{
		if (particleSystem == null)
		{
			return;
		}
		
		if (Paused)
		{
			particleSystem.Pause();
		}
		else if (particleSystem.isPaused)
		{
			particleSystem.Play();
		}
	}
	
	/// <summary>
	/// Only pauses; resuming the source is left to the caller.
	/// </summary>
	public static void PauseAudio(AudioSource audioSource)
	{
		if (audioSource == null)
		{
			return;
		}
		
		if (Paused)
		{
			audioSource.Pause();
		}
	}
	
	public static float PausedTime
	{ 
		get
		{
			return m_pauseTime;
		}
	}
	
	/// <summary>
	/// Zero while paused, so movement scaled by it freezes during a pause.
	/// </summary>
	public static float PausedDeltaTime
	{ 
		get
		{
			if (Paused)
			{
				return 0f;
			}
			else
			{
				return Time.deltaTime;
			}
		}
	}
	
	public static bool Paused
	{ 
		get 
		{ 
			return b_gamePaused; 
		} 
	}
	
	/// <summary>
	/// Unity calls this after a scene loads; when the calling-card goal is already done, stars are
	/// removed from the direct children of "Map" only.
	/// </summary>
	public void OnLevelWasLoaded(int level)
	{
		if (MissionManager.Get().DidCompleteCallingCardGoal(Application.loadedLevelName))
		{
			GameObject map = GameObject.Find("Map");
			if (map)
			{
				int childCount = map.transform.childCount;
				for (int i = 0; i < childCount; ++i)
				{
					GameObject child = map.transform.GetChild(i).gameObject;

					NavNode node = child.GetComponent<NavNode>();
					if (node)
					{
						node.RemoveStar();
					}
				}
			}
		}

		// Clears a pause left over in the static flag from the previous scene.
		UnpauseGame();
	}
	
	public void ApproachNode(NavNode nodeIn)
	{
		if (nodeIn.nodeType == NavNode.NodeType.BANK)
		{
			// Counts banks up to the number in the level; example: with 2 banks the second one
			// added makes the count 2, sets approach ready and moves planning to ESCAPE.
			if (banksApproached < bankList.Count)  //because it's been cleared out)
			{
				banksApproached++;
				
				if (banksApproached == bankList.Count)
				{
					SetApproachReady(true);
					
					PlanningManager.Instance.SwitchState("ESCAPE");
				}
			}
		}
		else if (nodeIn.nodeType == NavNode.NodeType.HIDEOUT)
		{
			// A hideout finishes the escape step only after every bank has been approached.
			if (bApproachReady)
			{
				SetEscapeReady(true);
				
				PlanningManager.Instance.SwitchState("GO");
			}
		}
		
		CNR_Building building = nodeIn.GetComponentInChildren<CNR_Building>();
		if (building)
		{
			building.OnAdd();
		}
	}
	
	public void RemoveNode(NavNode nodeIn)
	{
		if (nodeIn.nodeType == NavNode.NodeType.BANK)
		{
			// Any drop below the bank total undoes approach readiness and returns planning to
			// APPROACH.
			banksApproached--;
			{
				if (banksApproached < bankList.Count)
				{
					SetApproachReady(false);
					
					PlanningManager.Instance.SwitchState("APPROACH");
				}
			}
		}
		else if (nodeIn.nodeType == NavNode.NodeType.HIDEOUT)
		{
			// Removing the hideout returns planning to ESCAPE if the banks are still all
			// approached, else to APPROACH.
			SetEscapeReady(false);
			
			if (GetApproachReady())
			{
				PlanningManager.Instance.SwitchState("ESCAPE");
			}
			else
			{
				PlanningManager.Instance.SwitchState("APPROACH");
			}
		}
		
		CNR_Building building = nodeIn.GetComponentInChildren<CNR_Building>();
		
		if (building)
		{
			building.OnRemove();
		}
	}
	
	public int GetBankCount()
	{
		return bankList.Count;
	}
	
	//bankApproached set to false because this function clears out the whole path
	public void ClearPath()
	{
		// Both setters are given false, so no sound plays.
		banksApproached = 0;
		SetEscapeReady(false);
		SetApproachReady(false);
		
		if (PlanningManager.Instance != null)
		{
			PlanningManager.Instance.SwitchState("APPROACH");
		}
	}
	
	void SetInExecution(bool value)
	{
		m_inExecution = value;
	}
	
	/// <summary>
	/// True only when the current panel is the PausePanel and is showing.
	/// </summary>
	bool IsMenuOpen()
	{
		bool bMenuOpen = false;
		
		if (PanelManager.Get() != null)
		{
			Panel curPanel = PanelManager.Get().GetCurrentShowingPanel();
			
			if (curPanel != null &&
				PanelManager.Get().CurrentPanelName() == "PausePanel" &&
				curPanel.IsShowing())
			{
				bMenuOpen = true;
			}
		}
		
		return bMenuOpen;
	}

	/// <summary>
	/// Clears saved paths and sets the plan back to APPROACH before reloading.
	/// </summary>
	void OnAccompliceArrested()
	{
		if (GameManager.Instance)
		{			
		    NavPathSaver navPathSaver = GameManager.Instance.GetComponent<NavPathSaver>();
			
			if (navPathSaver)
			{
		    	navPathSaver.CleanUp();
			}
		}
		
		ResetPath();
		ReloadLevel();
	}
	
	public void OnLeaderArrested()
	{		
		m_playerJailAction.StartAction(name + "-" + GetType().ToString());
	}

	void ReloadLevel()
	{
		LoadingScreen.Get().LoadLevel(Application.loadedLevel);
	}

	/// <summary>
	/// Allots four bits per scene in 32-bit ints; example: 25 scenes need 100 bits, so ceil(100 /
	/// 32) = 4 ints, each holding 8 scenes.
	/// </summary>
	static void InitializeFailRecord()
	{
		if (mLevelFailRecord == null)
		{
			int numBits = Application.levelCount * LEVEL_FAILURE_THRESHOLD;
			int numIntegers = (int)System.Math.Ceiling((float)numBits / (float)(sizeof(int) * 8));

			mLevelFailRecord = new List<int>(new int[numIntegers]);
		}
	}

	/// <summary>
	/// Writes the packed ints in order; gives an empty array when no record exists.
	/// </summary>
	static public SimpleJSON.JSONNode SaveFailRecord()
	{
		SimpleJSON.JSONNode arrayOut = new SimpleJSON.JSONArray();

		if (mLevelFailRecord != null)
		{
			for (int i = 0; i < mLevelFailRecord.Count; ++i)
			{
				arrayOut[i].AsInt = mLevelFailRecord[i];
			}
		}

		return arrayOut;
	}

	static public void LoadFailRecord(SimpleJSON.JSONNode record)
	{
		if (mLevelFailRecord == null)
		{
			InitializeFailRecord();
		}
		
		// A shorter saved array leaves the remaining entries at their current values.
		SimpleJSON.JSONArray arrayIn = record != null ? record.AsArray : null;
		
		if (arrayIn != null && mLevelFailRecord != null)
		{
			// A saved record longer than the current level count is read only as far as the list
			// goes.
			for (int i = 0; i < arrayIn.Count && i < mLevelFailRecord.Count; ++i)
			{
				mLevelFailRecord[i] = arrayIn[i].AsInt;
			}
		}
	}

	// Returns how many times failed this level
	static private int GetTimesPlayerFailedLevel(int level)
	{
		// Returns -1 when no record exists yet.
		int failCount = -1;
		
		if (mLevelFailRecord != null)
		{
			int bitsPerInt = sizeof(int) * 8;
			int bitsPerLevel = LEVEL_FAILURE_THRESHOLD;
			int levelsPerInteger = bitsPerInt / bitsPerLevel;
			int index = (level * bitsPerLevel) / bitsPerInt;
			// Example: level 10 gives index 40 / 32 = 1 and offset 32 - (2 + 1) * 4 = 20, so it
			// reads bits 20 to 23 of the second int; level 7 reads the lowest four bits of the
			// first.
			int bitOffset = bitsPerInt - ((level % levelsPerInteger) + 1) * bitsPerLevel; // Default to high order bits at the front of the number
			int bitMask = 0xF;

			// >> on an int keeps the sign, but the 0xF mask drops any copied sign bits, so level
			// 0's top field still reads as 0 to 15.
			failCount = (mLevelFailRecord[index] >> bitOffset) & bitMask;
		}
		
		return failCount;
	}

	// numFailures will be truncated to 15 max
	static private void SetTimesPlayerFailedLevel(int level, int timesFailed)
	{
		// Just-in-time init
		if (mLevelFailRecord == null)
		{
			InitializeFailRecord();
		}
		
		if (mLevelFailRecord != null)
		{
			if (timesFailed > 15)
			{
				timesFailed = 15;
			}

			int bitsPerInt = sizeof(int) * 8;
			int bitsPerLevel = LEVEL_FAILURE_THRESHOLD;
			int levelsPerInteger = bitsPerInt / bitsPerLevel;
			int index = (level * bitsPerLevel)/ bitsPerInt;
			int bitOffset = bitsPerInt - ((level % levelsPerInteger) + 1) * bitsPerLevel; // Default to high order bits at the front of the number
			int bitMask = ~(0xF << bitOffset);
			// For level 0 a count of 8 or more shifted by 28 sets the sign bit; the stored bits
			// are still correct.
			int failCountField = timesFailed << bitOffset;

			// Clearing the field first lets a smaller count, such as the 0 written after a
			// success, replace a larger one.
			mLevelFailRecord[index] &= bitMask; // clear field
			mLevelFailRecord[index] |= failCountField; // OR in value
		}
	}

	/// <summary>
	/// Zeroes every stored count but leaves the static session count alone.
	/// </summary>
	static public void ResetFailRecord()
	{
		if (mLevelFailRecord != null)
		{
			for (int i = 0; i < mLevelFailRecord.Count; ++i)
			{
				mLevelFailRecord[i] = 0; // Zero out all values
			}
		}
	}

	// Tutorial prompt: player has completed everything and this is the last level run
	static void SetupConclusionCinematic()
	{
		// Does nothing unless every mission is completed; then it marks the game completed and
		// points the score window's Map, Replay and Next buttons at "Conclusion_Cinematic".
		if (MissionManager.Get().CompletedEveryMission())
		{
			GameManager.OnCompletedGame();

			GameObject scoreWindow = GameObject.Find("Success");
			Transform parent = scoreWindow != null ? scoreWindow.transform.FindChild("ScoreContent") : null;
			
			if (parent != null)
			{
				LoadLevel loadLevel = null;
				ReloadLevel reload = null;
				
				// Only direct children of ScoreContent are checked, matched by exact name.
				foreach (Transform child in parent)
				{
					if (child != null)
					{
						if (child.name == "0_Map" || child.name == "1_Replay" || child.name == "2_Next")
						{
							loadLevel = child != null ? child.GetComponent<LoadLevel>() : null;
							reload = child != null ? child.GetComponent<ReloadLevel>() : null;
							if (loadLevel != null)
							{
								loadLevel.SetNextLevel("Conclusion_Cinematic");
							}
							if (reload != null)
							{
								reload.SetNextLevel("Conclusion_Cinematic");
							}
						}
					}
				}
			}
		}
	}
}
