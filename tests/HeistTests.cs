// Running the heist and ending the level: robbers move, cops and alarms react, the success and failure
// screens. The level is LevelWorld's heist scene (LevelWorld.Heist: the leader, a demolition accomplice to hire, a
// diamond, a bank with its alarm building, a patrolling cop, the hideout, and the end-of-level screens).
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;
using TYPE = RobberInfo.ACCOMPLICE_TYPE;
using STATE = LevelSelection.LevelSelectState;

public class HeistTests
{
	const string Level = LevelWorld.HeistLevel;
	const string GooglePlay = "com.renraria.fatcity.GooglePlayUnityInterface";
	// to the hideout by the diamond and the bank; around the diamond; through the patrol cop's beat (bank and
	// hideout last, so that the cop meets the leader first)
	static readonly string[] Clean = { "1x0", "2x0", "3x0", "3x1" };
	static readonly string[] NoDiamond = { "0x1", "1x1", "2x1", "2x0", "3x0", "3x1" };
	static readonly string[] PastTheCop = { "0x1", "1x1", "1x2", "2x2", "3x2", "3x1", "3x0", "2x0", "2x1", "3x1" };

	static Robber Leader { get { return LevelWorld.Robbers[0]; } }
	static Vector3 At(string xy) { return LevelWorld.Nodes["NavNode" + xy].transform.position; }
	static bool On(Component c, string xy) { return Vector3.Distance(c.transform.position, At(xy)) < 0.1f; }
	static void Go(params string[] route)
	{
		if (route.Length > 0) LevelWorld.DrawRoute(Leader, route);
		LevelWorld.Tap(LevelWorld.GoButton);
	}
	static string Line(GameObject root, string path) { return TestWorld.Text(root, path); }
	static void Sent(string call) { Assert.Contains(GooglePlay + "." + call, Host.AndroidCalls); }
	static void TapButton(string name)
	{
		LevelWorld.Tap(LevelWorld.ScoreContent.transform.Find(name).gameObject);
		Host.Run(0.5f);
	}
	// the run goes on until the end buttons show (after the cash, the diamonds and any rewards)
	static void Succeed(params string[] route)
	{
		Go(route);
		Assert.True(Host.RunUntil(() => LevelWorld.Game.GetLevelComplete(), 30f));
		Assert.True(Host.RunUntil(() => LevelWorld.ScoreContent.activeSelf, 30f));
		Host.Run(1.5f);
	}
	// the leader walks into the patrol cop; the level reloads with the route kept (unless jailed)
	static void Bust()
	{
		Robber leader = Leader;
		Go(LevelWorld.Route(leader).Count > 1 ? new string[0] : PastTheCop);
		Assert.True(Host.RunUntil(() => leader.IsCaught, 20f));
		Host.Run(0.1f);
		Assert.True(LevelWorld.Busted.activeSelf);
		Host.RunUntil(() => !leader || LevelWorld.Jailed.activeSelf, 6f);
		Host.RunUntil(() => LevelWorld.CamSystem.m_cameraState == CameraSystem.CameraState.PLAN, 3f);
		Host.Run(0.5f);
	}
	// the mission panel's start button over the map, live (the panel's message once the plan is ready), tapped
	static void StartHeist()
	{
		GameObject start = null;
		Host.Build(() =>
		{
			start = new GameObject("StartHeist");
			start.tag = "HEIST_BUTTON";
			start.transform.position = new Vector3(-15f, 20f, 10f);
			start.AddComponent<BoxCollider>().size = new Vector3(3f, 1f, 3f);
			start.AddComponent<MeshRenderer>();
			start.AddComponent<HeistButtonScript>().buttonType = HeistButtonScript.ButtonType.START_HEIST;
		});
		Host.Run(0.1f);
		start.SendMessage("SetButtonActive");
		LevelWorld.Tap(start);
	}
	// an action button of the heist's GUI: a tap sends it PerformAction
	static GameObject ActionButton(ActionButtonScript.ButtonType type, float x)
	{
		GameObject go = LevelWorld.GuiObject(type + "Button", LevelWorld.Gui, new Vector3(x, -4.5f, 0f));
		go.tag = "ACTION_BUTTON";
		go.AddComponent<ActionButtonScript>().buttonType = type;
		SendMessage press = go.AddComponent<SendMessage>();
		press.m_functionName = "PerformAction";
		TestWorld.Tappable(go, press);
		return go;
	}
	// the saved record's first int: this level (8th of the build list) has its low 4 bits, the 7 before it the rest
	static int FailRecord() { return TestWorld.SavedData()["LevelFailRecord"][0].AsInt; }

	// ---- running the heist
	[Fact]
	public void GoSendsTheCrewOffTheLeaderTakesTheDiamondRobsTheBankTripsTheAlarmAndBringsTheLootHome()
	{
		LevelWorld.Heist();
		Robber accomplice = LevelWorld.Hire(TYPE.DEMOLITION);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(accomplice, "1x2");
		Go(Clean);
		Assert.True(LevelWorld.Game.m_inExecution);
		Assert.True(Host.RunUntil(() => LevelWorld.Game.GetNumStars() == 1, 3f));
		Assert.True(Vector3.Distance(Leader.transform.position, At("1x0")) < 0.5f);
		Assert.False(LevelWorld.Nodes["NavNode1x0"].m_iconRenderer.enabled);

		// at the bank the leader cracks the safe for its 2 s: the alarm goes off, then the loot is his
		Assert.True(Host.RunUntil(() => On(Leader, "2x0"), 3f));
		Host.Run(0.1f);
		Assert.True(LevelWorld.Game.GetBankCracked());
		Assert.Equal(Color.red, LevelWorld.HeistBank.diskAnimator.renderer.material.color);
		Host.Run(1.5f);
		Assert.True(On(Leader, "2x0") && !Leader.GetHasPayload());
		Assert.True(Host.RunUntil(() => Leader.GetHasPayload(), 1f));
		Assert.True(On(accomplice, "1x2"));

		// 3 s after the alarm its cop leaves the alarm building, siren on, after the leader
		Assert.True(Host.RunUntil(() => GameObject.Find("AlarmCop(Clone)"), 2f));
		Cop alarmCop = GameObject.Find("AlarmCop(Clone)").GetComponent<Cop>();
		Assert.True(alarmCop.IsChasingRobber);
		Assert.True(alarmCop.sirenObj.activeSelf && alarmCop.sirenObj.animation.IsPlaying("SirenSpin"));

		// the hideout: the level ends and the money piles up
		Assert.True(Host.RunUntil(() => LevelWorld.Game.GetLevelComplete(), 5f));
		Assert.True(On(Leader, "3x1"));
		Assert.True(LevelWorld.MoneyStack.activeSelf);
		Host.Run(1.5f);
		foreach (Transform cash in LevelWorld.MoneyStack.transform) Assert.True(cash.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnAlarmCopWithoutADetectionRingStillGoesAfterTheLeader()
	{
		LevelWorld.Extra = () => { LevelWorld.HeistAlarm.copPrefab.GetComponent<Cop>().detectionParticle = null; };
		LevelWorld.Heist();
		LevelWorld.Plan();
		Go(Clean);
		Assert.True(Host.RunUntil(() => GameObject.Find("AlarmCop(Clone)"), 15f));
		Cop alarmCop = GameObject.Find("AlarmCop(Clone)").GetComponent<Cop>();
		Assert.Empty(Host.Exceptions);
		Assert.True(alarmCop.IsChasingRobber, "chasing");
		Assert.True(alarmCop.sirenObj.activeSelf, "siren");
	}

	[Fact]
	public void TheStartButtonStartsTheClockWhichTurnsRedPastTheTimeGoalAndASlowRunEarnsNoTimeDiamond()
	{
		LevelWorld.Extra = () => // a long safe, and no alarm
		{
			LevelWorld.HeistBank.waitDuration = 118f;
			LevelWorld.HeistBank.alarmBuildings.Clear();
		};
		LevelWorld.Heist();
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, Clean);
		StartHeist();
		Assert.True(LevelWorld.Game.GetClockBegun() && LevelWorld.Game.m_inExecution);
		Host.Run(3f);
		Assert.True(LevelWorld.Game.m_executionTime > 3f);
		Assert.Equal("00:", Line(LevelWorld.Timer, "Minutes"));
		Assert.Equal("03.", Line(LevelWorld.Timer, "Seconds"));
		Assert.NotEqual(Color.red, LevelWorld.Timer.transform.Find("Seconds").renderer.material.color);

		Assert.True(Host.RunUntil(() => LevelWorld.Game.m_executionTime > 120.5f, 120f));
		Assert.Equal("02:", Line(LevelWorld.Timer, "Minutes"));
		Assert.Equal(Color.red, LevelWorld.Timer.transform.Find("Seconds").renderer.material.color);
		Assert.True(Host.RunUntil(() => LevelWorld.Game.GetLevelComplete(), 10f));
		Assert.False(LevelWorld.Timer.activeSelf);
		Assert.False(MissionManager.Get().DidCompleteTimeGoal(Level));
		Assert.True(MissionManager.Get().DidCompleteItemUseGoal(Level) && MissionManager.Get().DidCompleteCallingCardGoal(Level));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCraneButtonCutsTheCopsBeatAndTheSwapButtonHandsTheLootToTheAccompliceAlongside()
	{
		GameObject crane = null, craneButton = null, swapButton = null;
		LevelWorld.Extra = () =>
		{
			NavNode node = LevelWorld.Nodes["NavNode2x2"];
			node.nodeType = NavNode.NodeType.STOPPER;
			crane = node.targetBuilding = TestWorld.Child(node.gameObject, "CraneHolder");
			crane.AddComponent<Crane_Building>();
			GameObject pivot = TestWorld.Child(crane, "CranePivot");
			pivot.AddComponent<Animation>().AddClip(new AnimationClip { name = "CranePivotDrop", length = 1f }, "CranePivotDrop");
			TestWorld.Child(crane, "Crane_Node");
			craneButton = ActionButton(ActionButtonScript.ButtonType.CRANE, -5f);
			swapButton = ActionButton(ActionButtonScript.ButtonType.SWAP, 5f);
			LevelWorld.Robbers[1].transform.position = At("3x0"); // the accomplice waits by the way out
		};
		LevelWorld.Heist();
		Robber accomplice = LevelWorld.Hire(TYPE.DEMOLITION);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, Clean);
		StartHeist();
		Cop cop = LevelWorld.PatrolCop;

		LevelWorld.Tap(craneButton); // not live yet
		Assert.False(crane.transform.Find("CranePivot").animation.IsPlaying("CranePivotDrop"));
		craneButton.SendMessage("SetButtonActive");
		LevelWorld.Tap(craneButton);
		Assert.True(crane.transform.Find("CranePivot").animation.IsPlaying("CranePivotDrop"));

		// the leader with the loot passes the accomplice: the swap button lights up and hands it over
		Assert.True(Host.RunUntil(() => Leader.GetHasPayload(), 8f));
		Assert.True(Host.RunUntil(() => swapButton.renderer.material.name.Contains("SwapActive"), 3f));
		LevelWorld.Tap(swapButton);
		Assert.True(accomplice.GetHasPayload() && !Leader.GetHasPayload());
		Assert.True(Host.RunUntil(() => On(Leader, "3x1"), 5f));
		Host.Run(1f);
		Assert.False(LevelWorld.Game.GetLevelComplete()); // the loot is not home

		// the cop's beat ends under the crane
		Assert.True(Host.RunUntil(() => On(cop, "2x2"), 8f));
		Host.Run(2f);
		Assert.True(On(cop, "2x2"));
		Assert.Empty(cop.GetComponent<Navigator>().GetNavNodeList());
		Assert.Empty(Host.Exceptions);
	}

	// ---- cops
	[Fact]
	public void ThePatrolCopHoldsACaughtAccompliceAWhileAndCatchingTheLeaderBustsTheLevel()
	{
		LevelWorld.Heist();
		Robber accomplice = LevelWorld.Hire(TYPE.DEMOLITION);
		LevelWorld.Plan();
		Cop cop = LevelWorld.PatrolCop;
		Vector3 before = cop.transform.position;
		Host.Run(1f);
		Assert.NotEqual(before, cop.transform.position);
		Assert.Equal(At("1x2").z, cop.transform.position.z); // on its beat along the bottom row

		LevelWorld.DrawRoute(accomplice, "1x2", "2x2", "3x2");
		Go(PastTheCop);
		Assert.True(Host.RunUntil(() => accomplice.IsCaught, 5f));
		Host.Run(0.1f);
		Assert.False(Leader.IsCaught);
		Assert.True(accomplice.m_jailedMesh.activeSelf && cop.IsArrestingRobber);
		Assert.Equal(Color.white, cop.m_visionObject.renderer.material.color);
		Vector3 held = cop.transform.position;
		Host.Run(1f);
		Assert.True(Vector3.Distance(held, cop.transform.position) < 0.1f);
		Assert.True(Host.RunUntil(() => !cop.IsArrestingRobber, 3f));
		Assert.Equal(Color.red, cop.m_visionObject.renderer.material.color); // on the lookout again

		Assert.True(Host.RunUntil(() => Leader.IsCaught, 10f));
		Host.Run(0.1f);
		Assert.True(LevelWorld.Busted.activeSelf && LevelWorld.Game.GetLevelComplete());
		Assert.Equal(1, InventoryManager.Get().GetRobberInfo(TYPE.LEADER).RobberBailInformation.TimesCaught);
		Assert.True(InventoryManager.Get().GetRobberInfo(TYPE.DEMOLITION).IsArrested);

		// busted, not jailed: the level starts again
		GameObject scene = LevelWorld.GamePlay;
		Host.Run(4.5f);
		Assert.False(scene);
		Assert.Equal(Level, Application.loadedLevelName);
		Assert.False(Leader.IsCaught);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ACopWhoseRouteListHasAnEmptySlotStillPatrolsTheRest()
	{
		LevelWorld.Extra = () => LevelWorld.PatrolCop.GetComponent<Navigator>().NavNodeObjList.Insert(2, null);
		LevelWorld.Heist();
		LevelWorld.Plan();
		Navigator cop = LevelWorld.PatrolCop.GetComponent<Navigator>();
		Assert.True(cop.IsVerified());
		Assert.True(Host.RunUntil(() => On(cop, "1x2"), 5f));
		Assert.Empty(Host.Exceptions);
	}

	// ---- the end of the level
	[Fact]
	public void SuccessCountsTheCashAndDiamondsShowsAndSavesTheRewardsAndNextLoadsTheRewardMission()
	{
		LevelWorld.Heist();
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		LevelWorld.Plan();
		Succeed(Clean);

		GameObject summary = LevelWorld.Summary;
		Assert.Equal(StringTranslator.GetString("ROBBER_BANK_FOR"), Line(summary, "FIRST_STAGE/Title"));
		Assert.Equal(StringTranslator.GetString("LEVEL_COMPLETED"), Line(summary, "DIAMOND_BEAT/Title"));
		Assert.EndsWith("02:00.00", Line(summary, "DIAMOND_TIME/Title"));
		Assert.Equal(25, InventoryManager.Get().GetFatBucks()); // 10 for the job, 5 for each new diamond
		Assert.Equal(3, GameManager.Instance.m_globalDiamondCount);
		Host.Run(0.1f);
		Assert.Equal("25", Line(LevelWorld.FatBucks, "Total"));
		Assert.Equal("3", Line(LevelWorld.FatBucks, "Diamonds"));
		Assert.Equal(STATE.COMPLETED_1, MissionManager.Get().GetMissionState(Level)); // one diamond picked up
		Sent("UnlockAchievement(ACHIEVEMENT_ID_ProperVillian)");
		Sent("UnlockAchievement(ACHIEVEMENT_ID_Fast)");

		// the rewards: the next mission, the hacker and the door hack
		Assert.True(LevelWorld.Rewards.activeSelf);
		Assert.Equal(StringTranslator.GetString("UNLOCKED_HACKER"), Line(LevelWorld.Rewards, "Reward0/Text"));
		Assert.Equal(StringTranslator.GetString("UNLOCKED_DoorTool"), Line(LevelWorld.Rewards, "Reward1/Text"));
		Assert.Equal(STATE.UNLOCKED, MissionManager.Get().GetMissionState("Tutorial_Alarm"));
		Assert.True(LevelWorld.ScoreContent.transform.Find("2_Next").gameObject.activeSelf);

		// the game was paused on the end screen: leaving the level unpauses it
		LevelWorld.Game.PauseGame();
		TapButton("2_Next");
		Assert.Equal("Tutorial_Alarm", Application.loadedLevelName);
		Assert.False(CNR_GameManager.Paused);

		TestWorld.Restart();
		Assert.Equal(STATE.COMPLETED_1, MissionManager.Get().GetMissionState(Level));
		Assert.Equal(STATE.UNLOCKED, MissionManager.Get().GetMissionState("Tutorial_Alarm"));
		Assert.Equal(25, InventoryManager.Get().GetFatBucks());
		Assert.True(InventoryManager.Get().GetRobberInfo(TYPE.HACKER).IsUnlocked());
		Assert.Equal(3, MissionManager.Get().GetDiamondCount());
		Assert.Empty(Host.Exceptions);
	}

	// the achievements the bridge was asked to unlock
	static List<string> Achieved()
	{
		string unlock = GooglePlay + ".UnlockAchievement(ACHIEVEMENT_ID_";
		return Host.AndroidCalls.FindAll(c => c.StartsWith(unlock)).ConvertAll(c => c.Substring(unlock.Length).TrimEnd(')'));
	}

	[Fact]
	public void AShortStepWaitStillCreditsTheSum()
	{
		LevelWorld.Extra = () => LevelWorld.Summary.GetComponent<SuccessScreen>().stepWait = 0.2f;
		LevelWorld.Heist();
		LevelWorld.Plan();
		Succeed(NoDiamond);
		Assert.Equal(20, InventoryManager.Get().GetFatBucks());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AWinSendsOnlyTheAchievementsItEarnsAndABoroughsLastJobDoneSendsItsCompletion()
	{
		LevelWorld.Heist();
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		LevelWorld.Plan();
		Succeed(Clean);
		Assert.Equal(new[] { "ProperVillian", "Fast", "SmashnGrab" }, Achieved()); // all three diamonds, under half the time goal, the alarm's cop chasing

		// a save with every Staten Island job won, then one more win
		JSONNode root;
		using (FileStream f = File.OpenRead(TestWorld.SaveFile)) root = JSONNode.LoadFromStream(f);
		JSONArray missions = root["data"]["Missions"].AsArray;
		for (int i = 0; i < missions.Count; i++)
			if (MissionManager.Get().GetLocation(missions[i]["name"]) == "STATEN")
			{
				missions[i]["levelState"] = STATE.COMPLETED_0.ToString();
				missions[i]["timesBeaten"].AsInt = 1;
			}
		using (FileStream f = File.Create(TestWorld.SaveFile)) root.SaveToStream(f);
		LevelWorld.Heist(false);
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		LevelWorld.Plan();
		Succeed(Clean);
		Assert.Equal(new[] { "CompleteStaten", "Fast", "SmashnGrab" }, Achieved()); // a replay: no new diamonds
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BustsReloadTheLevelTheFourthInARowOffersAHintWhosePlannerOffersTheRevealAndTheFifthJailsTheLeader()
	{
		LevelWorld.Heist();
		LevelWorld.Plan();
		for (int i = 1; i <= 3; i++)
		{
			Bust();
			Assert.Equal(Level, Application.loadedLevelName);
			Assert.Null(TestWorld.Popup());
			Assert.Equal(i, FailRecord());
		}
		Bust();
		GameObject hint = TestWorld.Popup();
		Assert.Equal(StringTranslator.GetString("QUICK_TIP_TITLE"), Line(hint, "Title"));
		Assert.Equal(StringTranslator.GetString("QUICK_TIP_DESC_00"), Line(hint, "Header"));
		Assert.Equal("HeistPlanner", Line(hint, "Item1/Name"));
		LevelWorld.Tap(hint.transform.Find("Item1/Icon").gameObject); // the planner icon offers the reveal
		Host.Run(0.5f);
		GameObject offer = TestWorld.Popup();
		Assert.Equal(StringTranslator.GetString("POPUP_NO_REVEAL_TITLE"), Line(offer, "Title"));
		LevelWorld.Tap(offer.transform.Find("Button2").gameObject);
		Host.Run(0.5f);
		Assert.Null(TestWorld.Popup());

		// the fifth catch is one too many: jail, then the start screen
		Bust();
		Assert.True(LevelWorld.Jailed.activeSelf);
		Assert.True(CNR_GameManager.isPlayerInJail && InventoryManager.Get().GetRobberInfo(TYPE.LEADER).IsArrested);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "1_Start", 6f));
		Assert.Equal(5, FailRecord());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ALeaderStuckAtAWallNoOneCanClearFailsWithTheReason()
	{
		LevelWorld.Extra = () =>
		{
			NavNode wall = LevelWorld.Nodes["NavNode3x0"];
			wall.nodeType = NavNode.NodeType.OBSTACLE;
			wall.targetBuilding = TestWorld.Child(wall.gameObject, "Wall");
			ObstacleBuilding obstacle = wall.targetBuilding.AddComponent<ObstacleBuilding>();
			obstacle.itemReactions = new List<ObstacleBuilding.ObstacleReaction> { new ObstacleBuilding.ObstacleReaction { robberType = TYPE.DEMOLITION } };
		};
		LevelWorld.Heist();
		LevelWorld.Plan();
		Go(Clean);
		Assert.True(Host.RunUntil(() => LevelWorld.Game.GetLevelComplete(), 10f));
		Host.Run(0.1f);
		Assert.True(On(Leader, "2x0") && Leader.IsStuck);
		Assert.True(LevelWorld.Failed.activeSelf && !LevelWorld.Busted.activeSelf);
		Assert.Equal(StringTranslator.GetString("FAIL_MSG_NEED_DEMOMAN"), Line(LevelWorld.Failed, "Reason"));
		Host.Run(4.5f);
		Assert.Equal(1, FailRecord());
		Assert.Equal(Level, Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OnceEveryMissionIsDoneTheEndButtonsGoThroughTheConclusionCinematic()
	{
		LevelWorld.Heist();
		foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/Mission_Briefings"))
			if (row["LevelName"] != Level) MissionManager.Get().SetMissionState(row["LevelName"], STATE.COMPLETED_0);
		System.Action<string> scenes = Host.SceneBuilder;
		Host.SceneBuilder = scene =>
		{
			scenes(scene);
			if (scene != "Conclusion_Cinematic") return;
			new GameObject("VirtualController").AddComponent<VirtualController>();
			GameObject text = new GameObject("Text");
			text.AddComponent<TextMesh>();
			new GameObject("Conclusion").AddComponent<ConclusionCinematic>().m_typewriteText = text.AddComponent<TypewriteText>();
		};
		LevelWorld.Plan();
		Succeed(Clean);
		Assert.True(GameManager.ShouldShowConclusion());
		TapButton("0_Map");
		Assert.Equal("Conclusion_Cinematic", Application.loadedLevelName);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "2_Selection", 15f));
		Assert.False(GameManager.ShouldShowConclusion());
		Assert.False(TestWorld.SavedData()["GameManager"]["showConclusion"].AsBool);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TallyLinesTypeTheResultsAndCountEachNewDiamondOnce()
	{
		List<SuccessBehavior> lines = new List<SuccessBehavior>();
		LevelWorld.Extra = () =>
		{
			GameObject tally = TestWorld.Child(LevelWorld.Gui, "Tally");
			tally.SetActive(false);
			foreach (SuccessBehavior.SuccessState state in new[] { SuccessBehavior.SuccessState.TALLY_FIRST_BEAT,
				SuccessBehavior.SuccessState.TALLY_TIME, SuccessBehavior.SuccessState.TALLY_DANGER_DIAMOND })
			{
				GameObject go = TestWorld.Child(tally, state.ToString());
				go.AddComponent<TextMesh>();
				SuccessBehavior line = go.AddComponent<SuccessBehavior>();
				line.m_successState = state;
				line.m_startOnEnable = true;
				line.m_tallySpeed = 10f;
				line.m_diamond = TestWorld.Child(go, "Diamond").transform;
				line.m_new = TestWorld.Child(go, "New").transform;
				line.m_bucksText = TestWorld.Child(go, "Bucks").AddComponent<TextMesh>();
				lines.Add(line);
			}
			Enable show = LevelWorld.Gui.AddComponent<Enable>();
			show.m_gameObject = tally;
			LevelWorld.Game.m_successAction = show;
		};
		LevelWorld.Heist();
		LevelWorld.Plan();
		Go(Clean);
		Assert.True(Host.RunUntil(() => lines[0].gameObject.activeInHierarchy, 20f));
		Host.Run(2f);
		Assert.Equal(3, GameManager.Instance.m_globalDiamondCount);
		Assert.Equal("LEVEL COMPLETED", lines[0].GetComponent<TextMesh>().text);
		Assert.StartsWith("COMPLETION TIME: 00:", lines[1].GetComponent<TextMesh>().text);
		Assert.Equal("DANGER DIAMOND: 1 / 1", lines[2].GetComponent<TextMesh>().text);
		Assert.Equal("+5", lines[2].m_bucksText.text);
		Assert.True(lines[2].m_new.gameObject.activeSelf);
		Assert.False(LevelWorld.Game.m_inExecution);
		Assert.Empty(Host.Exceptions);
	}

	// ---- the rules
	[Fact]
	public void TheMissionStateKeepsTheBestRunsDiamondsAndEachGoalPaysOnce()
	{
		LevelWorld.Heist();
		LevelWorld.Plan();
		Succeed(NoDiamond);
		Assert.Equal(STATE.COMPLETED_0, MissionManager.Get().GetMissionState(Level));
		Assert.True(MissionManager.Get().DidCompleteItemUseGoal(Level) && MissionManager.Get().DidCompleteTimeGoal(Level));
		Assert.False(MissionManager.Get().DidCompleteCallingCardGoal(Level));
		Assert.Equal(20, InventoryManager.Get().GetFatBucks()); // 10 + 5 + 5

		// a replay that picks up the diamond: one star more; only the new diamond pays
		TapButton("1_Replay");
		LevelWorld.Plan();
		Succeed(Clean);
		Assert.Equal(STATE.COMPLETED_1, MissionManager.Get().GetMissionState(Level));
		Assert.True(MissionManager.Get().DidCompleteCallingCardGoal(Level));
		Assert.Equal(20 + 5 + 5, InventoryManager.Get().GetFatBucks()); // the second payout (5) and the danger diamond
		Assert.Equal(3, GameManager.Instance.m_globalDiamondCount);

		// a worse replay keeps the state
		TapButton("1_Replay");
		LevelWorld.Plan();
		Succeed(NoDiamond);
		Assert.Equal(STATE.COMPLETED_1, MissionManager.Get().GetMissionState(Level));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheFailRecordCountsTheLevelsFailuresAcrossRestartsAndASuccessClearsIt()
	{
		LevelWorld.Heist();
		LevelWorld.Plan();
		Bust();
		Bust();
		Assert.Equal(2, FailRecord());
		Assert.Equal(0, TestWorld.SavedData()["LevelFailRecord"][1].AsInt);

		// nine failures before (a saved record), the tenth now, then a success: "no succeed" and a clean record
		JSONNode root;
		using (FileStream f = File.OpenRead(TestWorld.SaveFile)) root = JSONNode.LoadFromStream(f);
		root["data"]["LevelFailRecord"][0].AsInt = 9;
		using (FileStream f = File.Create(TestWorld.SaveFile)) root.SaveToStream(f);
		LevelWorld.Heist(false);
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		LevelWorld.Plan();
		Bust();
		Assert.Equal(10, FailRecord());
		Succeed(Clean);
		Sent("UnlockAchievement(ACHIEVEMENT_ID_NoSucceed)");
		Assert.Equal(0, FailRecord());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DiamondsAboveTenAndTwentyUnlockTheSecondAndThirdItemSlotsOfEveryRobber()
	{
		foreach (int before in new[] { 9, 18 })
		{
			LevelWorld.Extra = () => // earlier runs' diamonds: three per mission
			{
				int n = 0;
				foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/Mission_Briefings"))
					if (row["LevelName"] != Level && (n += 3) <= before)
					{
						MissionManager.Get().CompletedItemUseGoal(row["LevelName"]);
						MissionManager.Get().CompletedTimeGoal(row["LevelName"]);
						MissionManager.Get().CompletedCallingCardGoal(row["LevelName"]);
					}
			};
			LevelWorld.Heist();
			Assert.Equal(before, GameManager.Instance.m_globalDiamondCount);
			LevelWorld.Plan();
			Succeed(Clean);
			Assert.Equal(before + 3, MissionManager.Get().GetDiamondCount());
			foreach (RobberInfo robber in InventoryManager.Get().AllRobbers)
			{
				Assert.Equal(RobberInfo.ItemSlot.SLOT_STATE.EMPTY, robber.GetSlotState(1));
				Assert.Equal(before + 3 > 20 ? RobberInfo.ItemSlot.SLOT_STATE.EMPTY : RobberInfo.ItemSlot.SLOT_STATE.LOCKED, robber.GetSlotState(2));
			}
			JSONNode leader = TestWorld.SavedData()["AllRobberInfo"][0];
			Assert.Equal("EMPTY", (string)leader["itemSlots"][1]);
			Assert.Empty(Host.Exceptions);
		}
	}
}
