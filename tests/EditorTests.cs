// The level editor and the atlas tool: the test plays the editor's part (inspector buttons call the builder's
// public methods, scene-view events go to LevelBuilder.HandleEvent) on the scene the editor holds. The best-route
// job runs in play mode, on LevelWorld's level scene.
using System;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// EditorScene sets this field. Link and the event helpers send everything through it, so each
	/// editor test must call EditorScene first.
	/// </summary>
	LevelBuilder m_builder;

	// The editor's part: an empty scene holding only the level builder, with its construction kit's prefabs as
	// the project's assets and its inspector fields (grid size, line materials) set, in edit mode; the builder
	// makes the level when it starts. The kit's camera looks down on the grid; its cursor places a bank node, an alarm
	// node, a cop and a hacker.
	void EditorScene(int width, int height)
	{
		TestWorld.Fresh();
		// In edit mode, only scripts marked ExecuteInEditMode get lifecycle messages, as in the
		// editor.
		Host.EditMode = true;
		Host.Build(() =>
		{
			ConstructionKit kit = Host.Asset(new GameObject("ConstructionKit")).AddComponent<ConstructionKit>();
			kit.basicNode = NodePrefab("BasicNode", NavNode.NodeType.DEFAULT, null);
			kit.groundPlane = Host.Asset(new GameObject("GroundPlane"));
			kit.groundPlane.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10);
			kit.gameplay = Host.Asset(new GameObject("GamePlay"));
			kit.gameplay.tag = "MGMT";
			kit.gameManager = Host.Asset(new GameObject("GameManager"));
			kit.scenery = Host.Asset(new GameObject("Scenery"));
			kit.cameraAndControls = Host.Asset(new GameObject("CameraAndControls"));
			// The camera sits 20 units up, looking straight down, with a half-height of 8 units.
			// The small grids round the origin are therefore on screen, and MoveOver can turn node
			// positions into screen points.
			Camera camera = TestWorld.MainCamera(kit.cameraAndControls);
			camera.orthographic = true;
			camera.orthographicSize = 8;
			camera.transform.position = new Vector3(0, 20, 0);
			camera.transform.rotation = Quaternion.Euler(90, 0, 0);

			LevelCursor cursor = Host.Asset(new GameObject("Cursor")).AddComponent<LevelCursor>();
			kit.cursor = cursor.gameObject;
			cursor.defaultCursor = Host.Asset(new GameObject("DefaultCursor"));
			cursor.eraserCursor = Host.Asset(new GameObject("EraserCursor"));
			GameObject cop = Host.Asset(new GameObject("Cop"));
			cop.AddComponent<Navigator>().NavNodeObjList = new List<GameObject>();
			cop.AddComponent<Cop>();
			cop.AddComponent<LineStyle>();
			// These are the cursor's modes in order: bank node, alarm node, then cop. The tests
			// pick them with keys 3, 4 and 5.
			cursor.cursorModes = new List<GameObject> { NodePrefab("BankNode", NavNode.NodeType.BANK, typeof(Bank_Building)),
				NodePrefab("AlarmNode", NavNode.NodeType.DEFAULT, typeof(Security_Building)), cop };
			GameObject hacker = Host.Asset(new GameObject("Hacker"));
			hacker.AddComponent<Robber>().robberType = RobberInfo.ACCOMPLICE_TYPE.HACKER;
			hacker.AddComponent<LineStyle>();
			cursor.accomplices = new List<GameObject> { hacker };

			m_builder = new GameObject("LevelBuilder").AddComponent<LevelBuilder>();
			m_builder.toolkit = kit;
			m_builder.gridSize = new Vector2(width, height);
			m_builder.nodeLineMat = TestWorld.NamedMaterial("NodeLine");
			m_builder.bankLineMat = TestWorld.NamedMaterial("BankLine");
			m_builder.copLineMat = TestWorld.NamedMaterial("CopLine");
		});
		Host.Step();
	}

	static GameObject NodePrefab(string name, NavNode.NodeType type, Type building)
	{
		GameObject node = Host.Asset(new GameObject(name));
		node.tag = "NAVNODE";
		node.layer = LayerMask.NameToLayer("NavNodes");
		node.AddComponent<SphereCollider>();
		NavNode nav = node.AddComponent<NavNode>();
		nav.NodeObjects = new List<GameObject>();
		nav.nodeType = type;
		// The building is a child named after its type and is also held as the node's
		// targetBuilding. GetComponentInChildren on a placed node therefore finds it.
		if (building != null) (nav.targetBuilding = TestWorld.Child(node, building.Name)).AddComponent(building);
		return node;
	}

	/// <summary>
	/// Grid nodes are named NavNode plus column x row, as in NavNode2x0. GameObject.Find gives null
	/// when no object has the name, which the eraser check relies on.
	/// </summary>
	static GameObject Node(string name) { return GameObject.Find("NavNode" + name); }
	static int NodeCount() { return UnityEngine.Object.FindObjectsOfType<NavNode>().Length; }
	static bool Linked(string a, string b)
	{
		bool ab = Node(a).GetComponent<NavNode>().NodeObjects.Contains(Node(b));
		// Every link must be two-way: the test fails if only one side lists the other.
		Assert.Equal(ab, Node(b).GetComponent<NavNode>().NodeObjects.Contains(Node(a)));
		return ab;
	}
	void Link(string a, string b)
	{
		// This runs the connection event directly, bypassing the cursor and its mouse events.
		new LevelEventConnection(m_builder, Node(a).GetComponent<NavNode>(), Node(b).GetComponent<NavNode>()).DoEvent();
	}
	// The lines drawn under the lines manager's box in the given material, once the replaced ones are gone.
	static int LinesIn(Material material)
	{
		// Destroy only takes effect at the end of a frame. Without this Step, lines already
		// replaced would still be counted.
		Host.Step();
		int count = 0;
		foreach (Transform line in UnityEngine.Object.FindObjectOfType<NodeLinesManager>().lineBox.transform)
			if (line.renderer.material == material) count++;
		return count;
	}

	// Scene-view events as the editor hands them over: GUI positions from the top left.
	void Key(UnityEngine.EventType type, KeyCode key)
	{
		Event e = new Event();
		e.type = type;
		e.keyCode = key;
		m_builder.HandleEvent(e);
	}
	void Press(KeyCode key) { Key(UnityEngine.EventType.KeyDown, key); }
	void MoveOver(string node)
	{
		Vector3 p = Camera.main.WorldToScreenPoint(Node(node).transform.position);
		Event e = new Event();
		e.type = UnityEngine.EventType.MouseMove;
		// GUI y grows downward from the top, while screen y grows upward from the bottom, so y is
		// flipped. On a 600-high screen, a screen y of 100 becomes a GUI y of 500.
		e.mousePosition = new Vector2(p.x, Screen.height - p.y);
		m_builder.HandleEvent(e);
		Host.Step();
	}
	/// <summary>
	/// A drag holds L over the first node, hovers over each later node in turn, then releases L.
	/// Drag("0x0", "1x0", "1x1") links 0x0 to 1x0 and 1x0 to 1x1, but not 0x0 to 1x1.
	/// </summary>
	void Drag(string from, params string[] over)
	{
		MoveOver(from);
		Press(KeyCode.L);
		foreach (string node in over) MoveOver(node);
		Key(UnityEngine.EventType.KeyUp, KeyCode.L);
	}

	/// <summary>
	/// These are the flags the builder puts on level objects while locked. Switching to DEVELOPER
	/// mode, or running RevealScene, puts them back to None.
	/// </summary>
	const HideFlags Locked = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;

	[Fact]
	public void TheBuilderMakesItsLevelAndGridRecreatesItAndStartsTheGame()
	{
		EditorScene(3, 3);
		GameObject gamePlay = GameObject.Find("GamePlay");
		Assert.Equal("MGMT", gamePlay.tag);
		Assert.Same(gamePlay.transform, GameObject.Find("Map").transform.parent);
		Assert.Same(gamePlay.transform, GameObject.Find("Actors").transform.parent);
		Assert.NotNull(GameObject.Find("GameManager"));
		Assert.NotNull(GameObject.Find("Scenery"));
		Assert.Equal("DefaultCursor(Clone)", GameObject.Find("LevelBuilder/Level/Cursor").transform.GetChild(0).name);
		// A 3 by 3 grid gives 9 nodes. The expected positions fit a spacing of 2 centred on the
		// origin, so column 2 of row 0 is at (2, 0, -2).
		Assert.Equal(9, NodeCount());
		Assert.Equal(new Vector3(2, 0, -2), Node("2x0").transform.position);
		Assert.Equal(new Vector3(0.8f, 0, 0.8f), GameObject.Find("Ground").transform.localScale);
		Assert.True(m_builder.IsLocked);
		Assert.Equal(Locked, Node("1x1").hideFlags);
		Assert.Equal(Locked, GameObject.Find("Level").hideFlags);

		// Half-step nodes appear between grid nodes. Node 0.5x1 lies midway between 0x1 at x = -2
		// and 1x1 at x = 0, hence x = -1.
		m_builder.PopulateHalf();
		Assert.Equal(36, NodeCount());
		Assert.Equal(new Vector3(-1, 0, 0), Node("0.5x1").transform.position);
		m_builder.SwitchMode(LevelBuilder.BuilderMode.DEVELOPER, false);
		Assert.False(m_builder.IsLocked);
		Assert.Equal(HideFlags.None, Node("1x1").hideFlags);

		// Recreate destroys the old GamePlay object, so the reference compares false. It rebuilds
		// a plain 9-node grid with exactly one cursor and one lines manager, not duplicates.
		m_builder.Recreate();
		Assert.False(gamePlay);
		Assert.Equal(9, NodeCount());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<LevelCursor>());
		Assert.Single(UnityEngine.Object.FindObjectsOfType<NodeLinesManager>());
		Host.Step();

		// Key 0 while over 0x0, then D over 1x0, places the hacker on 1x0 under GamePlay/Actors.
		// Its LineStyle becomes the robber path renderer's style.
		MoveOver("0x0");
		Press(KeyCode.Alpha0);
		MoveOver("1x0");
		Press(KeyCode.D);
		GameObject hacker = GameObject.Find("GamePlay/Actors/RobberHACKER");
		Assert.Equal(Node("1x0").transform.position, hacker.transform.position);
		Assert.Same(hacker.GetComponent<LineStyle>(), GameObject.Find("Lines").GetComponent<RobberPathRenderer>().lineStyle);

		// Starting the game makes the builder the Instance and deactivates its Level object. The
		// placed hacker is not yet showing.
		m_builder.StartGame();
		Assert.Same(m_builder, LevelBuilder.Instance);
		Assert.False(GameObject.Find("LevelBuilder").transform.Find("Level").gameObject.activeSelf);
		Assert.False(hacker.GetComponent<Robber>().IsShowing());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCursorLinksAndReplacesNodesTiesAlarmsAndCopRoutesAndEachLinkIsDrawn()
	{
		EditorScene(3, 3);
		Drag("0x0", "1x0", "1x1");
		Assert.True(Linked("0x0", "1x0"));
		Assert.True(Linked("1x0", "1x1"));
		Assert.False(Linked("0x0", "1x1"));
		Assert.Equal(2, LinesIn(m_builder.nodeLineMat));
		// Z undoes the last link and Y redoes it, and the count of drawn lines follows the links.
		Press(KeyCode.Z);
		Assert.False(Linked("1x0", "1x1"));
		Assert.Equal(1, LinesIn(m_builder.nodeLineMat));
		Press(KeyCode.Y);
		Assert.True(Linked("1x0", "1x1"));

		// the bank node replaces 1x0 keeping its links; undo brings the old node back, redo replaces it again
		GameObject basic = Node("1x0");
		Press(KeyCode.Alpha3);
		MoveOver("2x0");
		MoveOver("1x0");
		Press(KeyCode.D);
		NavNode bank = Node("1x0").GetComponent<NavNode>();
		Assert.Equal(NavNode.NodeType.BANK, bank.nodeType);
		Assert.Equal(basic.transform.position, bank.transform.position);
		Assert.True(Linked("0x0", "1x0") && Linked("1x0", "1x1"));
		// The replaced node is kept inactive rather than destroyed, which is what lets undo bring
		// back the very same object.
		Assert.False(basic.activeInHierarchy);
		Press(KeyCode.Z);
		Assert.Same(basic, Node("1x0"));
		// Undo destroys the bank node, so its reference now compares false.
		Assert.False(bank);
		Assert.True(Linked("0x0", "1x0") && Linked("1x0", "1x1"));
		Press(KeyCode.Y);
		Assert.Equal(NavNode.NodeType.BANK, Node("1x0").GetComponent<NavNode>().nodeType);
		Assert.True(Linked("0x0", "1x0") && Linked("1x0", "1x1"));
		Assert.Equal(2, LinesIn(m_builder.nodeLineMat));

		// an alarm at 2x2, tied to the bank by dragging from the bank in the bank's mode
		Press(KeyCode.Alpha4);
		MoveOver("2x2");
		Press(KeyCode.D);
		Press(KeyCode.Alpha3);
		// Dragging in bank mode from the bank across 2x1 to the alarm at 2x2 ties the two
		// together. The alarm's path to the bank holds three nodes, and one bank line is drawn.
		Drag("1x0", "2x1", "2x2");
		Security_Building alarm = Node("2x2").GetComponentInChildren<Security_Building>();
		Assert.Equal(new List<Security_Building> { alarm }, Node("1x0").GetComponentInChildren<Bank_Building>().alarmBuildings);
		Assert.Equal(3, alarm.pathToBank.Count);
		Assert.Equal(1, LinesIn(m_builder.bankLineMat));

		// a cop placed at 0x2 and its route dragged from there
		Press(KeyCode.Alpha5);
		MoveOver("0x2");
		Press(KeyCode.D);
		Navigator cop = GameObject.Find("GamePlay/Actors/Cop").GetComponent<Navigator>();
		// Dragging from the cop's node sets its route to exactly the nodes passed over, in order,
		// drawn as one cop line.
		Drag("0x2", "1x2", "2x2");
		Assert.Equal(new List<GameObject> { Node("0x2"), Node("1x2"), Node("2x2") }, cop.NavNodeObjList);
		Assert.Equal(1, LinesIn(m_builder.copLineMat));

		// the eraser takes a node and the cop on it off the map
		Press(KeyCode.Alpha2);
		MoveOver("0x2");
		// The eraser removes the hovered node, the cop standing on it and the cop's route line.
		Press(KeyCode.D);
		Assert.Null(Node("0x2"));
		Assert.Null(GameObject.Find("GamePlay/Actors/Cop"));
		Assert.Equal(0, LinesIn(m_builder.copLineMat));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ABestRouteRegisteredInTheEditorIsRevealedInItsLevelOnTheNextStart()
	{
		const string level = "Generic_Cops_SquareAndAlleys";
		string file = Path.Combine(Application.dataPath, "Resources", "TextAssets", "OptimalPaths.bytes");
		// Registering a best route changes this file. Its bytes are read first and written back in
		// finally, so the file is unchanged however the test ends.
		byte[] shipped = File.ReadAllBytes(file);
		try
		{
			LevelWorld.Start(level);
			LevelWorld.Plan();
			LevelWorld.DrawRoute(LevelWorld.Robbers[0], "1x0", "2x0", "2x1");
			List<string> best = LevelWorld.Route(LevelWorld.Robbers[0]);
			LevelWorld.Builder.RegisterOptimalPath();

			LevelWorld.Start(level);
			LevelWorld.Plan();
			// After the restart, the robber's route holds a single entry until the reveal.
			Assert.Single(LevelWorld.Route(LevelWorld.Robbers[0]));
			// Tapping reveal, then Button1 of the popup, and playing half a second draws the route
			// registered in the first run.
			LevelWorld.Tap(LevelWorld.Reveal);
			LevelWorld.Tap(TestWorld.Popup().transform.Find("Button1").gameObject);
			Host.Run(0.5f);
			Assert.Equal(best, LevelWorld.Route(LevelWorld.Robbers[0]));
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			File.WriteAllBytes(file, shipped);
		}
	}

	[Fact]
	public void RevealSceneClearsTheLocksAndTheLinesManagerFollowsTheBuilder()
	{
		EditorScene(2, 2);
		NodeLinesManager lines = UnityEngine.Object.FindObjectOfType<NodeLinesManager>();
		Assert.Equal(Locked, lines.lineBox.hideFlags);
		Assert.Equal(Locked, Node("1x1").hideFlags);

		// RevealScene, built into the locked scene, clears the hide flags on the lines box and on
		// the nodes.
		Host.Build(() => new GameObject("Reveal").AddComponent<RevealScene>());
		Host.Step();
		Assert.Equal(HideFlags.None, lines.lineBox.hideFlags);
		Assert.Equal(HideFlags.None, Node("1x1").hideFlags);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CreateAtlasPacksThePlaceholderTexturesAndWritesTheSheet()
	{
		TestWorld.Fresh();
		string data = Application.dataPath;
		// A temporary folder per process keeps the written sheet out of the real Assets folder.
		// The data path is restored and the folder deleted in finally.
		string root = Path.Combine(Path.GetTempPath(), "editor-atlas-" + Environment.ProcessId);
		Host.SetDataPath(Path.Combine(root, "Assets"));
		try
		{
			CreateAtlas atlas = null;
			Host.Build(() =>
			{
				atlas = new GameObject("Atlas").AddComponent<CreateAtlas>();
				atlas.m_atlasName = "TestSheet";
				// Three placeholder textures give three rects, three lines in the .txt sheet and
				// three new Rect( entries in the generated class.
				atlas.m_numTextures = 3;
			});
			Host.Step();
			string sheets = Path.Combine(root, "Assets", "AtlasSheets");
			Assert.Equal(3, atlas.m_rects.Length);
			Assert.True(File.Exists(Path.Combine(sheets, "TestSheet.png")));
			Assert.Equal(3, File.ReadAllLines(Path.Combine(sheets, "TestSheet.txt")).Length);
			string cls = File.ReadAllText(Path.Combine(sheets, "TestSheet.cs"));
			Assert.Contains("public class TestSheet : AtlasSheet {", cls);
			// Split gives one more piece than there are matches, hence the minus one.
			Assert.Equal(3, cls.Split("new Rect(").Length - 1);
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			Host.SetDataPath(data);
			if (Directory.Exists(root)) Directory.Delete(root, true);
		}
	}

	// ---- rules

	[Fact]
	public void AddAndRemoveRowsRenameShiftAndCutLinks()
	{
		EditorScene(3, 3);
		Link("0x0", "1x0");
		Link("1x0", "2x0");
		GameObject first = Node("0x0"), last = Node("2x0");

		// Adding a column on the left widens the grid to 4 by 3 and shifts every old column up by
		// one. The old 0x0 becomes NavNode1x0 and, with the grid re-centred, sits at x = -1. The
		// new, unlinked 0x0 sits at x = -3.
		m_builder.AddRow(LevelBuilder.Direction.LEFT);
		Assert.Equal(new Vector2(4, 3), m_builder.gridSize);
		Assert.Equal("NavNode1x0", first.name);
		Assert.Equal(new Vector3(-1, 0, -2), first.transform.position);
		Assert.Equal(new Vector3(-3, 0, -2), Node("0x0").transform.position);
		Assert.Empty(Node("0x0").GetComponent<NavNode>().NodeObjects);
		Assert.True(Linked("1x0", "2x0"));
		Assert.Equal(12, NodeCount());

		// Removing the right column destroys the old 2x0, now 3x0, and cuts its link, leaving 2x0
		// with one link. Re-centring on 3 columns puts the first node back at x = 0.
		m_builder.RemoveRow(LevelBuilder.Direction.RIGHT);
		Assert.Equal(new Vector2(3, 3), m_builder.gridSize);
		Assert.False(last);
		Assert.Null(Node("3x0"));
		Assert.Single(Node("2x0").GetComponent<NavNode>().NodeObjects);
		Assert.True(Linked("1x0", "2x0"));
		Assert.Equal(new Vector3(0, 0, -2), first.transform.position);

		GameObject middle = Node("1x1");
		// Removing the top row destroys row 0, including the first node, and renumbers row 1 as
		// row 0. A 3 by 2 grid leaves 6 nodes.
		m_builder.RemoveRow(LevelBuilder.Direction.TOP);
		Assert.False(first);
		Assert.Equal("NavNode1x0", middle.name);
		Assert.Equal(6, NodeCount());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CleanupSplitsLongLinksAndDropsLooseNodes()
	{
		EditorScene(3, 3);
		Link("0x0", "2x0");
		Link("2x0", "2x2");
		// Cleanup splits each link spanning several grid steps through the nodes in between.
		// 0x0-2x0 becomes 0x0-1x0-2x0, and 2x0-2x2 becomes 2x0-2x1-2x2. Nodes left without links,
		// such as 1x1, are removed, which leaves 5.
		m_builder.Cleanup();
		Assert.Equal(5, NodeCount());
		Assert.True(Linked("0x0", "1x0"));
		Assert.True(Linked("1x0", "2x0"));
		Assert.False(Linked("0x0", "2x0"));
		Assert.True(Linked("2x1", "2x2"));
		Assert.Null(Node("1x1"));
		Assert.Empty(Host.Exceptions);
	}
}
