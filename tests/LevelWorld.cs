// The test-side level scene: the objects a level scene holds for planning and running a heist, placed the way
// the scene places them, with the inspector fields the code reads. Scenes are engine assets; this fills one.
//   LevelWorld.Start(level, rows...)  Boot() (fresh program, title, its start button), then Load(level, rows):
//                                     `level` loaded through the engine with this scene.
//   LevelWorld.Plan()                 the camera leaves the opening tour for the plan view, as closing the
//                                     briefing does (PanelManager -> CameraSystem.GoToPlanCamera).
//   Rows: one char a grid cell, column = x, row = y; node "NavNode<x>x<y>" at Spacing apart, linked to its
//   4 neighbours. '.' node, 'R' the leader starts here, 'W' a wheelman starts here, 'B' bank, 'H' hideout,
//   ' ' no node. Default: Rows.
// Hierarchy: "GamePlay" (tag MGMT: CNR_GameManager, CNR_InputManager) > "Map" (nodes, buildings under their
// node), "Actors" (robbers), "Lines" (RobberPathRenderer per robber, CopPathRenderer); "LevelBuilder"
// (LevelBuilder, StartGame, NodeLinesManager) > "Level" > "LineBox"; "CameraHolder" (CameraSystem) > "Main Camera",
// "FarZoomPoint", "NearZoomPoint"; "GUICamera" (AccompliceTrackerCreator); "Ground"; "Scenery" (DoScaling);
// "GUI" (layer GUI) > "RevealPath", "Planning" (PlanningManager: APPROACH, ESCAPE, GO > "GoButton": ActivateAllRobbers),
// "RobberAndItem" (RobberAndItemsTopDisplay), "ZoomOut", "StoreHolder" (Store, without its panel).
// To extend: set LevelWorld.Extra before Start/Load; it runs inside the scene build (on every reload of that
// level) after the standard objects, and may call AddRobber, AddCop, AddAlarm, Node or read the handles below.
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public static class LevelWorld
{
	public const float Spacing = 10f;
	public static readonly string[] Rows = { "R.B", "..H" };
	// The GUI and its camera stand away from the map, so that the map's camera never looks at them.
	public static readonly Vector3 GuiPlace = new Vector3(0f, -200f, 0f);

	public static string[] Map;
	public static System.Action Extra;
	public static GameObject GamePlay, MapFolder, Actors, Lines, Gui, Rig, Scenery, Reveal, Planning, GoButton, TopDisplay, ZoomOutButton;
	public static CNR_GameManager Game;
	public static CNR_InputManager InputMgr;
	public static LevelBuilder Builder;
	public static CameraSystem CamSystem;
	public static Dictionary<string, NavNode> Nodes = new Dictionary<string, NavNode>();
	public static List<Robber> Robbers = new List<Robber>();

	public static int Layer(string name) { return LayerMask.NameToLayer(name); }

	public static void Start(string level, params string[] rows)
	{
		Boot();
		Load(level, rows);
	}

	// A fresh program past its title: the start button loads the stored best routes (LoadLevel.DoLoad).
	public static void Boot()
	{
		TestWorld.FreshAtTitle();
		Tap(GameObject.Find("LoadLevel"));
		Host.Run(1f);
	}

	// Loads the level (again) through the engine's scene loading, as LoadingScreen does.
	public static void Load(string level, params string[] rows)
	{
		Map = rows.Length > 0 ? rows : Rows;
		System.Action extra = Extra;
		Extra = null;
		Host.SceneBuilder = scene => { if (scene == level) Build(extra); else global::Boot.BuildScene(scene); };
		Host.LoadScene(level);
		Host.Run(0.5f);
	}

	public static void Plan()
	{
		CamSystem.GoToPlanCamera();
		Host.RunUntil(() => CamSystem.m_cameraState == CameraSystem.CameraState.PLAN, 10f);
		Host.Run(0.2f);
	}

	public static void Build(System.Action extra)
	{
		Nodes = new Dictionary<string, NavNode>();
		Robbers = new List<Robber>();

		GamePlay = new GameObject("GamePlay");
		GamePlay.tag = "MGMT";
		Game = GamePlay.AddComponent<CNR_GameManager>();
		InputMgr = GamePlay.AddComponent<CNR_InputManager>();
		MapFolder = TestWorld.Child(GamePlay, "Map");
		Actors = TestWorld.Child(GamePlay, "Actors");
		Lines = TestWorld.Child(GamePlay, "Lines");
		Lines.AddComponent<CopPathRenderer>().lineStyle = Style(Lines);

		GameObject ground = new GameObject("Ground");
		ground.transform.position = new Vector3(0f, -1f, 0f);
		ground.AddComponent<BoxCollider>().size = new Vector3(40f, 0.1f, 30f);
		Scenery = new GameObject("Scenery");
		Scenery.AddComponent<DoScaling>().m_scaledUp = new Vector3(1.5f, 1.5f, 1.5f);

		BuildCameras();
		BuildGui();

		for (int y = 0; y < Map.Length; y++)
			for (int x = 0; x < Map[y].Length; x++)
				if (Map[y][x] != ' ') Node(x, y, Map[y][x]);
		foreach (NavNode node in Nodes.Values)
			foreach (string next in new[] { Name(node, 1, 0), Name(node, -1, 0), Name(node, 0, 1), Name(node, 0, -1) })
				if (Nodes.ContainsKey(next)) node.NodeObjects.Add(Nodes[next].gameObject);
		for (int y = 0; y < Map.Length; y++)
			for (int x = 0; x < Map[y].Length; x++)
				if (Map[y][x] == 'R' || Map[y][x] == 'W')
					AddRobber(Map[y][x] == 'R' ? RobberInfo.ACCOMPLICE_TYPE.LEADER : RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN, "NavNode" + x + "x" + y);

		GameObject builderObj = new GameObject("LevelBuilder");
		Builder = builderObj.AddComponent<LevelBuilder>();
		NodeLinesManager lines = builderObj.AddComponent<NodeLinesManager>();
		lines.levelBuilder = Builder;
		// the level as the editor's builder made and saved it
		Builder.created = lines.created = true;
		Builder.gridSize = new Vector2(Map[0].Length, Map.Length);
		TestWorld.SetField(Builder, "gridStartPos", Position(0, 0));
		TestWorld.SetField(Builder, "nodeOffset", new Vector2(Spacing, Spacing));
		TestWorld.SetField(Builder, "nodesLineManager", lines);
		GameObject level = TestWorld.Child(builderObj, "Level");
		lines.lineBox = TestWorld.Child(level, "LineBox");
		TestWorld.SetField(Builder, "levelFolder", level);
		TestWorld.SetField(Builder, "gameplayFolder", GamePlay);
		TestWorld.SetField(Builder, "gameplayManager", GamePlay);
		TestWorld.SetField(Builder, "mapFolder", MapFolder);
		TestWorld.SetField(Builder, "actorsFolder", Actors);
		TestWorld.SetField(Builder, "linesFolder", Lines);
		builderObj.AddComponent<StartGame>();

		if (extra != null) extra();
	}

	static string Name(NavNode node, int dx, int dy)
	{
		string[] xy = node.name.Substring(7).Split('x');
		return "NavNode" + (int.Parse(xy[0]) + dx) + "x" + (int.Parse(xy[1]) + dy);
	}

	public static Vector3 Position(float x, float y)
	{
		return new Vector3((x - (Map[0].Length - 1) / 2f) * Spacing, 0f, (y - (Map.Length - 1) / 2f) * Spacing);
	}

	// A node of the map, with its icon and, for a bank or a hideout, its building under it.
	public static NavNode Node(int x, int y, char kind)
	{
		GameObject go = TestWorld.Child(MapFolder, "NavNode" + x + "x" + y);
		go.tag = "NAVNODE";
		go.layer = Layer("NavNodes");
		go.transform.position = Position(x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		NavNode node = go.AddComponent<NavNode>();
		node.NodeObjects = new List<GameObject>();
		node.m_iconRenderer = TestWorld.Child(go, "Icon").AddComponent<MeshRenderer>();
		if (kind == 'B')
		{
			node.nodeType = NavNode.NodeType.BANK;
			node.targetBuilding = TestWorld.Child(go, "Bank");
			node.targetBuilding.tag = "TARGET";
			node.targetBuilding.AddComponent<Bank_Building>().guiIcon = TestWorld.Child(node.targetBuilding, "GuiIcon");
		}
		else if (kind == 'H')
		{
			node.nodeType = NavNode.NodeType.HIDEOUT;
			node.targetBuilding = TestWorld.Child(go, "Hideout");
			node.targetBuilding.AddComponent<Hideout_Building>().guiIcon = TestWorld.Child(node.targetBuilding, "GuiIcon");
		}
		Nodes[go.name] = node;
		return node;
	}

	// A robber of the crew standing on a node, with its icon, glow ring, jailed mesh, line style and path line.
	public static Robber AddRobber(RobberInfo.ACCOMPLICE_TYPE type, string node)
	{
		GameObject go = TestWorld.Child(Actors, "Robber" + type);
		go.tag = "ROBBER";
		go.layer = Layer("Robbers");
		go.transform.position = Nodes[node].transform.position;
		go.AddComponent<SphereCollider>().radius = 1.5f;
		go.AddComponent<BoxCollider>();
		Robber robber = go.AddComponent<Robber>();
		robber.robberType = type;
		robber.autoNavigate = false;
		robber.bWaitToRun = true;
		robber.NavNodeObjList = new List<GameObject>();
		TestWorld.Child(go, "Icon").AddComponent<MeshRenderer>();
		robber.m_glowRing = TestWorld.Child(go, "Glow");
		robber.m_jailedMesh = TestWorld.Child(go, "Jailed");
		robber.sndMoveStart = robber.sndMoveLoop = robber.sndMoveEnd = string.Empty;
		LineStyle style = Style(go);
		RobberPathRenderer path = Lines.AddComponent<RobberPathRenderer>();
		path.lineStyle = style;
		path.navObj = robber;
		Robbers.Add(robber);
		return robber;
	}

	// A cop patrolling the named nodes in a loop (it stands on the first), seeing a node's width around it.
	public static Cop AddCop(params string[] route)
	{
		GameObject go = TestWorld.Child(Actors, "Cop");
		go.tag = "COP";
		go.transform.position = Nodes["NavNode" + route[0]].transform.position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		Navigator nav = go.AddComponent<Navigator>();
		nav.NavNodeObjList = new List<GameObject>();
		foreach (string node in route) nav.NavNodeObjList.Add(Nodes["NavNode" + node].gameObject);
		nav.sndMoveStart = nav.sndMoveLoop = nav.sndMoveEnd = string.Empty;
		Cop cop = go.AddComponent<Cop>();
		cop.m_visionObject = TestWorld.Child(go, "Vision");
		cop.m_visionObject.AddComponent<MeshRenderer>();
		cop.m_visionObject.AddComponent<SphereCollider>().radius = 1f;
		return cop;
	}

	// A security building under a node, tied to a bank's building, with its pulsing line along the path to
	// the bank and the cop it keeps ready (a prefab). The node keeps the type its map char gave.
	public static Security_Building AddAlarm(string node, string bank, params string[] pathToBank)
	{
		GameObject go = TestWorld.Child(Nodes["NavNode" + node].gameObject, "Alarm");
		Nodes["NavNode" + node].targetBuilding = go;
		Security_Building alarm = go.AddComponent<Security_Building>();
		TestWorld.SetField(alarm, "bankBuilding", Nodes["NavNode" + bank].targetBuilding);
		alarm.pathToBank = new List<NavNode>();
		foreach (string step in pathToBank) alarm.pathToBank.Add(Nodes["NavNode" + step]);
		alarm.connectionLine = TestWorld.Child(go, "AlarmLine").AddComponent<PulsingLine>();
		alarm.connectionLine.lineStyle = Style(alarm.connectionLine.gameObject);
		alarm.copPrefab = Host.Asset(new GameObject("AlarmCop", typeof(Navigator), typeof(Cop)));
		return alarm;
	}

	public static LineStyle Style(GameObject go)
	{
		LineStyle style = go.AddComponent<LineStyle>();
		style.lineMaterial = new Material(Shader.Find("Vectrosity/Line")) { name = go.name + "Line" };
		return style;
	}

	static void BuildCameras()
	{
		Rig = new GameObject("CameraHolder");
		CamSystem = Rig.AddComponent<CameraSystem>();
		CamSystem.m_camera = TestWorld.MainCamera(Rig);
		CamSystem.m_camera.cullingMask = ~(1 << Layer("GUI"));
		CamSystem.m_farZoomPoint = TestWorld.Child(Rig, "FarZoomPoint").transform;
		CamSystem.m_farZoomPoint.position = new Vector3(0f, 40f, 0f);
		CamSystem.m_nearZoomPoint = TestWorld.Child(Rig, "NearZoomPoint").transform;
		CamSystem.m_nearZoomPoint.position = new Vector3(0f, 15f, 0f);
		CamSystem.m_camera.transform.position = CamSystem.m_farZoomPoint.position;
		CamSystem.m_camera.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

		UnityEngine.Camera gui = global::Boot.GuiCamera();
		gui.transform.position = GuiPlace + new Vector3(0f, 0f, -10f);
		GameObject tracker = Host.Asset(GuiObject("AccompliceTracker", null, Vector3.zero));
		tracker.transform.position = new Vector3(0f, 0f, 5f);
		AccompliceTracker at = tracker.AddComponent<AccompliceTracker>();
		at.m_rotateThing = TestWorld.Child(tracker, "Arrow");
		at.m_rotateThing.AddComponent<MeshRenderer>();
		at.m_collider = TestWorld.Child(tracker, "Collider");
		at.m_jailedMesh = TestWorld.Child(tracker, "Jailed");
		TestWorld.Tappable(tracker, tracker.AddComponent<CameraFocus>());
		gui.gameObject.AddComponent<AccompliceTrackerCreator>().AccompliceTrackerGO = tracker;
	}

	static void BuildGui()
	{
		Gui = new GameObject("GUI");
		Gui.layer = Layer("GUI");
		Gui.transform.position = GuiPlace;
		Reveal = GuiObject("RevealPath", Gui, new Vector3(7f, -4f, 0f));
		TestWorld.Tappable(Reveal, Reveal.AddComponent<RevealPath>());

		Planning = GuiObject("Planning", Gui, new Vector3(-7f, 4f, 0f));
		PlanningManager planning = Planning.AddComponent<PlanningManager>();
		planning.animIn = new AnimationClip { name = "PlanIn", length = 0.3f };
		planning.animOut = new AnimationClip { name = "PlanOut", length = 0.3f };
		foreach (string step in new[] { "APPROACH", "ESCAPE", "GO" })
		{
			PlanningManager.PlanningElement element = new PlanningManager.PlanningElement();
			element.name = step;
			element.baseObj = GuiObject(step, Planning, new Vector3(0f, -1.5f * planning.elements.Count, 0f));
			element.baseObj.AddComponent<Animation>();
			element.incompleteObj = TestWorld.Child(element.baseObj, "Incomplete");
			element.completeObj = TestWorld.Child(element.baseObj, "Complete");
			planning.elements.Add(element);
		}
		GoButton = GuiObject("GoButton", planning.elements[2].baseObj, new Vector3(0f, 0f, -1f));
		FindAndBroadcast go = GoButton.AddComponent<FindAndBroadcast>();
		go.m_gameObjectName = "GamePlay";
		go.m_methodName = "ActivateAllRobbers";
		TestWorld.Tappable(GoButton, go).enabled = false;

		TopDisplay = GuiObject("RobberAndItem", Gui, new Vector3(0f, 4f, 0f));
		RobberAndItemsTopDisplay top = TopDisplay.AddComponent<RobberAndItemsTopDisplay>();
		top.m_robberIcon = TestWorld.Child(TopDisplay, "RobberIcon");
		top.m_robberIcon.AddComponent<MeshRenderer>();
		top.m_itemIcons = new List<GameObject>();
		for (int i = 0; i < 3; i++) top.m_itemIcons.Add(TestWorld.Child(TopDisplay, "ItemIcon" + i));

		ZoomOutButton = GuiObject("ZoomOut", Gui, new Vector3(7f, 4f, 0f));
		TestWorld.Tappable(ZoomOutButton, ZoomOutButton.AddComponent<ZoomOut>());

		// the level's store (its panel and pages are left out): purchases made from the level go through it
		TestWorld.Child(Gui, "StoreHolder").AddComponent<Store>().m_storeSounds = new List<Store.StoreSounds>();
	}

	// A GUI element the GUI camera sees (a renderer and a collider on layer GUI), at a place under its parent.
	public static GameObject GuiObject(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = parent != null ? TestWorld.Child(parent, name) : new GameObject(name);
		go.layer = Layer("GUI");
		go.transform.localPosition = localPosition;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		return go;
	}


	// ---- input as the player gives it: the pointer comes over the object first, then presses
	public static void Tap(GameObject go)
	{
		Host.MouseMove(Host.ScreenPoint(go));
		Host.Tap(go);
		Host.Run(0.3f);
	}
	public static void Drag(params GameObject[] path)
	{
		Host.MouseMove(Host.ScreenPoint(path[0]));
		Host.Drag(path);
		Host.Run(0.1f);
	}
	// Drags the robber across the named nodes ("1x0", "2x0", ...).
	public static void DrawRoute(Robber robber, params string[] nodes)
	{
		List<GameObject> path = new List<GameObject> { robber.gameObject };
		foreach (string node in nodes) path.Add(Nodes["NavNode" + node].gameObject);
		Drag(path.ToArray());
	}
	public static List<string> Route(Robber robber)
	{
		return robber.NavNodeList.ConvertAll(n => n.name.Substring(7));
	}

	// The points a line draws: its VectorLine's points up to drawEnd; none when it is off or has no segment.
	public static List<Vector3> Drawn(Component renderer)
	{
		VectorLine line = TestWorld.GetField<VectorLine>(renderer, renderer is PulsingLine ? "line" : "navLine");
		List<Vector3> points = new List<Vector3>();
		if (line == null || !line.active) return points;
		for (int i = 0; i <= line.drawEnd && i < line.points3.Length; i++) points.Add(line.points3[i]);
		if (points.Count < 2) points.Clear();
		return points;
	}

	// ---- the heist level (running the heist and ending the level)
	//   Heist(fresh)  a fresh program (or, fresh false, its next start keeping the save), with the sound and item
	//                 assets the end screens use, that went through the borough map (2_Selection: BROOKLYN, so jail
	//                 and bail know their borough; the briefing's hint items set) to HeistLevel with HeistRows and
	//                 the heist's parts; Extra, if set, runs after them.
	//   Hire(type)    the player hires an accomplice of that type for the level (unlocked, picked, shown).
	//   HeistRows ("R.B.", "...H", "...."): leader 0x0, a diamond (STAR) 1x0, bank 2x0 (HeistBank: 2 s to rob; its
	//   alarm building HeistAlarm under 0x1 sends a cop 3 s later along 0x1-1x1-2x1-2x0), hideout 3x1 (MoneyStack),
	//   a demolition accomplice at 0x2 (hidden until hired), PatrolCop on 3x2-2x2-1x2-2x2.
	//   GUI: "Timer" (ExecutionTimer), "FatBucks" (FatBucksCounter), "Success" > "Summary" (SuccessScreen: a line a
	//   stage, FIRST_STAGE..FINAL_SUM, each "Title"/"Bucks"), "ScoreContent" (end buttons "0_Map", "1_Replay",
	//   "2_Next"), "RewardScreen" ("Reward<i>/Text"); "Busted", "Failed" (> "Reason"), "Jailed"; an empty PanelManager.
	public const string HeistLevel = "Generic_Cop_FollowPath";
	public static readonly string[] HeistRows = { "R.B.", "...H", "...." };
	public static GameObject Success, Summary, ScoreContent, Rewards, FatBucks, Busted, Failed, Jailed, Timer, MoneyStack;
	public static Bank_Building HeistBank;
	public static Security_Building HeistAlarm;
	public static Cop PatrolCop;

	public static void Heist(bool fresh = true)
	{
		if (fresh) TestWorld.Fresh(); else TestWorld.Restart(false);
		Host.Build(() =>
		{
			foreach (string name in new[] { "sx_tally_count_up", "sx_tally_count_down", "sx_complete_text" }) TestWorld.RegisterSoundPrefab(name, 0.5f);
			foreach (string name in new[] { "SafeTool", "DoorTool" }) TestWorld.RegisterItemPrefab(name);
		});
		TestWorld.Title();
		Tap(GameObject.Find("LoadLevel"));
		Host.Run(1f);
		Host.SceneBuilder = scene =>
		{
			global::Boot.BuildScene(scene);
			if (scene == "2_Selection") TestWorld.BoroughMap();
		};
		Host.LoadScene("2_Selection");
		Host.Run(0.5f);
		System.Action extra = Extra;
		MissionManager.Get().SetHintItems(MissionManager.Get().GetOptionalItems(HeistLevel)); // the briefing's hint items
		Extra = () => { BuildHeist(); if (extra != null) extra(); };
		Load(HeistLevel, HeistRows);
	}

	public static Robber Hire(RobberInfo.ACCOMPLICE_TYPE type)
	{
		RobberInfo info = InventoryManager.Get().GetRobberInfo(type);
		InventoryManager.Get().UnlockAccomplice(info.GetNameText());
		InventoryManager.Get().SetCurrentRobberInfo(info);
		InventoryManager.Get().GiveRobberInformation();
		Robber robber = info.GetOwner().GetComponent<Robber>();
		robber.Show();
		Host.Run(0.1f);
		return robber;
	}

	static TextMesh Label(GameObject parent, string name, float x, float y) { return TestWorld.MeshChild(parent, name, x, y).AddComponent<TextMesh>(); }
	static GameObject Hidden(GameObject go) { go.SetActive(false); return go; }
	// An action on the (always active) GUI root that shows or hides a screen.
	static T ScreenAction<T>(GameObject screen) where T : Action
	{
		T action = Gui.AddComponent<T>();
		typeof(T).GetField("m_gameObject").SetValue(action, screen);
		return action;
	}

	static void BuildHeist()
	{
		Nodes["NavNode1x0"].nodeType = NavNode.NodeType.STAR;

		// the bank's safe (its disk turns red when the alarm goes off) and its alarm building
		HeistBank = Nodes["NavNode2x0"].targetBuilding.GetComponent<Bank_Building>();
		HeistBank.waitDuration = 2f;
		HeistBank.diskAnimator = TestWorld.Child(HeistBank.gameObject, "Disk");
		HeistBank.diskAnimator.AddComponent<MeshRenderer>();
		HeistAlarm = AddAlarm("0x1", "2x0", "2x0", "2x1", "1x1", "0x1");
		HeistAlarm.waitDuration = 3f;
		HeistAlarm.copPrefab = CopPrefab();
		HeistBank.AddAlarm(HeistAlarm);
		GameObject siren = new GameObject("SirenObject");
		siren.AddComponent<Animation>().AddClip(new AnimationClip { name = "SirenSpin", length = 1f }, "SirenSpin");
		Host.Register("Prefabs/SirenObject", siren);

		// the hideout's payout: money piles up by the door
		Hideout_Building hideout = Nodes["NavNode3x1"].targetBuilding.GetComponent<Hideout_Building>();
		hideout.m_particleSystem = Hidden(TestWorld.Child(hideout.gameObject, "Payout")).transform;
		MoneyStack = Hidden(TestWorld.Child(hideout.gameObject, "MoneyStack"));
		MoneyStack.AddComponent<SpawnStack>().m_spawnTime = 300f;
		for (int i = 0; i < 3; i++) Hidden(TestWorld.Child(MoneyStack, "Cash" + i));
		hideout.m_moneyStack = MoneyStack.transform;

		AddRobber(RobberInfo.ACCOMPLICE_TYPE.DEMOLITION, "NavNode0x2");
		PatrolCop = AddCop("3x2", "2x2", "1x2", "2x2");
		AddDetectionRing(PatrolCop);
		BuildEndScreens();
	}

	// A cop's detection ring (particles); the alarm building's cop is a whole cop prefab.
	public static void AddDetectionRing(Cop cop)
	{
		cop.detectionParticle = TestWorld.Child(cop.gameObject, "Ring");
		cop.detectionParticle.AddComponent<ParticleSystem>();
		cop.detectionParticle.AddComponent<MeshRenderer>();
	}
	static GameObject CopPrefab()
	{
		GameObject go = Host.Asset(new GameObject("AlarmCop"));
		go.tag = "COP";
		go.AddComponent<BoxCollider>().isTrigger = true;
		Navigator nav = go.AddComponent<Navigator>();
		nav.sndMoveStart = nav.sndMoveLoop = nav.sndMoveEnd = string.Empty;
		Cop cop = go.AddComponent<Cop>();
		cop.isAlarm = true;
		cop.m_visionObject = TestWorld.Child(go, "Vision");
		cop.m_visionObject.AddComponent<MeshRenderer>();
		cop.m_visionObject.AddComponent<SphereCollider>().radius = 1f;
		AddDetectionRing(cop);
		return go;
	}

	static void BuildEndScreens()
	{
		GameObject gui = Gui;
		Timer = GuiObject("Timer", gui, new Vector3(-3f, 4.5f, 0f));
		ExecutionTimer timer = Timer.AddComponent<ExecutionTimer>();
		timer.minutesMesh = Label(Timer, "Minutes", -1f, 0f);
		timer.secondsMesh = Label(Timer, "Seconds", 0f, 0f);
		timer.hundredthsMesh = Label(Timer, "Hundredths", 1f, 0f);

		FatBucks = GuiObject("FatBucks", gui, new Vector3(4f, 4.5f, 0f));
		FatBucksCounter counter = FatBucks.AddComponent<FatBucksCounter>();
		counter.fatBucksTotal = Label(FatBucks, "Total", 0f, 0f);
		counter.diamondsTotal = Label(FatBucks, "Diamonds", 1f, 0f);

		// the summary: one line a stage (cash for the job, the three diamonds and their bucks, the sum)
		Success = TestWorld.Child(gui, "Success");
		Summary = Hidden(TestWorld.Child(Success, "Summary"));
		SuccessScreen summary = Summary.AddComponent<SuccessScreen>();
		summary.startWait = 0.5f;
		summary.stepWait = 1f;
		summary.m_emptyDiamond = new Texture2D(1, 1);
		SuccessScreen.SuccessState[] kinds = { SuccessScreen.SuccessState.FIRST_STAGE, SuccessScreen.SuccessState.DIAMOND_BEAT,
			SuccessScreen.SuccessState.DIAMOND_TIME, SuccessScreen.SuccessState.DIAMOND_DANGER, SuccessScreen.SuccessState.FINAL_SUM };
		summary.elements = new SuccessScreen.SuccessElement[kinds.Length];
		for (int i = 0; i < kinds.Length; i++)
		{
			SuccessScreen.SuccessElement e = summary.elements[i] = new SuccessScreen.SuccessElement();
			e.kind = kinds[i];
			e.gameObj = Hidden(TestWorld.MeshChild(Summary, kinds[i].ToString(), 0f, 3f - i));
			e.title = Label(e.gameObj, "Title", -1f, 0f);
			e.bucks = Label(e.gameObj, "Bucks", 2f, 0f);
			if (kinds[i] == SuccessScreen.SuccessState.FINAL_SUM) e.bucks.gameObject.AddComponent<LerpTransform>();
			else if (i > 0)
			{
				e.diamond = TestWorld.MeshChild(e.gameObj, "Diamond", 3f);
				e.diamond.AddComponent<Animation>().clip = new AnimationClip { name = "DiamondSpin", length = 1f };
				TestWorld.MeshChild(e.diamond, "RotatingBackground");
				TestWorld.MeshChild(e.diamond, "Content");
			}
		}
		ScoreContent = Hidden(TestWorld.Child(Success, "ScoreContent"));
		ScoreContent.AddComponent<Animation>();
		summary.endButtons = ScoreContent;
		EndButton<LoadLevel>("0_Map", -3f).m_nextLevel = "2_Selection";
		EndButton<ReloadLevel>("1_Replay", 0f);
		EndButton<LoadLevel>("2_Next", 3f).m_goToNextMission = true;

		// the rewards, slid in when there are some
		Rewards = Hidden(TestWorld.Child(Success, "RewardScreen"));
		RewardScreen rewards = Rewards.AddComponent<RewardScreen>();
		PlayAnim slideIn = Rewards.AddComponent<PlayAnim>();
		slideIn.animClip = new AnimationClip { name = "RewardsIn", length = 0.5f };
		Rewards.AddComponent<Animation>().AddClip(slideIn.animClip, slideIn.animClip.name);
		rewards.m_endButtons = ScoreContent;
		rewards.m_rewards = new List<RewardScreen.RewardElement>();
		for (int i = 0; i < 4; i++)
		{
			RewardScreen.RewardElement r = new RewardScreen.RewardElement();
			r.m_gameObj = Hidden(TestWorld.MeshChild(Rewards, "Reward" + i, 0f, 3f - i));
			r.m_icon = TestWorld.MeshChild(r.m_gameObj, "Icon", -2f);
			r.m_text = Label(r.m_gameObj, "Text", 0f, 0f);
			rewards.m_rewards.Add(r);
		}
		summary.m_rewardScreen = Rewards;
		PlayAnim slideOut = Summary.AddComponent<PlayAnim>();
		slideOut.animClip = new AnimationClip { name = "SummaryOut", length = 0.5f };
		Summary.AddComponent<Animation>().AddClip(slideOut.animClip, slideOut.animClip.name);
		summary.m_animateOut = slideOut;
		Game.m_successAction = ScreenAction<Enable>(Summary);

		Busted = Hidden(TestWorld.Child(gui, "Busted"));
		Failed = Hidden(TestWorld.Child(gui, "Failed"));
		InputMgr.m_bustedAction = ScreenAction<Enable>(Busted);
		InputMgr.m_failedAction = ScreenAction<Enable>(Failed);
		InputMgr.failReason = Label(Failed, "Reason", 0f, 0f);
		Jailed = Hidden(TestWorld.Child(gui, "Jailed"));
		Jailed.AddComponent<Jailed>();
		Game.m_playerJailAction = ScreenAction<Enable>(Jailed);

		// the panels (none in this level) and the foreground camera their tabs line up with
		TestWorld.ForegroundCamera(0);
		PanelManager panels = TestWorld.Child(gui, "PanelManager").AddComponent<PanelManager>();
		panels.m_panels = new List<GameObject>();
		panels.m_tabHolder = TestWorld.Child(panels.gameObject, "Tabs");
	}

	static T EndButton<T>(string name, float x) where T : Action
	{
		GameObject go = GuiObject(name, ScoreContent, new Vector3(x, -3f, 0f));
		T action = go.AddComponent<T>();
		TestWorld.Tappable(go, action);
		return action;
	}
}
