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
	LevelBuilder m_builder;
	Camera m_camera;
	GameObject m_level, m_actors, m_lines, m_ground;

	// The level-building scene: the builder with its construction kit, folders, cursor and lines manager (the
	// builder's serialized fields set as the scene holds them), the ground and the camera looking down on the grid.
	void EditorScene(int width, int height)
	{
		TestWorld.Fresh();
		Host.Build(() =>
		{
			GameObject node = Host.Asset(new GameObject("BasicNode"));
			node.tag = "NAVNODE";
			node.layer = LayerMask.NameToLayer("NavNodes");
			node.AddComponent<SphereCollider>();
			node.AddComponent<NavNode>().NodeObjects = new List<GameObject>();
			GameObject plane = Host.Asset(new GameObject("GroundPlane"));
			plane.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10);
			ConstructionKit kit = Host.Asset(new GameObject("ConstructionKit")).AddComponent<ConstructionKit>();
			kit.basicNode = node;
			kit.groundPlane = plane;

			GameObject controls = new GameObject("CameraAndControls");
			m_camera = TestWorld.MainCamera(controls);
			m_camera.orthographic = true;
			m_camera.orthographicSize = 8;
			m_camera.transform.position = new Vector3(0, 20, 0);
			m_camera.transform.rotation = Quaternion.Euler(90, 0, 0);
			m_ground = new GameObject("Ground");
			m_ground.AddComponent<BoxCollider>().size = new Vector3(10, 0, 10);

			GameObject b = new GameObject("LevelBuilder");
			m_builder = b.AddComponent<LevelBuilder>();
			m_builder.toolkit = kit;
			m_builder.gridSize = new Vector2(width, height);
			m_builder.nodeLineMat = new Material(Shader.Find("Diffuse"));
			m_level = TestWorld.Child(b, "Level");
			LevelCursor cursor = TestWorld.Child(m_level, "Cursor").AddComponent<LevelCursor>();
			cursor.levelBuilder = m_builder;
			cursor.defaultCursor = Host.Asset(new GameObject("DefaultCursor"));
			cursor.eraserCursor = Host.Asset(new GameObject("EraserCursor"));
			NodeLinesManager lines = TestWorld.Child(m_level, "NodeLines").AddComponent<NodeLinesManager>();
			lines.levelBuilder = m_builder;
			lines.lineBox = TestWorld.Child(lines.gameObject, "LineBox");
			GameObject gameplay = TestWorld.Child(b, "Gameplay");
			m_actors = TestWorld.Child(gameplay, "Actors");
			m_lines = TestWorld.Child(gameplay, "Lines");
			TestWorld.SetField(m_builder, "gridStartPos", new Vector3(1 - width, 0, 1 - height));
			TestWorld.SetField(m_builder, "nodeOffset", new Vector2(2, 2));
			TestWorld.SetField(m_builder, "objects", new List<GameObject> { gameplay, controls });
			TestWorld.SetField(m_builder, "cursor", cursor);
			TestWorld.SetField(m_builder, "nodesLineManager", lines);
			TestWorld.SetField(m_builder, "levelFolder", m_level);
			TestWorld.SetField(m_builder, "gameplayFolder", gameplay);
			TestWorld.SetField(m_builder, "mapFolder", TestWorld.Child(gameplay, "Map"));
			TestWorld.SetField(m_builder, "actorsFolder", m_actors);
			TestWorld.SetField(m_builder, "gameplayManager", TestWorld.Child(gameplay, "MGMT"));
			TestWorld.SetField(m_builder, "linesFolder", m_lines);
			TestWorld.SetField(m_builder, "cameraAndControls", controls);
			TestWorld.SetField(m_builder, "thePlane", m_ground);
		});
	}

	static GameObject Node(string name) { return GameObject.Find("NavNode" + name); }
	static int NodeCount() { return UnityEngine.Object.FindObjectsOfType<NavNode>().Length; }
	static bool Linked(string a, string b)
	{
		bool ab = Node(a).GetComponent<NavNode>().NodeObjects.Contains(Node(b));
		Assert.Equal(ab, Node(b).GetComponent<NavNode>().NodeObjects.Contains(Node(a)));
		return ab;
	}
	void Link(string a, string b)
	{
		new LevelEventConnection(m_builder, Node(a).GetComponent<NavNode>(), Node(b).GetComponent<NavNode>()).DoEvent();
	}

	// Scene-view events as the editor hands them over: GUI positions from the top left.
	void Key(UnityEngine.EventType type, KeyCode key)
	{
		Event e = new Event();
		e.type = type;
		e.keyCode = key;
		m_builder.HandleEvent(e);
	}
	void MoveOver(string node)
	{
		Vector3 p = m_camera.WorldToScreenPoint(Node(node).transform.position);
		Event e = new Event();
		e.type = UnityEngine.EventType.MouseMove;
		e.mousePosition = new Vector2(p.x, Screen.height - p.y);
		m_builder.HandleEvent(e);
		Host.Step();
	}

	const HideFlags Locked = HideFlags.HideInHierarchy | HideFlags.HideInInspector | HideFlags.NotEditable;

	[Fact]
	public void GridIsPopulatedLockedAndMappedFromTheInspector()
	{
		EditorScene(3, 3);
		m_builder.PopulateGrid();
		Assert.Equal(9, NodeCount());
		Assert.Equal(new Vector3(2, 0, -2), Node("2x0").transform.position);
		m_builder.PopulateHalf();
		Assert.Equal(36, NodeCount());
		Assert.Equal(new Vector3(-1, 0, 0), Node("0.5x1").transform.position);

		m_builder.SwitchMode(LevelBuilder.BuilderMode.DEVELOPER, false);
		Assert.False(m_builder.IsLocked);
		Assert.Equal(HideFlags.None, Node("1x1").hideFlags);
		m_builder.SwitchMode(LevelBuilder.BuilderMode.EDITOR, false);
		Assert.True(m_builder.IsLocked);
		Assert.Equal(Locked, Node("1x1").hideFlags);
		Assert.Equal(Locked, m_level.hideFlags);

		m_builder.UpdateMap();
		Assert.Equal(new Vector3(0.8f, 0, 0.8f), m_ground.transform.localScale);
		Assert.Same(m_builder.nodeLineMat, UnityEngine.Object.FindObjectOfType<NodeLinesManager>().nodeLineMat);

		Robber leader = null, hacker = null;
		Host.Build(() =>
		{
			leader = TestWorld.Child(m_actors, "Leader").AddComponent<Robber>();
			leader.robberType = RobberInfo.ACCOMPLICE_TYPE.LEADER;
			hacker = TestWorld.Child(m_actors, "Hacker").AddComponent<Robber>();
			hacker.robberType = RobberInfo.ACCOMPLICE_TYPE.HACKER;
		});
		m_builder.StartGame();
		Assert.Same(m_builder, LevelBuilder.Instance);
		Assert.False(m_level.activeSelf);
		Assert.True(leader.IsShowing());
		Assert.False(hacker.IsShowing());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CursorDragConnectsNodesUndoRedoAndPlacesActors()
	{
		EditorScene(3, 3);
		m_builder.PopulateGrid();
		Host.Step();
		MoveOver("0x0");
		Key(UnityEngine.EventType.KeyDown, KeyCode.L);
		MoveOver("1x0");
		MoveOver("1x1");
		Key(UnityEngine.EventType.KeyUp, KeyCode.L);
		Assert.True(Linked("0x0", "1x0"));
		Assert.True(Linked("1x0", "1x1"));
		Assert.False(Linked("0x0", "1x1"));

		Key(UnityEngine.EventType.KeyDown, KeyCode.Z);
		Assert.False(Linked("1x0", "1x1"));
		Assert.True(Linked("0x0", "1x0"));
		Key(UnityEngine.EventType.KeyDown, KeyCode.Y);
		Assert.True(Linked("1x0", "1x1"));

		Key(UnityEngine.EventType.KeyDown, KeyCode.Alpha2);
		Assert.Equal("EraserCursor(Clone)", GameObject.Find("Cursor").transform.GetChild(0).name);

		GameObject robber = null, cop = null;
		Host.Build(() =>
		{
			robber = Host.Asset(new GameObject("Robber"));
			robber.AddComponent<Robber>().robberType = RobberInfo.ACCOMPLICE_TYPE.HACKER;
			robber.AddComponent<LineStyle>();
			cop = Host.Asset(new GameObject("Cop"));
			cop.AddComponent<Cop>();
			cop.AddComponent<LineStyle>();
		});
		robber = (GameObject)UnityEngine.Object.Instantiate(robber);
		cop = (GameObject)UnityEngine.Object.Instantiate(cop);
		m_builder.AddToActors(robber);
		m_builder.AddToActors(cop);
		Assert.Equal("RobberHACKER", robber.name);
		Assert.Same(m_actors.transform, cop.transform.parent);
		RobberPathRenderer path = m_lines.GetComponent<RobberPathRenderer>();
		Assert.Same(robber.GetComponent<Navigator>(), path.navObj);
		Assert.Same(robber.GetComponent<LineStyle>(), path.lineStyle);
		Assert.Same(cop.GetComponent<LineStyle>(), m_lines.GetComponent<CopPathRenderer>().lineStyle);
		Assert.Equal("Cop", cop.name);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RevealSceneClearsTheLocksAndTheLinesManagerFollowsTheBuilder()
	{
		EditorScene(2, 2);
		m_builder.PopulateGrid();
		m_builder.UpdateMap();
		NodeLinesManager lines = UnityEngine.Object.FindObjectOfType<NodeLinesManager>();
		Assert.Equal(Locked, lines.lineBox.hideFlags);
		Assert.Equal(Locked, Node("1x1").hideFlags);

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
		string root = Path.Combine(Path.GetTempPath(), "editor-atlas-" + Environment.ProcessId);
		Host.SetDataPath(Path.Combine(root, "Assets"));
		try
		{
			CreateAtlas atlas = null;
			Host.Build(() =>
			{
				atlas = new GameObject("Atlas").AddComponent<CreateAtlas>();
				atlas.m_atlasName = "TestSheet";
				atlas.m_numTextures = 3;
			});
			Host.Step();
			string sheets = Path.Combine(root, "Assets", "AtlasSheets");
			Assert.Equal(3, atlas.m_rects.Length);
			Assert.True(File.Exists(Path.Combine(sheets, "TestSheet.png")));
			Assert.Equal(3, File.ReadAllLines(Path.Combine(sheets, "TestSheet.txt")).Length);
			string cls = File.ReadAllText(Path.Combine(sheets, "TestSheet.cs"));
			Assert.Contains("public class TestSheet : AtlasSheet {", cls);
			Assert.Equal(3, cls.Split("new Rect(").Length - 1);
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			Host.SetDataPath(data);
			if (Directory.Exists(root)) Directory.Delete(root, true);
		}
	}

	[Fact]
	public void BestRouteIsRegisteredToTheDataFileClearedAndRecoveredFromIt()
	{
		const string level = "Generic_Cops_SquareAndAlleys";
		LevelWorld.Start(level);
		LevelWorld.Plan();
		Robber leader = LevelWorld.Robbers[0];
		LevelWorld.DrawRoute(leader, "1x0", "2x0", "2x1");
		List<string> best = LevelWorld.Route(leader);
		Assert.Equal(4, best.Count);

		string data = Application.dataPath;
		string root = Path.Combine(Path.GetTempPath(), "editor-paths-" + Environment.ProcessId);
		string file = Path.Combine(root, "Assets", "Resources", "TextAssets", "OptimalPaths");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		Host.SetDataPath(Path.Combine(root, "Assets"));
		try
		{
			LevelWorld.Builder.RegisterOptimalPath();
			LevelWorld.Builder.ClearOptimalPaths();
			List<string> start = new List<string> { "0x0" };
			Assert.Equal(start, LevelWorld.Route(leader));

			JSONNode levels = JSONNode.LoadFromStream(File.OpenRead(file))["data"]["OptimalPaths"]["levels"];
			Assert.Equal(2, levels.Count);
			Assert.Equal(level, (string)levels[1]["name"]);
			Assert.Equal("LEADER;0x0;1x0;2x0;2x1;", (string)levels[1]["paths"][0]["path"]);

			JSONNode none = new JSONClass();
			none["levels"] = new JSONArray();
			LevelBuilder.LoadOptimalPaths(none);
			LevelWorld.Builder.RecoverOptimalPaths();
			Assert.Equal(start, LevelWorld.Route(leader));
			SaveManager.Load("OptimalPaths", file, LevelBuilder.LoadOptimalPaths, false);
			LevelWorld.Builder.RecoverOptimalPaths();
			Assert.Equal(best, LevelWorld.Route(leader));
			Assert.Empty(Host.Exceptions);
		}
		finally
		{
			Host.SetDataPath(data);
			Directory.Delete(root, true);
		}
	}

	// ---- rules

	[Fact]
	public void AddAndRemoveRowsRenameShiftAndCutLinks()
	{
		EditorScene(3, 3);
		m_builder.PopulateGrid();
		Link("0x0", "1x0");
		Link("1x0", "2x0");
		GameObject first = Node("0x0"), last = Node("2x0");

		m_builder.AddRow(LevelBuilder.Direction.LEFT);
		Assert.Equal(new Vector2(4, 3), m_builder.gridSize);
		Assert.Equal("NavNode1x0", first.name);
		Assert.Equal(new Vector3(-1, 0, -2), first.transform.position);
		Assert.Equal(new Vector3(-3, 0, -2), Node("0x0").transform.position);
		Assert.Empty(Node("0x0").GetComponent<NavNode>().NodeObjects);
		Assert.True(Linked("1x0", "2x0"));
		Assert.Equal(12, NodeCount());

		m_builder.RemoveRow(LevelBuilder.Direction.RIGHT);
		Assert.Equal(new Vector2(3, 3), m_builder.gridSize);
		Assert.False(last);
		Assert.Null(Node("3x0"));
		Assert.Single(Node("2x0").GetComponent<NavNode>().NodeObjects);
		Assert.True(Linked("1x0", "2x0"));
		Assert.Equal(new Vector3(0, 0, -2), first.transform.position);

		GameObject middle = Node("1x1");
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
		m_builder.PopulateGrid();
		Link("0x0", "2x0");
		Link("2x0", "2x2");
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
