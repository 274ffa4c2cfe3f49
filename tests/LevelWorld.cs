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
// (LevelBuilder, StartGame, NodeLinesManager) > "Level"; "CameraHolder" (CameraSystem) > "Main Camera",
// "FarZoomPoint", "NearZoomPoint"; "GUICamera" (AccompliceTrackerCreator); "Ground"; "Scenery" (DoScaling);
// "GUI" (layer GUI) > "RevealPath", "Planning" (PlanningManager: APPROACH, ESCAPE, GO > "GoButton": ActivateAllRobbers),
// "RobberAndItem" (RobberAndItemsTopDisplay), "ZoomOut", "StoreHolder" (Store, without its panel).
// To extend: set LevelWorld.Extra before Start/Load; it runs inside the scene build (on every reload of that
// level) after the standard objects, and may call AddRobber, AddCop, AddAlarm, Node or read the handles below.
using System.Collections.Generic;
using System.Reflection;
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
		TestWorld.Fresh();
		TestWorld.Title();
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
		MapFolder = Child(GamePlay, "Map");
		Actors = Child(GamePlay, "Actors");
		Lines = Child(GamePlay, "Lines");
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
		Builder.gridSize = new Vector2(Map[0].Length, Map.Length);
		Set(Builder, "gridStartPos", Position(0, 0));
		Set(Builder, "nodeOffset", new Vector2(Spacing, Spacing));
		Set(Builder, "nodesLineManager", lines);
		Set(Builder, "levelFolder", Child(builderObj, "Level"));
		Set(Builder, "gameplayFolder", GamePlay);
		Set(Builder, "gameplayManager", GamePlay);
		Set(Builder, "mapFolder", MapFolder);
		Set(Builder, "actorsFolder", Actors);
		Set(Builder, "linesFolder", Lines);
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
		GameObject go = Child(MapFolder, "NavNode" + x + "x" + y);
		go.tag = "NAVNODE";
		go.layer = Layer("NavNodes");
		go.transform.position = Position(x, y);
		go.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		NavNode node = go.AddComponent<NavNode>();
		node.NodeObjects = new List<GameObject>();
		node.m_iconRenderer = Child(go, "Icon").AddComponent<MeshRenderer>();
		if (kind == 'B')
		{
			node.nodeType = NavNode.NodeType.BANK;
			node.targetBuilding = Child(go, "Bank");
			node.targetBuilding.tag = "TARGET";
			node.targetBuilding.AddComponent<Bank_Building>().guiIcon = Child(node.targetBuilding, "GuiIcon");
		}
		else if (kind == 'H')
		{
			node.nodeType = NavNode.NodeType.HIDEOUT;
			node.targetBuilding = Child(go, "Hideout");
			node.targetBuilding.AddComponent<Hideout_Building>().guiIcon = Child(node.targetBuilding, "GuiIcon");
		}
		Nodes[go.name] = node;
		return node;
	}

	// A robber of the crew standing on a node, with its icon, glow ring, jailed mesh, line style and path line.
	public static Robber AddRobber(RobberInfo.ACCOMPLICE_TYPE type, string node)
	{
		GameObject go = Child(Actors, "Robber" + type);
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
		Child(go, "Icon").AddComponent<MeshRenderer>();
		robber.m_glowRing = Child(go, "Glow");
		robber.m_jailedMesh = Child(go, "Jailed");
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
		GameObject go = Child(Actors, "Cop");
		go.tag = "COP";
		go.transform.position = Nodes["NavNode" + route[0]].transform.position;
		go.AddComponent<BoxCollider>().isTrigger = true;
		Navigator nav = go.AddComponent<Navigator>();
		nav.NavNodeObjList = new List<GameObject>();
		foreach (string node in route) nav.NavNodeObjList.Add(Nodes["NavNode" + node].gameObject);
		nav.sndMoveStart = nav.sndMoveLoop = nav.sndMoveEnd = string.Empty;
		Cop cop = go.AddComponent<Cop>();
		cop.m_visionObject = Child(go, "Vision");
		cop.m_visionObject.AddComponent<MeshRenderer>();
		cop.m_visionObject.AddComponent<SphereCollider>().radius = 1f;
		return cop;
	}

	// A security building under a node, tied to a bank's building, with its pulsing line along the path to
	// the bank and the cop it keeps ready (a prefab). The node keeps the type its map char gave.
	public static Security_Building AddAlarm(string node, string bank, params string[] pathToBank)
	{
		GameObject go = Child(Nodes["NavNode" + node].gameObject, "Alarm");
		Nodes["NavNode" + node].targetBuilding = go;
		Security_Building alarm = go.AddComponent<Security_Building>();
		Set(alarm, "bankBuilding", Nodes["NavNode" + bank].targetBuilding);
		alarm.pathToBank = new List<NavNode>();
		foreach (string step in pathToBank) alarm.pathToBank.Add(Nodes["NavNode" + step]);
		alarm.connectionLine = Child(go, "AlarmLine").AddComponent<PulsingLine>();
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
		GameObject cam = Child(Rig, "Main Camera");
		cam.tag = "MainCamera";
		CamSystem.m_camera = cam.AddComponent<UnityEngine.Camera>();
		CamSystem.m_camera.cullingMask = ~(1 << Layer("GUI"));
		CamSystem.m_farZoomPoint = Child(Rig, "FarZoomPoint").transform;
		CamSystem.m_farZoomPoint.position = new Vector3(0f, 40f, 0f);
		CamSystem.m_nearZoomPoint = Child(Rig, "NearZoomPoint").transform;
		CamSystem.m_nearZoomPoint.position = new Vector3(0f, 15f, 0f);
		cam.transform.position = CamSystem.m_farZoomPoint.position;
		cam.transform.localRotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));

		UnityEngine.Camera gui = global::Boot.GuiCamera();
		gui.transform.position = GuiPlace + new Vector3(0f, 0f, -10f);
		GameObject tracker = Host.Asset(GuiObject("AccompliceTracker", null, Vector3.zero));
		tracker.transform.position = new Vector3(0f, 0f, 5f);
		AccompliceTracker at = tracker.AddComponent<AccompliceTracker>();
		at.m_rotateThing = Child(tracker, "Arrow");
		at.m_rotateThing.AddComponent<MeshRenderer>();
		at.m_collider = Child(tracker, "Collider");
		at.m_jailedMesh = Child(tracker, "Jailed");
		Tappable(tracker, tracker.AddComponent<CameraFocus>());
		gui.gameObject.AddComponent<AccompliceTrackerCreator>().AccompliceTrackerGO = tracker;
	}

	static void BuildGui()
	{
		Gui = new GameObject("GUI");
		Gui.layer = Layer("GUI");
		Gui.transform.position = GuiPlace;
		Reveal = GuiObject("RevealPath", Gui, new Vector3(7f, -4f, 0f));
		Tappable(Reveal, Reveal.AddComponent<RevealPath>());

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
			element.incompleteObj = Child(element.baseObj, "Incomplete");
			element.completeObj = Child(element.baseObj, "Complete");
			planning.elements.Add(element);
		}
		GoButton = GuiObject("GoButton", planning.elements[2].baseObj, new Vector3(0f, 0f, -1f));
		FindAndBroadcast go = GoButton.AddComponent<FindAndBroadcast>();
		go.m_gameObjectName = "GamePlay";
		go.m_methodName = "ActivateAllRobbers";
		Tappable(GoButton, go).enabled = false;

		TopDisplay = GuiObject("RobberAndItem", Gui, new Vector3(0f, 4f, 0f));
		RobberAndItemsTopDisplay top = TopDisplay.AddComponent<RobberAndItemsTopDisplay>();
		top.m_robberIcon = Child(TopDisplay, "RobberIcon");
		top.m_robberIcon.AddComponent<MeshRenderer>();
		top.m_itemIcons = new List<GameObject>();
		for (int i = 0; i < 3; i++) top.m_itemIcons.Add(Child(TopDisplay, "ItemIcon" + i));

		ZoomOutButton = GuiObject("ZoomOut", Gui, new Vector3(7f, 4f, 0f));
		Tappable(ZoomOutButton, ZoomOutButton.AddComponent<ZoomOut>());

		// the level's store (its panel and pages are left out): purchases made from the level go through it
		Child(Gui, "StoreHolder").AddComponent<Store>().m_storeSounds = new List<Store.StoreSounds>();
	}

	// A GUI element the GUI camera sees (a renderer and a collider on layer GUI), at a place under its parent.
	public static GameObject GuiObject(string name, GameObject parent, Vector3 localPosition)
	{
		GameObject go = parent != null ? Child(parent, name) : new GameObject(name);
		go.layer = Layer("GUI");
		go.transform.localPosition = localPosition;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>();
		return go;
	}

	// The tap input (left mouse, object selection) that starts the object's action.
	public static InputAction Tappable(GameObject go, Action action)
	{
		InputAction tap = go.AddComponent<InputAction>();
		tap.m_objectSelection = true;
		tap.m_leftMouse = true;
		tap.m_touchType = InputAction.TouchType.TAP;
		tap.m_action = action;
		return tap;
	}

	public static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.layer = parent.layer;
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}

	// A serialized private field, as the scene's inspector holds it.
	public static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
	public static T Get<T>(object target, string field)
	{
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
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
		VectorLine line = Get<VectorLine>(renderer, renderer is PulsingLine ? "line" : "navLine");
		List<Vector3> points = new List<Vector3>();
		if (line == null || !line.active) return points;
		for (int i = 0; i <= line.drawEnd && i < line.points3.Length; i++) points.Add(line.points3[i]);
		if (points.Count < 2) points.Clear();
		return points;
	}
}
