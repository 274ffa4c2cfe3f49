// Using items during the heist: an item shown on a robber (a building reached, a cop's look) is used by
// tapping its icon or by a swipe on the robber; its prefab (registered here under Prefabs/Items/<name>, as the
// engine's asset) is made at the target and does its work. The level is LevelWorld's scene with the parts the
// items need (the bank's disk, the hideout, the icon prefab of InventoryGUIManager, robbers' swipes).
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;
using TYPE = RobberInfo.ACCOMPLICE_TYPE;
using KIND = BaseItem.ITEM_TYPE;

public class ItemTests
{
	const string Level = "Generic_Cops_SquareAndAlleys";
	static Robber Leader { get { return LevelWorld.Robbers[0]; } }
	static NavNode Node(string xy) { return LevelWorld.Nodes["NavNode" + xy]; }

	// ---- the item prefabs (engine assets): an item component with its level's duration and area, a trigger
	// collider when it acts on what touches it; its sounds one of the game's sound prefabs
	static T Prefab<T>(string name, KIND kind, float duration, float area) where T : BaseItem
	{
		GameObject go = new GameObject(name);
		if (area > 0f) go.AddComponent<BoxCollider>().isTrigger = true;
		T item = go.AddComponent<T>();
		foreach (FieldInfo f in typeof(T).GetFields())
			if (f.FieldType == typeof(string) && f.GetValue(item) == null) f.SetValue(item, "sx_item");
		item.Name = name;
		item.ItemType = kind;
		item.UpgradeList = new List<BaseItem.Upgrades> { new BaseItem.Upgrades { duration = duration, AreaOfEffect = area } };
		Host.Register("Prefabs/Items/" + name, go);
		return item;
	}
	static void Turbo()
	{
		TurboTool turbo = Prefab<TurboTool>("Turbo", KIND.NONE, 10f, 3f);
		turbo.turboRing = TestWorld.Child(turbo.gameObject, "Ring");
		turbo.turboRing.AddComponent<MeshRenderer>();
		turbo.turboRing.AddComponent<AnimateSprite>().m_atlasSheet = turbo.turboRing.AddComponent<DiskSheet>();
	}
	static void SneakSprint()
	{
		SpeedChange sprint = Prefab<SpeedChange>("SneakSprint", KIND.NONE, 1f, 0f);
		sprint.m_speedChangeTime = 2f;
	}

	// A fresh program past its title: these accomplices unlocked, the crew holding these items (name, count),
	// then the level (LevelWorld's scene of these rows with the parts the items need) loaded.
	static void Play(System.Action prefabs, string level, string[] rows, TYPE[] crew, params object[] items)
	{
		TestWorld.Fresh();
		Host.Build(() =>
		{
			TestWorld.RegisterSoundPrefab("sx_item", 0.5f);
			prefabs();
		});
		TestWorld.Title();
		foreach (TYPE type in crew) InventoryManager.Get().UnlockAccomplice(InventoryManager.Get().GetRobberInfo(type).GetNameText());
		for (int i = 0; i < items.Length; i += 2)
		{
			Store.SetItemCount((string)items[i], (int)items[i + 1]);
			Store.UnlockItem((string)items[i], true, null);
		}
		Kit();
		LevelWorld.Tap(GameObject.Find("LoadLevel"));
		Host.Run(1f);
		System.Action extra = LevelWorld.Extra;
		LevelWorld.Extra = () => { if (extra != null) extra(); Scene(); };
		LevelWorld.Load(level, rows);
	}

	// What the title scene's managers hold: the item icon prefab (tapped to use the item, its count under it),
	// placed where the GUI camera looks; robbers are selectable in the world.
	static void Kit()
	{
		GameObject icon = Host.Asset(LevelWorld.GuiObject("ItemIcon", null, Vector3.zero));
		TestWorld.Tappable(icon, icon.AddComponent<UseItem>());
		TestWorld.Child(icon, "Count").AddComponent<TextMesh>();
		InventoryGUIManager.Get().Icon = icon;
		GameManager.Instance.transform.position = LevelWorld.GuiPlace;
		InputSelection.Instance.m_worldSelection.m_selectableLayers = 1 << LevelWorld.Layer("Robbers");
	}
	// The top display's item slots: an icon and its count.
	static void Slots()
	{
		foreach (GameObject slot in LevelWorld.TopDisplay.GetComponent<RobberAndItemsTopDisplay>().m_itemIcons)
		{
			slot.AddComponent<MeshRenderer>();
			TestWorld.Child(slot, "Count").AddComponent<TextMesh>();
		}
	}
	static void Scene()
	{
		Slots();
		foreach (NavNode node in LevelWorld.Nodes.Values)
		{
			Bank_Building bank = node.targetBuilding ? node.targetBuilding.GetComponent<Bank_Building>() : null;
			if (bank)
			{
				bank.waitDuration = 20f;
				bank.diskAnimator = TestWorld.Child(bank.gameObject, "Disk");
				bank.diskAnimator.AddComponent<MeshRenderer>();
			}
			Hideout_Building hideout = node.targetBuilding ? node.targetBuilding.GetComponent<Hideout_Building>() : null;
			if (hideout)
			{
				hideout.m_particleSystem = TestWorld.Child(hideout.gameObject, "Payout").transform;
				hideout.m_moneyStack = TestWorld.Child(hideout.gameObject, "MoneyStack").transform;
			}
		}
		// each robber: its car's exhaust, its sprint counter, and the swipes along (sprint) and against (sneak) its way
		foreach (Robber robber in LevelWorld.Robbers)
		{
			robber.driveEmitters = TestWorld.Child(robber.gameObject, "DriveEmitters");
			TestWorld.Child(robber.gameObject, "SprintCount").AddComponent<TextMesh>();
			foreach (bool slow in new[] { false, true })
			{
				RobberSwipe swipe = robber.gameObject.AddComponent<RobberSwipe>();
				swipe.m_slowDown = slow;
				InputAction input = TestWorld.Tappable(robber.gameObject, swipe);
				input.m_touchType = InputAction.TouchType.SWIPE;
				input.m_direction = InputAction.Direction.ALL;
			}
		}
	}

	// ---- the player's input
	// A finger swipes across the robber (one screen direction: x right, y up).
	static void Swipe(Robber robber, Vector2 direction)
	{
		Vector3 at = Host.ScreenPoint(robber.gameObject);
		Input.touches = new[] { new Touch { phase = TouchPhase.Began, position = at } };
		Host.MouseDown(at);
		Input.touches = new[] { new Touch { phase = TouchPhase.Moved, position = at, deltaPosition = direction * 40f, deltaTime = Host.FrameTime } };
		Host.MouseMove(at + (Vector3)(direction * 40f));
		Input.touches = new[] { new Touch { phase = TouchPhase.Ended, position = at } };
		Host.MouseUp(at + (Vector3)(direction * 40f));
		Input.touches = new Touch[0];
		Host.Run(0.1f);
	}

	static List<GameObject> Icons(Robber robber)
	{
		return InventoryGUIManager.Get().GetIconsForRobber(robber.gameObject) ?? new List<GameObject>();
	}

	static Robber Robber(TYPE type) { return LevelWorld.Robbers.Find(r => r.robberType == type); }
	static int Count(Robber robber, string item) { return robber.GetInfo().GetItemCountWithFree(Slot(robber, item)); }
	static int Slot(Robber robber, string item)
	{
		for (int i = 0; i < robber.GetInfo().GetTotalItems(); i++) if (robber.GetInfo().GetItemName(i) == item) return i;
		return -1;
	}
	static bool At(Robber robber, string node) { return Vector3.Distance(robber.transform.position, Node(node).transform.position) < 0.3f; }
	static void Go()
	{
		LevelWorld.Tap(LevelWorld.GoButton);
		Assert.True(LevelWorld.Game.m_inExecution);
	}
	// The icon shown for the robber's item, once it is on screen.
	static GameObject Shown(Robber robber)
	{
		Assert.True(Host.RunUntil(() => Icons(robber).Count > 0 && Icons(robber)[0].activeSelf, 15f));
		return Icons(robber)[0];
	}

	// ---- the jobs
	[Fact]
	public void TheSafeToolShownAtTheBankIsTappedCutsTheBankTimeAndTheWonHeistSavesOneFewer()
	{
		LevelWorld.Extra = () => { Slots(); LevelWorld.HeistBank.waitDuration = 20f; };
		LevelWorld.Heist();
		Host.Build(() => Prefab<TerminalTool>("SafeTool", KIND.TOOL, 18f, 3f));
		Store.SetItemCount("SafeTool", 2);
		Store.UnlockItem("SafeTool", true, null);
		Kit();
		Host.AndroidAnswers["com.renraria.fatcity.GooglePlayUnityInterface.signedIn"] = true;
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "3x0", "3x1");
		Assert.Equal("2", TestWorld.Text(LevelWorld.TopDisplay, "ItemIcon0/Count"));
		Go();

		GameObject icon = Shown(Leader);
		Assert.Equal("x2", TestWorld.Text(icon, "Count"));
		Assert.True(At(Leader, "2x0"));
		LevelWorld.Tap(icon);
		GameObject tool = GameObject.Find("SafeTool(Clone)");
		Assert.Equal(Node("2x0").transform.position, tool.transform.position);
		Assert.False(icon);
		Assert.Equal(1, Count(Leader, "SafeTool"));
		Assert.Contains("com.renraria.fatcity.GooglePlayUnityInterface.IncrementAchievement(" + Achievements.achievements["SleightOfHand"][1] + ",1)", Host.AndroidCalls);
		Apmetrix.LoggedEvent used = Apmetrix.instance.loggedEvents.Find(e => e.data[0] == "ITEM_USE");
		Assert.Equal(new[] { "ITEM_USE", LevelWorld.HeistLevel, "TOOL", "SafeTool", "Optional" }, new List<string>(used.data).GetRange(0, 5));
		// 18 of the bank's 20 seconds are cut: the leader is off with the loot two seconds after he came
		Assert.True(Host.RunUntil(() => !At(Leader, "2x0"), 2.5f));
		Assert.True(Leader.GetHasPayload());

		Assert.True(Host.RunUntil(() => LevelWorld.ScoreContent.activeSelf, 30f));
		// the next start (the item's asset is there again) holds the one left
		TestWorld.Restart(false);
		Host.Build(() => Prefab<TerminalTool>("SafeTool", KIND.TOOL, 18f, 3f));
		TestWorld.Title();
		Assert.Equal(1, Store.GetItemWithName("SafeTool").count);
		Assert.Equal(1, InventoryManager.Get().GetRobberInfo(TYPE.LEADER).GetItemCountWithFree(0));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASwipeAlongTheWayOfALeaderRidingWithTheWheelmanTurbosTheCarThenItSlowsBackToNormal()
	{
		Play(Turbo, "Tutorial_Wheelman_Turbo", new[] { "RW..", "...B", "...H" }, new[] { TYPE.WHEEL_MAN }, "Turbo", 2);
		Robber wheelman = Robber(TYPE.WHEEL_MAN);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "3x0", "3x1", "3x2");
		Go();
		Assert.True(Host.RunUntil(() => Leader.IsRiding, 3f));
		Assert.False(wheelman.gameObject.activeSelf);
		Assert.Equal(6f, Leader.speed);
		Swipe(Leader, new Vector2(1f, 0f));
		GameObject turbo = GameObject.Find("Turbo(Clone)");
		Assert.Same(Leader.transform, turbo.transform.parent);
		Assert.Equal(1, Count(wheelman, "Turbo"));
		Assert.True(Leader.driveEmitters.activeSelf);
		Host.Run(0.2f);
		Assert.Equal(10f, Leader.speed);
		// three seconds on, the car is back at the leader's own speed, the turbo and its ring gone
		Host.Run(3f);
		Assert.Equal(6f, Leader.speed);
		Assert.False(turbo);
		Assert.Null(Leader.turbo);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ARidingLeaderWithATurboOfHisOwnKeepsItForTheRide()
	{
		Play(Turbo, "Tutorial_Wheelman_Turbo", new[] { "RW..", "...B", "...H" }, new[] { TYPE.WHEEL_MAN }, "Turbo", 2);
		RobberInfo leader = InventoryManager.Get().GetRobberInfo(TYPE.LEADER);
		leader.EnsureSlotAvailable(0); // the crew tab puts one in his first slot
		leader.ReplaceItem(0, "Turbo", 2);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "3x0", "3x1", "3x2");
		Go();
		Assert.True(Host.RunUntil(() => Leader.IsRiding, 3f));
		Swipe(Leader, new Vector2(1f, 0f));
		Assert.Equal(GameObject.Find("Turbo(Clone)"), Leader.turbo.gameObject);
		Assert.True(Leader.turbo.IsOn());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ADragFromANodeOffTheRouteClearsARouteEndingAtTheWheelman()
	{
		Play(Turbo, "Tutorial_Wheelman_Turbo", new[] { "RW..", "...B", "...H" }, new[] { TYPE.WHEEL_MAN }, "Turbo", 2);
		Robber wheelman = Robber(TYPE.WHEEL_MAN);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0");
		Assert.Same(Leader, wheelman.GetMyRide());
		Leader.StartNewDrag(Node("3x2"));
		Assert.Null(wheelman.GetMyRide());
		Assert.Empty(Leader.NavNodeList);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASwipeAlongTheLeadersWaySprintsOneAgainstItSneaksAndEachEndsBackAtHisSpeed()
	{
		Play(SneakSprint, Level, new[] { "R...B", "....H" }, new TYPE[0], "SneakSprint", 2);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "3x0", "4x0", "4x1");
		Go();
		Host.Run(0.2f);
		Swipe(Leader, new Vector2(1f, 0f));
		Host.Run(0.1f);
		Assert.Equal(10f, Leader.speed);
		Assert.Equal(1, Count(Leader, "SneakSprint"));
		Assert.True(Host.RunUntil(() => Leader.speed == 6f, 2.5f));

		Swipe(Leader, new Vector2(-1f, 0f));
		Host.Run(0.1f);
		Assert.Equal(1f, Leader.speed);
		Assert.Equal(0, Count(Leader, "SneakSprint"));
		Assert.True(Host.RunUntil(() => Leader.speed == 6f, 2.5f));
		Assert.False(GameObject.Find("SneakSprint(Clone)"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheDoorToolShownAtALockedDoorOpensItAndTheHackerWalksThrough()
	{
		LevelWorld.Extra = () =>
		{
			NavNode door = Node("2x2");
			door.nodeType = NavNode.NodeType.OBSTACLE;
			door.gameObject.AddComponent<MeshRenderer>();
			door.targetBuilding = TestWorld.Child(door.gameObject, "Door");
			door.targetBuilding.AddComponent<ObstacleBuilding>().itemReactions = new List<ObstacleBuilding.ObstacleReaction> { new ObstacleBuilding.ObstacleReaction {
				itemType = KIND.TRAVERSAL, robberType = TYPE.HACKER, blockMaterial = TestWorld.NamedMaterial("Locked"), unblockMaterial = TestWorld.NamedMaterial("Open") } };
			LevelWorld.AddRobber(TYPE.HACKER, "NavNode0x2");
		};
		Play(() => Prefab<TraversalTool>("DoorTool", KIND.TRAVERSAL, 1f, 0f), Level, new[] { "R.B.", "..H.", "...." }, new[] { TYPE.HACKER }, "DoorTool", 1);
		Robber hacker = LevelWorld.Hire(TYPE.HACKER);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		LevelWorld.DrawRoute(hacker, "1x2", "2x2", "3x2");
		Go();
		GameObject icon = Shown(hacker);
		Host.Run(0.5f);
		Assert.True(hacker.IsStuck);
		Assert.True(At(hacker, "1x2"));
		Assert.Equal("Locked", Node("2x2").renderer.material.name);
		LevelWorld.Tap(icon);
		Assert.Equal("Open", Node("2x2").renderer.material.name);
		Assert.Equal(0, Count(hacker, "DoorTool"));
		Assert.True(Host.RunUntil(() => At(hacker, "3x2"), 5f));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ASelfishDoorToolLetsOnlyTheHackerThroughAndLocksAgainAfterItsTime()
	{
		ObstacleBuilding obstacle = null;
		LevelWorld.Extra = () =>
		{
			NavNode door = Node("2x2");
			door.nodeType = NavNode.NodeType.OBSTACLE;
			door.gameObject.AddComponent<MeshRenderer>();
			door.targetBuilding = TestWorld.Child(door.gameObject, "Door");
			obstacle = door.targetBuilding.AddComponent<ObstacleBuilding>();
			obstacle.itemReactions = new List<ObstacleBuilding.ObstacleReaction> { new ObstacleBuilding.ObstacleReaction {
				itemType = KIND.TRAVERSAL, robberType = TYPE.HACKER, blockMaterial = TestWorld.NamedMaterial("Locked"), unblockMaterial = TestWorld.NamedMaterial("Open") } };
			LevelWorld.AddRobber(TYPE.HACKER, "NavNode0x2");
		};
		Play(() => { TraversalTool tool = Prefab<TraversalTool>("DoorTool", KIND.TRAVERSAL, 1f, 0f); tool.selfish = true; tool.unblockTime = 2f; },
			Level, new[] { "R.B.", "..H.", "...." }, new[] { TYPE.HACKER }, "DoorTool", 1);
		Robber hacker = LevelWorld.Hire(TYPE.HACKER);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		LevelWorld.DrawRoute(hacker, "1x2", "2x2", "3x2");
		Go();
		LevelWorld.Tap(Shown(hacker));
		Assert.True(obstacle.IsRecheable(hacker.gameObject));
		Assert.False(obstacle.IsRecheable(Leader.gameObject));
		Assert.True(Host.RunUntil(() => At(hacker, "3x2"), 5f));
		Host.Run(2.5f);
		Assert.False(obstacle.IsRecheable(hacker.gameObject));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheAlarmToolShownAtTheAlarmHacksItOffTheBankAndTheHackerGoesOn()
	{
		Security_Building alarm = null;
		LevelWorld.Extra = () =>
		{
			Node("2x2").nodeType = NavNode.NodeType.POWERUP_02;
			alarm = LevelWorld.AddAlarm("2x2", "2x0", "2x0", "2x1", "2x2");
			alarm.tag = "TARGET";
			alarm.waitDuration = 30f;
			alarm.hackingRing = TestWorld.Child(alarm.gameObject, "HackingRing");
			alarm.hackingRing.AddComponent<MeshRenderer>();
			alarm.hackingRing.AddComponent<AnimateSprite>().m_atlasSheet = alarm.hackingRing.AddComponent<DiskSheet>();
			alarm.hackingRing.GetComponent<AnimateSprite>().m_animDuration = 1500f;
			Node("2x0").targetBuilding.GetComponent<Bank_Building>().AddAlarm(alarm);
			LevelWorld.AddRobber(TYPE.HACKER, "NavNode0x2");
		};
		Play(() => Prefab<TerminalTool>("AlarmTool", KIND.TOOL, 1f, 3f), Level, new[] { "R.B.", "..H.", "...." }, new[] { TYPE.HACKER }, "AlarmTool", 1);
		Robber hacker = LevelWorld.Hire(TYPE.HACKER);
		Bank_Building bank = Node("2x0").targetBuilding.GetComponent<Bank_Building>();
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		LevelWorld.DrawRoute(hacker, "1x2", "2x2", "3x2");
		Go();
		GameObject icon = Shown(hacker);
		Assert.True(At(hacker, "2x2"));
		LevelWorld.Tap(icon);
		Assert.NotNull(GameObject.Find("AlarmTool(Clone)"));
		Host.Run(1.6f);
		Assert.DoesNotContain(alarm, bank.alarmBuildings);
		Assert.False(alarm.connectionLine);
		Assert.False(GameObject.Find("AlarmTool(Clone)"));
		Assert.True(Host.RunUntil(() => At(hacker, "3x2"), 3f));
		Assert.Empty(Host.Exceptions);
	}

	// A cop patrolling these nodes, seeing robbers within the given distance, with its detection ring.
	static Cop Patrol(float sight, params string[] route)
	{
		Cop cop = LevelWorld.AddCop(route);
		cop.m_visionObject.GetComponent<SphereCollider>().radius = sight;
		LevelWorld.AddDetectionRing(cop);
		return cop;
	}

	// An accomplice of this type standing at 0x2 while a cop, seeing 5 units around him, comes along the bottom row.
	static Cop CopComing(TYPE type)
	{
		LevelWorld.AddRobber(type, "NavNode0x2");
		return Patrol(5f, "3x2", "2x2", "1x2", "0x2");
	}
	static readonly string[] Map = { "R.B.", "..H.", "...." };
	static void Trap(string name, BaseItem.DISABLE_TYPE disable, float duration)
	{
		BaseItem trap = Prefab<BaseItem>(name, KIND.DEFENSE, duration, 3f);
		trap.CopMovement = trap.CopVisibility = disable;
		trap.screenEffect = new ScreenEffect { effectName = name + "Effect", duration = 1f };
	}
	// The crew member's defence, shown when the cop looks at him (in slow motion), tapped at once.
	static GameObject Defend(Robber robber)
	{
		GameObject icon = Shown(robber);
		Assert.Equal(global::Robber.SlowMoSlowDown, Time.timeScale);
		LevelWorld.Tap(icon);
		Assert.Equal(1f, Time.timeScale);
		return icon;
	}

	[Fact]
	public void ASmokeBombDroppedAsTheCopLooksStopsAndBlindsHimUntilItClearsThenHeWalksOn()
	{
		Cop cop = null;
		LevelWorld.Extra = () =>
		{
			cop = CopComing(TYPE.DEMOLITION);
			TestWorld.Child(GameObject.Find("GUICamera"), "SmokeBombEffect").SetActive(false);
		};
		Play(() => Trap("SmokeBomb", BaseItem.DISABLE_TYPE.TEMP, 3f), Level, Map, new[] { TYPE.DEMOLITION }, "SmokeBomb", 1);
		Robber demolition = LevelWorld.Hire(TYPE.DEMOLITION);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		Go();
		Defend(demolition);
		GameObject smoke = GameObject.Find("SmokeBomb(Clone)");
		Assert.Equal(demolition.transform.position, smoke.transform.position);
		Assert.True(Host.RunUntil(() => cop.IsDisabled, 2f));
		Assert.True(GameObject.Find("GUICamera").transform.Find("SmokeBombEffect").gameObject.activeSelf);
		Vector3 stopped = cop.transform.position;
		Host.Run(1f);
		Assert.Equal(stopped, cop.transform.position);
		Assert.False(cop.bAware);
		// the smoke clears three seconds after it was dropped: the cop sees again and walks on
		Assert.True(Host.RunUntil(() => !smoke, 2f));
		Assert.False(cop.IsDisabled);
		Assert.True(cop.bAware);
		Host.Run(0.5f);
		Assert.NotEqual(stopped, cop.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AnEmpFiredAsTheCopLooksStopsHimForGoodButIsSpentOnTheCopBehindHim()
	{
		Cop cop = null, next = null;
		LevelWorld.Extra = () =>
		{
			LevelWorld.AddRobber(TYPE.HACKER, "NavNode0x2");
			cop = Patrol(5f, "2x2", "1x2", "0x2");
			next = Patrol(5f, "3x2", "2x2", "1x2", "0x2");
		};
		Play(() => Prefab<EMP>("EMP", KIND.DEFENSE, 10f, 6f).CopMovement = BaseItem.DISABLE_TYPE.PERMANENT, Level, Map, new[] { TYPE.HACKER }, "EMP", 1);
		Robber hacker = LevelWorld.Hire(TYPE.HACKER);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		Go();
		Defend(hacker);
		Assert.True(Host.RunUntil(() => cop.IsDisabled, 2f));
		Vector3 stopped = cop.transform.position;
		// the cop behind walks on into the spent EMP (six wide), on to the hacker
		Assert.True(Host.RunUntil(() => Vector3.Distance(next.transform.position, hacker.transform.position) < 2f, 8f));
		Host.Run(0.2f);
		Assert.NotNull(GameObject.Find("EMP(Clone)"));
		Assert.False(next.IsDisabled);
		Assert.Equal(stopped, cop.transform.position);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ADisguisePutOnAsTheCopLooksLetsTheLeaderPassHimUncaughtThenComesOff()
	{
		Cop cop = null;
		LevelWorld.Extra = () => { cop = Patrol(5f, "3x0", "2x0", "1x0", "0x0"); };
		Play(() =>
		{
			DisguiseTool disguise = Prefab<DisguiseTool>("DisguiseTool", KIND.DEFENSE, 10f, 1f);
			disguise.disguiseDuration = 5f;
			disguise.gameObject.AddComponent<MeshRenderer>().material = TestWorld.NamedMaterial("CopUniform");
			disguise.gameObject.AddComponent<DiskSheet>();
		}, Level, Map, new TYPE[0], "DisguiseTool", 1);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		MeshRenderer face = Leader.transform.Find("Icon").GetComponent<MeshRenderer>();
		Material own = face.material;
		Go();
		Defend(Leader);
		Assert.True(Leader.IsDisguised);
		Assert.Equal("CopUniform", face.material.name);
		Assert.Same(Leader.transform, GameObject.Find("DisguiseTool(Clone)").transform.parent);
		// the cop walks right past him
		Assert.True(Host.RunUntil(() => cop.transform.position.x < Leader.transform.position.x - 2f, 5f));
		Assert.False(Leader.IsCaught);
		Assert.True(Host.RunUntil(() => !Leader.IsDisguised, 5f));
		Assert.Same(own, face.material);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AQuickTimeButtonArmedThenTappedAgainSlowsTimeUntilItsTimeIsUp()
	{
		GameObject button = null;
		LevelWorld.Extra = () =>
		{
			button = LevelWorld.GuiObject("QuickTime", LevelWorld.Gui, new Vector3(-7f, -4f, 0f));
			TestWorld.Tappable(button, button.AddComponent<QuickTimeAction>()).enabled = true;
		};
		Play(() => { }, Level, LevelWorld.Rows, new TYPE[0]);
		LevelWorld.Plan();
		LevelWorld.Tap(button);
		Assert.Equal(1f, Time.timeScale);
		LevelWorld.Tap(button);
		Assert.Equal(0.5f, Time.timeScale);
		Host.Run(0.75f); // real seconds: the quick time counts real time
		Assert.Equal(0.5f, Time.timeScale);
		Host.Run(1f);
		Assert.Equal(1f, Time.timeScale);
		Assert.Empty(Host.Exceptions);
	}

	// ---- the rules
	[Fact]
	public void TheLastItemUsedLeavesACountOfZeroAndTheNextSwipeUsesNothing()
	{
		Play(SneakSprint, Level, new[] { "R...B", "....H" }, new TYPE[0], "SneakSprint", 1);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "3x0", "4x0", "4x1");
		Go();
		Host.Run(0.2f);
		Swipe(Leader, new Vector2(1f, 0f));
		Assert.Equal(0, Count(Leader, "SneakSprint"));
		Assert.True(Host.RunUntil(() => Leader.speed == 6f, 2.5f));
		Swipe(Leader, new Vector2(1f, 0f));
		Host.Run(0.1f);
		Assert.Equal(6f, Leader.speed);
		Assert.False(GameObject.Find("SneakSprint(Clone)"));
		Assert.Equal(0, Count(Leader, "SneakSprint"));
		Assert.Null(Leader.GetInfo().UseItem("SneakSprint", Leader.gameObject));
		Assert.Equal(0, Count(Leader, "SneakSprint"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCountByNameSkipsAnEmptySlotBeforeTheItem()
	{
		TestWorld.FreshAtTitle();
		Host.Build(() => TestWorld.RegisterItemPrefab("SneakSprint"));
		RobberInfo leader = InventoryManager.Get().GetRobberInfo(TYPE.LEADER);
		leader.EnsureSlotAvailable(0);
		leader.EnsureSlotAvailable(1);
		leader.ForceReplaceItem(1, "SneakSprint", 3);
		Assert.Equal(3, leader.GetItemCountWithFree("SneakSprint"));
	}

	[Fact]
	public void ACopsLookSlowsTimeForTwoSecondsThenItRunsAtNormalSpeedAgainUnused()
	{
		LevelWorld.Extra = () => CopComing(TYPE.DEMOLITION);
		Play(() => Trap("SmokeBomb", BaseItem.DISABLE_TYPE.TEMP, 3f), Level, Map, new[] { TYPE.DEMOLITION }, "SmokeBomb", 1);
		Robber demolition = LevelWorld.Hire(TYPE.DEMOLITION);
		LevelWorld.Plan();
		LevelWorld.DrawRoute(Leader, "1x0", "2x0", "2x1");
		Go();
		Shown(demolition);
		Assert.Equal(global::Robber.SlowMoSlowDown, Time.timeScale);
		Host.Run(1.8f);
		Assert.Equal(global::Robber.SlowMoSlowDown, Time.timeScale);
		Host.Run(0.3f);
		Assert.Equal(1f, Time.timeScale);
		Assert.True(Icons(demolition)[0].activeSelf);
		Assert.Empty(Host.Exceptions);
	}
}
