// The host's part of the start: the build list, and the objects the title scene holds (scenes are engine
// assets and are not written; this creates what the title scene would hold, with its inspector fields set).
using System.Collections.Generic;
using UnityEngine;

public static class Boot
{
	public static readonly string[] Scenes = { "0_Title", "1_Start", "2_Selection", "Opening_Cinematic", "Conclusion_Cinematic" };

	// Sets the build list (the fixed scenes, then one scene per mission of TextAssets/Mission_Briefings).
	public static void Setup()
	{
		Host.BuildList = new List<string>(Scenes);
		foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/Mission_Briefings"))
			Host.BuildList.Add(row["LevelName"]);
		Host.SceneBuilder = BuildScene;
	}

	public static void Start()
	{
		Setup();
		Host.LoadScene("0_Title");
	}

	public static void BuildScene(string scene)
	{
		if (scene == "0_Title") Title();
		else GuiCamera();
	}

	public static Camera GuiCamera()
	{
		GameObject cam = new GameObject("GUICamera");
		Camera camera = cam.AddComponent<Camera>();
		camera.orthographic = true;
		camera.depth = 10;
		camera.cullingMask = (1 << LayerMask.NameToLayer("GUI")) | (1 << LayerMask.NameToLayer("FG"));
		cam.transform.position = new Vector3(0, 0, -10);
		cam.AddComponent<GUICamera>();
		return camera;
	}

	// The title scene: the persistent managers, the GUI camera and the tap-to-start button.
	static void Title()
	{
		GameObject gm = new GameObject("GameManager");
		GameManager manager = gm.AddComponent<GameManager>();
		manager.m_audioMng = gm.AddComponent<AudioManager>();
		manager.m_effectMng = gm.AddComponent<ScreenEffectManager>();
		gm.AddComponent<NavPathSaver>();
		gm.AddComponent<InventoryGUIManager>();
		manager.BannerPrefab = Host.Asset(new GameObject("BannerAd"));
		manager.BannerPrefab.AddComponent<BannerAd>();

		new GameObject("InventoryManager").AddComponent<InventoryManager>();

		GameObject loading = new GameObject("LoadingScreen");
		LoadingScreen screen = loading.AddComponent<LoadingScreen>();
		screen.m_bgTexture = new GameObject("Background");
		screen.m_bgTexture.transform.parent = loading.transform;

		new GameObject("AdManager").AddComponent<AdManager>();

		GameObject input = new GameObject("InputSelection");
		InputSelection selection = input.AddComponent<InputSelection>();
		selection.m_guiSelection.m_selectableLayers = (1 << LayerMask.NameToLayer("GUI")) | (1 << LayerMask.NameToLayer("FG"));
		selection.m_worldSelection.m_cameraName = "Main Camera";

		GuiCamera();

		GameObject start = new GameObject("LoadLevel");
		start.layer = LayerMask.NameToLayer("GUI");
		start.AddComponent<BoxCollider>();
		LoadLevel load = start.AddComponent<LoadLevel>();
		load.m_nextLevel = "1_Start";
		load.m_optimalPaths = Resources.Load("TextAssets/OptimalPaths", typeof(TextAsset)) as TextAsset;
		InputAction tap = start.AddComponent<InputAction>();
		tap.m_objectSelection = true;
		tap.m_leftMouse = true;
		tap.m_touchType = InputAction.TouchType.TAP;
		tap.m_action = load;

		new GameObject("MobileLoader").AddComponent<MobileLoader>();
	}
}
