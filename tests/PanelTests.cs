/*
 * Plays the game's menus and overlays end to end in a scripted host. Each test resets the saved
 * game and swaps in a scene builder, so that the scene it loads also gets the objects the test
 * needs. It then taps, clicks, presses keys or moves axes and lets time run. After that it checks
 * panel positions, popups, saved state, the loaded scene's name and the calls sent to Android.
 * Static fields hold what the latest build created, so a restart that rebuilds the scene refreshes
 * them. Most tests also require that the host recorded no exceptions.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Panels and back key, pause menu and settings, notifications and popups, tutorial, cinematics,
// achievements and ads, gamepad navigation. Each test builds what the scene would hold and plays it.
public class PanelTests
{
	/// <summary>
	/// The tutorial job that most tests load. Its first visit opens with the briefing, and the ad
	/// rules treat it as too early for an interstitial.
	/// </summary>
	const string Level = "Tutorial_Pathing";
	const int DefaultLayer = 0; // the layer of the world's objects
	/// <summary>
	/// Built in this order by BuildLevel, which places their tabs top to bottom. Only PausePanel
	/// gets the pause-menu subclass.
	/// </summary>
	static readonly string[] PanelNames = { "BriefingPanel", "StorePanel", "AccomplicePanel", "PausePanel" };
	/// <summary>
	/// Keyed by panel name and overwritten on every BuildLevel. After a restart rebuilds the scene,
	/// these entries point at the new objects rather than the destroyed ones.
	/// </summary>
	static Dictionary<string, GameObject> s_panels = new Dictionary<string, GameObject>(), s_tabs = new Dictionary<string, GameObject>();
	static GameObject s_guiBar, s_close;
	static Menu s_menu;
	static TutorialManager s_tutorial;

	// a button of this width (a button's height) starting its action on a tap
	static T Button<T>(GameObject go, float width = 3f) where T : Action
	{
		// The collider gives taps something to hit. It is width by 0.8 by 0.2, so the default
		// makes a 3 by 0.8 button and BuildLevel's tabs are 1.5 wide.
		go.AddComponent<BoxCollider>().size = new Vector3(width, 0.8f, 0.2f);
		return TestWorld.Tappable<T>(go);
	}
	static Camera Cam(string name, int layer)
	{
		// Orthographic, looking down +z from z = -10, and drawing only the given layer. For
		// example, layer 3 gives a culling mask of 1 << 3 = 8.
		Camera camera = TestWorld.SceneObject(name, null, 0, 0, 0, layer).AddComponent<Camera>();
		camera.orthographic = true;
		camera.cullingMask = 1 << layer;
		camera.transform.position = new Vector3(0, 0, -10);
		return camera;
	}
	static MenuButton MenuEntry(GameObject holder, int i)
	{
		// Entries stack downward one unit apart: i = 0 sits at y 3.5 and i = 3 at y 0.5. The names
		// run Button1, Button2 and so on.
		GameObject b = TestWorld.GuiMesh("Button" + (i + 1), holder, 0, 3.5f - i);
		MenuButton button = Button<MenuButton>(b);
		button.m_text = TestWorld.GuiText("Text", b);
		button.m_longStringText = TestWorld.GuiText("LongText", b);
		return button;
	}
	static string Label(GameObject button)
	{
		MenuButton b = button.GetComponent<MenuButton>();
		// Joins the short and the long text, so a caption matches whichever of the two meshes the
		// menu chose to fill.
		return b.m_text.text + b.m_longStringText.text;
	}

	// A level scene: FG camera, GUI bar, panels with their tabs (the pause panel holding the menu),
	// the game play object and a tutorial.
	static void BuildLevel()
	{
		Cam("FG_Camera", LayerMask.NameToLayer("FG"));
		// Kept in a field because the first test checks that it hides while the briefing is open.
		// The restart checks also use it to confirm the old scene was destroyed.
		s_guiBar = TestWorld.GuiElement("GUIBar", null, 0, -4.5f);
		GameObject gamePlay = TestWorld.SceneObject("GamePlay", null, 0, 0, 0, DefaultLayer);
		gamePlay.AddComponent<CNR_GameManager>();
		// the map camera (its own job is elsewhere): only its plan state is read here
		Camera main = TestWorld.SceneObject("Main Camera", null, 0, 20, 0, DefaultLayer).AddComponent<Camera>();
		main.tag = "MainCamera";
		main.enabled = false;
		main.gameObject.AddComponent<CameraSystem>().enabled = false;

		// The scene's panel manager, which gets every panel and a holder for the tabs.
		PanelManager manager = TestWorld.GuiElement("PanelManager").AddComponent<PanelManager>();
		manager.m_tabHolder = TestWorld.GuiElement("Tabs", manager.gameObject);
		manager.m_panels = new List<GameObject>();
		for (int i = 0; i < PanelNames.Length; i++)
		{
			string name = PanelNames[i];
			GameObject panel = TestWorld.GuiElement(name);
			Panel script = name == "PausePanel" ? panel.AddComponent<PauseMenuPanel>() : panel.AddComponent<Panel>();
			// A closed panel rests 40 units to the right. The tests read x = 40 as closed and x =
			// 0 as fully open.
			script.m_offsetAnimOut = new Vector2(40, 0);
			script.m_infoHolder = TestWorld.GuiElement("Info", panel);
			// Tab parents sit at x 7.5 and y = 3 - 2i: Briefing at 3, Store at 1, Accomplice at -1
			// and Pause at -3.
			GameObject tabParent = TestWorld.GuiElement("TabParent" + name, manager.m_tabHolder, 7.5f, 3f - 2f * i);
			tabParent.AddComponent<Tab>();
			GameObject tab = TestWorld.GuiMesh("Tab" + name, tabParent);
			TabSelected selected = Button<TabSelected>(tab, 1.5f);
			// Links each tab to its panel both ways (tab to panel here, panel to tab below), and
			// gives it the arrow objects.
			selected.m_panel = script;
			selected.m_leftArrow = TestWorld.GuiElement("LeftArrow", tab, -1);
			selected.m_rightArrow = TestWorld.GuiElement("RightArrow", tab, 1);
			script.m_tab = tab;
			manager.m_panels.Add(panel);
			s_panels[name] = panel;
			s_tabs[name] = tab;
		}
		// Only the accomplice panel gets a close button, at (5, 4) inside it.
		s_close = TestWorld.GuiElement("Close", s_panels["AccomplicePanel"], 5, 4);
		Button<ClosePanel>(s_close, 1f).m_panel = s_panels["AccomplicePanel"].GetComponent<Panel>();

		// The pause panel carries the menu. It has a main list of four entries and a settings list
		// of eight, and the tests expect these captions: Resume, Restart, Settings, Quit, then
		// eight settings entries ending with Back and Language.
		GameObject content = TestWorld.GuiElement("PauseContent", s_panels["PausePanel"]);
		s_menu = content.AddComponent<Menu>();
		s_menu.m_mainButtonHolder = TestWorld.GuiElement("Main", content);
		s_menu.m_settingsButtonHolder = TestWorld.GuiElement("Settings", content, -3);
		s_menu.m_buttons = new List<GameObject>();
		s_menu.m_settingsButtons = new List<GameObject>();
		for (int i = 0; i < 4; i++) s_menu.m_buttons.Add(MenuEntry(s_menu.m_mainButtonHolder, i).gameObject);
		for (int i = 0; i < 8; i++) s_menu.m_settingsButtons.Add(MenuEntry(s_menu.m_settingsButtonHolder, i).gameObject);
	}

	static void Open(string scene, System.Action build, float seconds = 1.5f)
	{
		// Every loaded scene still gets its boot objects. Only the scene named here also runs
		// build, so a restart or a return to that scene runs build again.
		Host.SceneBuilder = name => { Boot.BuildScene(name); if (name == scene) build(); };
		Host.LoadScene(scene);
		Host.Run(seconds);
	}
	static void Tap(GameObject go, float wait = 0.5f)
	{
		Host.Tap(go);
		Host.Run(wait);
	}
	static void Back()
	{
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.5f);
	}
	/// <summary>
	/// Stricter than the manager's own flag: the panel must also have finished sliding in to x = 0.
	/// </summary>
	static bool Open(string panel) { return PanelManager.IsPanelOpen(panel) && s_panels[panel].transform.position.x == 0f; }

	// ---- tabs and back key
	[Fact]
	public void FirstVisitShowsTheBriefingAndClosingItStartsThePlanThenTabsSwitchPanels()
	{
		TestWorld.FreshAtTitle();
		// Only 0.1 s is run after the load, so the briefing is checked on the first visit.
		Open(Level, BuildLevel, 0.1f);
		// While the briefing is open, taps on other tabs leave it open, the GUI bar stays hidden
		// and the store tab stays inactive.
		Tap(s_tabs["AccomplicePanel"]);
		Assert.True(Open("BriefingPanel"));
		Assert.False(s_guiBar.activeSelf);
		Assert.False(s_tabs["StorePanel"].GetComponent<TabSelected>().IsActive());
		Tap(s_tabs["StorePanel"]);
		Assert.True(Open("BriefingPanel"));
		Assert.Contains(Apmetrix.instance.loggedEvents, e => e.data[0] == "Looked at briefing screen");

		// Closing the briefing with the back key slides it out to x = 40, brings back the GUI bar,
		// sends the map camera toward the plan and wakes the tabs.
		Back();
		Assert.True(!PanelManager.IsPanelOpen("BriefingPanel") && s_panels["BriefingPanel"].transform.position.x == 40f && s_guiBar.activeSelf);
		Assert.Equal(CameraSystem.CameraState.GOTO_PLAN, CameraSystem.Instance.m_cameraState);
		Assert.True(s_tabs["StorePanel"].GetComponent<TabSelected>().IsActive());

		Tap(s_tabs["StorePanel"]);
		Assert.True(Open("StorePanel"));
		Tap(s_tabs["AccomplicePanel"]);
		Assert.True(Open("AccomplicePanel"));
		// Opening the accomplice panel sends the store panel back out.
		Assert.Equal(40f, s_panels["StorePanel"].transform.position.x);
		Tap(s_close);
		Assert.False(PanelManager.IsPanelOpen("AccomplicePanel"));
		Assert.Empty(Host.Exceptions);
	}

	// ---- pause menu
	static string[] Labels(List<GameObject> buttons) { return buttons.Where(b => b.activeSelf).Select(Label).ToArray(); }
	/// <summary>
	/// The message text of whatever popup is current.
	/// </summary>
	static string Msg() { return TestWorld.Text(TestWorld.Popup(), "Message"); }
	static void Answer(string button)
	{
		// Waits 1.5 s rather than the default 0.5 s. The tests that answer restart or quit check
		// the loaded scene right after this.
		Tap(TestWorld.Popup().transform.Find(button).gameObject, 1.5f);
	}

	[Fact]
	public void PauseTabPausesTheGameAndItsMenuResumesRestartsAndQuitsTheJob()
	{
		TestWorld.FreshAtTitle();
		ParticleSystem smoke = null;
		Animation siren = null, window = null;
		// The briefing window's outgoing clip. Pausing must switch the window to this clip, and
		// resuming must move it on to the next clip in its PlayNextAnim list.
		AnimationClip outOver = new AnimationClip { name = "SlideWindowOutOver", length = 0.2f };
		Open(Level, () =>
		{
			BuildLevel();
			window = TestWorld.SceneObject("BriefingWindow", null, 0, 0, 0, DefaultLayer).AddComponent<Animation>();
			window.gameObject.AddComponent<PlayNextAnim>().animClips = new[] { new AnimationClip { name = outOver.name }, new AnimationClip { name = "SlideWindowIn" } };
			window.gameObject.AddComponent<AnimationNormalizer>().m_clips = new[] { outOver };
			GameObject.Find("GamePlay").GetComponent<CNR_GameManager>().briefingWindow = window.gameObject;
			GameObject fx = TestWorld.SceneObject("Siren", null, 0, 0, 0, DefaultLayer);
			fx.AddComponent<PauseEffects>();
			smoke = fx.AddComponent<ParticleSystem>();
			siren = fx.AddComponent<Animation>();
			siren.clip = new AnimationClip { name = "Flash", length = 100f };
		});
		// Closes the first-visit briefing so that the pause tab can open.
		Back();
		// The effects start only after the scene is built, so that the pause has something running
		// to pause.
		smoke.Play();
		siren.Play();

		Tap(s_tabs["PausePanel"]);
		Assert.True(Open("PausePanel") && CNR_GameManager.Paused);
		Assert.Equal(new[] { "Resume", "Restart", "Settings", "Quit" }, Labels(s_menu.m_buttons));
		// Pausing halts the particles, drops the siren animation's speed to 0 and sets the
		// window's clip.
		Assert.True(smoke.isPaused && siren["Flash"].speed == 0f && window.clip == outOver);
		Tap(s_menu.m_buttons[0]);
		Assert.False(PanelManager.IsPanelOpen("PausePanel") || CNR_GameManager.Paused);
		Assert.True(smoke.isPlaying && siren["Flash"].speed == 1f && window.clip.name == "SlideWindowIn");

		GameObject oldBar = s_guiBar;
		Tap(s_tabs["PausePanel"]);
		// The plan is moved on to GO before restarting, so the assertion after the restart shows
		// the plan reset to APPROACH.
		Plan.SetState(Plan.PlanType.GO);
		Tap(s_menu.m_buttons[1]);
		Assert.Equal("Restart this job?", Msg());
		Answer("Button1");
		// The old GUI bar is destroyed with the old scene. s_guiBar now points at the rebuilt one.
		Assert.True(oldBar == null && Application.loadedLevelName == Level);
		Assert.Equal(Plan.PlanType.APPROACH, Plan.GetState());
		// The restarted job shows the briefing again and is not paused.
		Assert.True(Open("BriefingPanel") && !CNR_GameManager.Paused);

		Back();
		Tap(s_tabs["PausePanel"]);
		Tap(s_menu.m_buttons[3]);
		Assert.Equal("Quit this job?", Msg());
		Answer("Button1");
		Assert.Equal("2_Selection", Application.loadedLevelName);
		Assert.Contains(Apmetrix.instance.loggedEvents, e => e.data[0] == "LEVEL_QUIT");
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Reads FPS's private static m_visible field by reflection. GetValue(null) is used because the
	/// field is static.
	/// </summary>
	static bool FpsShown() { return (bool)typeof(FPS).GetField("m_visible", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null); }

	[Fact]
	public void ADebugBuildsPauseMenuUnlocksEveryLevelAndTogglesTheFpsCounter()
	{
		TestWorld.Fresh();
		// Set between Fresh and Title, before the level loads.
		Host.DebugBuild = true;
		TestWorld.Title();
		Open(Level, () =>
		{
			BuildLevel();
			// Two more entries at y -0.5 and -1.5 take the debug captions.
			for (int i = 4; i < 6; i++) s_menu.m_buttons.Add(MenuEntry(s_menu.m_mainButtonHolder, i).gameObject);
			TestWorld.GuiElement("StoreManager").AddComponent<Store>();
		});
		Back();
		Tap(s_tabs["PausePanel"]);
		Assert.Equal(new[] { "Resume", "Restart", "Settings", "Quit", "Unlock all", "FPS counter" }, Labels(s_menu.m_buttons));
		Tap(s_menu.m_buttons[5]);
		Assert.True(FpsShown() && GameObject.Find("FPSCounter") != null);
		Tap(s_menu.m_buttons[5]);
		Assert.False(FpsShown());

		// The job scenes are the build-list entries after the boot scenes.
		string[] jobs = Host.BuildList.Skip(Boot.Scenes.Length).ToArray();
		// At least one job must start locked, so that the unlock check afterwards means something.
		Assert.Contains(jobs, job => MissionManager.Get().GetMissionState(job) == LevelSelection.LevelSelectState.LOCKED);
		Tap(s_menu.m_buttons[4], 1.5f);
		Assert.Equal("2_Selection", Application.loadedLevelName);
		Assert.All(jobs, job => Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, MissionManager.Get().GetMissionState(job)));
		Assert.Empty(Host.Exceptions);
	}

	/// <summary>
	/// Class-name prefix for the Android calls. Sent matches a call string exactly, so the prefix
	/// must match the logged calls.
	/// </summary>
	const string GooglePlay = "com.renraria.fatcity.GooglePlayUnityInterface";
	// the level with the legal screen the menu opens: a support screen with a close button
	static void BuildLegal()
	{
		BuildLevel();
		// One object is both the local and the menu's legal screen. The clone it spawns is later
		// found as "Legal(Clone)".
		GameObject legal = s_menu.m_legalScreen = Host.Asset(TestWorld.GuiElement("Legal"));
		legal.AddComponent<SupportScreenBehavior>();
		// Its close button kills its parent, the legal screen.
		Button<KillParent>(TestWorld.GuiElement("Close", legal, 4, -4), 1f);
	}

	[Fact]
	public void SettingsToggleSoundSignInAndLanguageAreSavedAndReachResetRestoreAndLegal()
	{
		TestWorld.FreshAtTitle();
		Open(Level, () =>
		{
			BuildLegal();
			TestWorld.GuiElement("StoreManager").AddComponent<Store>();
			// The reset popup prefab gets title and message meshes. The test later reads the title
			// and the callback from its clone.
			ResetGame reset = (s_menu.m_restartGamePopup = Host.Asset(TestWorld.GuiElement("ResetGamePopup"))).AddComponent<ResetGame>();
			reset.m_title = TestWorld.GuiText("Title", reset.gameObject);
			reset.m_message = TestWorld.GuiText("Message", reset.gameObject);
			GameObject languages = TestWorld.GuiElement("LanguageSelectionMenu");
			Button<ChangeLanguage>(TestWorld.GuiElement("French", languages, 0, -2)).Language = Language.French;
			// Registered under the path the language entry loads it from; the test finds its clone
			// by name.
			Host.Register("Prefabs/Menus/LanguageSelectionMenu", languages);
		});
		Back();
		Tap(s_tabs["PausePanel"]);
		Tap(s_menu.m_buttons[2]);
		List<GameObject> settings = s_menu.m_settingsButtons;
		Assert.Equal(new[] { "Reset game", "Restore purchases", "Sign in", "Legal", "Music: on", "Sound: on", "Back", "Language" }, Labels(settings));
		// The language entry sits one unit to the right.
		Assert.Equal(1f, settings[7].transform.localPosition.x);

		Tap(settings[4]);
		Tap(settings[5]);
		// Each toggle flips its own caption and the matching mute in the audio manager.
		Assert.Equal("Music: off Sound: off", Label(settings[4]) + " " + Label(settings[5]));
		Assert.True(GameManager.Instance.m_audioMng.IsMusicMuted() && GameManager.Instance.m_audioMng.IsSFXMuted());

		// Signing in sends the SignIn call. After the answer reports signed in, reopening settings
		// shows "Sign out".
		Tap(settings[2]);
		Sent(GooglePlay + ".SignIn()");
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		// Back leaves settings for the main list, whose first entry reads Resume.
		Back();
		Assert.Equal("Resume", Label(s_menu.m_buttons[0]));
		Tap(s_menu.m_buttons[2]);
		Assert.Equal("Sign out", Label(settings[2]));

		int bucks = InventoryManager.Get().GetFatBucks();
		Tap(settings[1]);
		// Restore purchases shows no popup and leaves the balance unchanged.
		Assert.True(TestWorld.Popup() == null && bucks == InventoryManager.Get().GetFatBucks());

		Tap(settings[7]);
		// Choosing French closes the language menu and retranslates the entry's caption.
		Tap(GameObject.Find("LanguageSelectionMenu(Clone)").transform.Find("French").gameObject);
		Assert.Null(GameObject.Find("LanguageSelectionMenu(Clone)"));
		Assert.Equal("Langue", Label(settings[7]));

		Tap(settings[3]);
		Assert.NotNull(GameObject.Find("Legal(Clone)"));
		Tap(settings[0]);
		ResetGame popup = GameObject.Find("ResetGamePopup(Clone)").GetComponent<ResetGame>();
		Assert.Equal("Remise a zero", popup.m_title.text);
		// The cast turns the method group into a delegate. Delegate equality then compares both
		// the target menu and the method.
		Assert.Equal((ResetGame.ResetCallback)s_menu.CompleteResetGame, popup.m_resetCallback);
		Assert.Empty(Host.Exceptions);

		// The Back entry, then a restart. Mute and language must survive the restart.
		Tap(settings[6]);
		TestWorld.Restart();
		Assert.True(GameManager.Instance.m_audioMng.IsMusicMuted() && GameManager.Instance.m_audioMng.IsSFXMuted());
		Assert.Equal("french", StringTranslator.currentLanguage);
	}

	// The older pause HUD: world-space buttons tagged PAUSE_MENU, read by the play input manager.
	static GameObject Slides(GameObject go, params string[] clips)
	{
		// Each named clip lasts 0.5 s. Played counts a clip as started once its time is past 0.
		Animation anim = go.AddComponent<Animation>();
		foreach (string clip in clips) anim.AddClip(new AnimationClip { name = clip, length = 0.5f }, clip);
		return go;
	}
	static GameObject PauseButtonAt(PauseButton.PauseType type, GameObject parent, float y, string name = null)
	{
		// Placed at x 7 in the world layer and tagged PAUSE_MENU. The pause type decides what a
		// click does.
		GameObject b = TestWorld.SceneObject(name ?? type.ToString(), parent, 7, y, 0, DefaultLayer);
		b.tag = "PAUSE_MENU";
		b.AddComponent<BoxCollider>();
		b.AddComponent<PauseButton>().pauseType = type;
		return b;
	}
	static void Click(GameObject go)
	{
		// The mouse is moved over the object before tapping it.
		Host.MouseMove(Host.ScreenPoint(go));
		Tap(go, 1f);
	}
	static bool Played(GameObject go, string clip) { return go.animation[clip].time > 0f; }

	[Fact]
	public void OlderPauseButtonsPauseBriefResumeRestartAndExit()
	{
		TestWorld.FreshAtTitle();
		Dictionary<string, GameObject> hud = new Dictionary<string, GameObject>();
		Open(Level, () =>
		{
			Cam("Main Camera", DefaultLayer).tag = "MainCamera";
			GameObject gamePlay = TestWorld.SceneObject("GamePlay", null, 0, 0, 0, DefaultLayer);
			gamePlay.tag = "MGMT";
			gamePlay.AddComponent<CNR_GameManager>();
			gamePlay.AddComponent<CNR_InputManager>();
			// The icon pauses the game; the menu slides in with the other four buttons.
			hud["Icon"] = Slides(PauseButtonAt(PauseButton.PauseType.PAUSE, null, 4, "PauseIcon"), "PauseIcon_Slide_In", "PauseIcon_Slide_Out");
			GameObject menu = hud["Menu"] = Slides(TestWorld.SceneObject("PauseMenu", null, -7, 0, 0, DefaultLayer), "PauseMenu_Slide_In", "PauseMenu_Slide_Out");
			hud["Brief"] = Slides(TestWorld.SceneObject("BriefingPanel", null, 0, 0, 0, DefaultLayer), "SlideIn", "SlideOut");
			float y = 3f;
			// The buttons stack at y 1.5, 0, -1.5 and -3, since y drops by 1.5 before each is
			// placed.
			foreach (PauseButton.PauseType t in new[] { PauseButton.PauseType.RESUME, PauseButton.PauseType.BRIEF, PauseButton.PauseType.RESTART, PauseButton.PauseType.EXIT })
				hud[t.ToString()] = PauseButtonAt(t, menu, y -= 1.5f);
		});
		Click(hud["Icon"]);
		// Pausing slides the menu in and the icon out.
		Assert.True(CNR_GameManager.Paused && Played(hud["Menu"], "PauseMenu_Slide_In") && Played(hud["Icon"], "PauseIcon_Slide_Out"));
		Click(hud["BRIEF"]);
		Assert.True(Played(hud["Brief"], "SlideIn"));
		Click(hud["RESUME"]);
		// Resuming also slides out the briefing that BRIEF opened, and brings the icon back.
		Assert.True(!CNR_GameManager.Paused && Played(hud["Brief"], "SlideOut") && Played(hud["Icon"], "PauseIcon_Slide_In"));

		GameObject oldMenu = hud["Menu"];
		Click(hud["Icon"]);
		Click(hud["RESTART"]);
		// The extra second lets the restart load the scene again. The hud dictionary then holds
		// objects rebuilt by the scene builder.
		Host.Run(1f);
		Assert.True(oldMenu == null && Application.loadedLevelName == Level && !CNR_GameManager.Paused);
		Click(hud["Icon"]);
		Click(hud["EXIT"]);
		Host.Run(1f);
		// EXIT returns to the title and sends a reset of the achievements.
		Assert.Equal("0_Title", Application.loadedLevelName);
		Sent(GooglePlay + ".ResetAchievements()");
		Assert.Empty(Host.Exceptions);
	}

	// ---- tutorial
	static TutorialTip Tip(string name, string text, string learn, params GameObject[] focus)
	{
		// Each tip is a child of the tutorial at y 2. Tips are added to tipList in call order,
		// which sets the order they show in.
		GameObject tip = TestWorld.GuiElement(name, s_tutorial.gameObject, 0, 2);
		TutorialTip script = tip.AddComponent<TutorialTip>();
		script.focusObjects = new List<GameObject>(focus);
		// Line and circle are off so that only the cursor and text are checked.
		script.showLine = script.showCircle = false;
		script.learnEvent = learn;
		// TranslateText on the mesh swaps the key for its translation.
		TextMesh mesh = TestWorld.GuiText("TipText", TestWorld.GuiElement("TipContent", tip));
		mesh.text = text;
		mesh.gameObject.AddComponent<TranslateText>();
		s_tutorial.tipList.Add(script);
		return script;
	}
	static TutorialTip PopupTip(GameObject focus)
	{
		TutorialTip tip = Tip("TipPopup", "", null, focus);
		tip.isPopup = true;
		tip.popupTitle = "TIP_TITLE";
		tip.PopupMessage = "TIP_PATHING";
		return tip;
	}
	static bool Shows(int tip) { return s_tutorial.tipList[tip].gameObject.activeSelf; }
	static GameObject EventButton(string name, string eventName, float x, GameObject parent)
	{
		GameObject b = TestWorld.GuiElement(name, parent, x);
		Button<SendTutorialEvent>(b, 1f).eventName = eventName;
		return b;
	}
	static string Clip()
	{
		// The name of the clip the hand's Animation holds, or null if it holds none.
		AnimationClip clip = s_tutorial.defaultCursor.GetComponentInChildren<Animation>().clip;
		return clip == null ? null : clip.name;
	}
	static void BuildTutorial()
	{
		BuildLevel();
		GameObject root = TestWorld.GuiElement("Tutorial");
		// The tutorial root is tagged TUTORIAL. Its cursor has move, wait and stop clips and a
		// hand mesh whose Animation the cursor drives.
		root.tag = "TUTORIAL";
		s_tutorial = root.AddComponent<TutorialManager>();
		GameObject cursor = TestWorld.GuiElement("Cursor", root);
		CursorBehavior hand = cursor.AddComponent<CursorBehavior>();
		hand.m_moveClip = new AnimationClip { name = "Move" };
		hand.m_waitClip = new AnimationClip { name = "Wait" };
		hand.m_stopClip = new AnimationClip { name = "Stop" };
		GameObject handMesh = TestWorld.GuiMesh("Hand", cursor);
		handMesh.AddComponent<Animation>();
		s_tutorial.defaultCursor = cursor;
	}

	[Fact]
	public void TutorialStartsWithThePlanAndItsCursorLeadsThroughTipsUntilCompletionIsRecorded()
	{
		TestWorld.FreshAtTitle();
		GameObject go = null, crew1 = null, crew2 = null;
		Open(Level, () =>
		{
			BuildTutorial();
			go = EventButton("GoButton", "TappedGo", 0, s_guiBar);
			crew1 = TestWorld.GuiElement("Crew1", null, -6, 3);
			crew2 = TestWorld.GuiElement("Crew2", null, 6, 3);
			Tip("TipGo", "TIP_GO", "TappedGo", go);
			Tip("TipCrew", "TIP_PATHING", null, crew1, crew2).cycleMode = TutorialTip.CycleMode.ONCE;
			PopupTip(go);
			TestWorld.GuiElement("Finger").AddComponent<ReplaceTutorialFinger>();
		});
		// ReplaceTutorialFinger leaves no Finger object once the scene has run.
		Assert.Null(GameObject.Find("Finger"));
		GameObject first = s_tutorial.tipList[0].gameObject;
		// The tips wait for the briefing to close.
		Assert.False(first.activeInHierarchy);
		Back();
		Assert.True(first.activeInHierarchy);
		Assert.Equal("Tap GO to start the heist.", TestWorld.Text(first, "TipContent/TipText"));
		// The first tip puts the cursor on its focus, the GO button, and plays Wait.
		Assert.Equal(go.transform.position, s_tutorial.defaultCursor.transform.position);
		Assert.Equal("Wait", Clip());

		// The tap fires TappedGo, the first tip's learn event, which moves the tutorial on to the
		// crew tip.
		Tap(go, 0.1f);
		Assert.True(!Shows(0) && Shows(1));
		foreach (GameObject crew in new[] { crew1, crew2 })
		{
			// With two focus objects, the cursor stops within one unit of each in turn.
			// sqrMagnitude < 1 means a distance under 1. It moves on after each stop.
			Assert.True(Host.RunUntil(() => Clip() == "Stop", 5f));
			Assert.True((s_tutorial.defaultCursor.transform.position - crew.transform.position).sqrMagnitude < 1f);
			Assert.True(Host.RunUntil(() => Clip() == "Move", 5f));
		}

		// After the single cycle of the crew tip, the popup tip appears with the translated title
		// and message.
		Assert.True(Host.RunUntil(() => TestWorld.Popup() != null, 5f));
		Assert.Equal("Tip", TestWorld.Text(TestWorld.Popup(), "Title"));
		Assert.Equal(StringTranslator.GetString("TIP_PATHING"), Msg());
		Assert.False(MissionManager.Get().GetTutorialCompleted(Level));
		Tap(TestWorld.Popup().transform.Find("SingleButton").gameObject);
		// Dismissing the last tip records the tutorial as completed and hides the cursor.
		Assert.True(MissionManager.Get().GetTutorialCompleted(Level));
		Assert.False(s_tutorial.defaultCursor.activeSelf || Shows(2));
		Assert.Empty(Host.Exceptions);
	}

	// ---- notifications and popups
	static GameObject Notice(string name)
	{
		GameObject n = TestWorld.GuiElement(name);
		n.AddComponent<NotificationBehavior>();
		// The message shows the notice's own name, so each notice can be told apart by its text.
		TestWorld.GuiText("Message", n).text = name;
		Button<KillParent>(TestWorld.GuiElement("SingleButton", n, 0, -1));
		return n;
	}
	/// <summary>
	/// Null and inactive notices both count as not shown. A shown notice also has its Message child
	/// active.
	/// </summary>
	static bool Shown(GameObject notice) { return notice != null && notice.activeInHierarchy && notice.transform.Find("Message").gameObject.activeSelf; }

	[Fact]
	public void NoticesQueueAfterTheLoadingScreenOneAtATimeAndHidePopupsWhileShown()
	{
		TestWorld.FreshAtTitle();
		GameObject play = null;
		GameObject[] notices = new GameObject[3];
		Open("2_Selection", () => Button<LoadLevel>(play = TestWorld.GuiElement("Play")).m_nextLevel = Level);
		// Set after the selection scene is built, so the next scene loaded gets three notices.
		Host.SceneBuilder = name => { Boot.BuildScene(name); for (int i = 0; i < 3; i++) notices[i] = Notice("Notice" + i); };
		Tap(play, 0.3f);
		Assert.Equal(Level, Application.loadedLevelName);
		// The level has loaded but the loading screen is still up, and no notice shows yet.
		Assert.False(LoadingScreen.Get().IsLoadingScreenHidden());
		Assert.False(Shown(notices[0]) || Shown(notices[1]) || Shown(notices[2]));
		// The back key raises the quit popup. It is kept to check how notices hide and restore it.
		Back();
		GameObject popup = TestWorld.Popup();
		Assert.Equal("Quit this job?", TestWorld.Text(popup, "Message"));

		Host.Run(1f);
		Assert.True(LoadingScreen.Get().IsLoadingScreenHidden() && Shown(notices[0]));
		// While a notice shows, the popup is hidden and the camera is locked.
		Assert.False(popup.activeSelf || CameraSystem.CameraMovementEnabled);
		GameObject urgent = Notice("Urgent");
		// DisplayImmediately still waits behind a notice that is already showing.
		urgent.GetComponent<NotificationBehavior>().DisplayImmediately = true;
		Host.Run(0.5f);
		Assert.True(Shown(notices[0]) && !Shown(urgent));

		// Each dismissal shows exactly the next one, in creation order, with the urgent one last.
		GameObject[] order = { notices[1], notices[2], urgent };
		foreach (GameObject next in order)
		{
			Tap(GameObject.Find("SingleButton"));
			Assert.True(Shown(next));
			foreach (GameObject other in order) Assert.True(other == next || !Shown(other));
			Assert.False(popup.activeSelf);
		}
		Tap(GameObject.Find("SingleButton"));
		// Once the last notice goes, the hidden popup comes back.
		Assert.True(popup.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ANoticeShownWhenTheOneBeforeItGoesKeepsTheCameraLockedPastAHintPopup()
	{
		TestWorld.FreshAtTitle();
		// Built on the title screen without loading a job.
		GameObject first = Notice("First");
		first.GetComponent<NotificationBehavior>().DisplayImmediately = true;
		GameObject second = Notice("Second");
		Host.Run(0.5f);
		Assert.True(Shown(first) && !Shown(second) && !CameraSystem.CameraMovementEnabled);
		Tap(first.transform.Find("SingleButton").gameObject);
		Assert.True(Shown(second));
		// Hints are taken from another job's optional items.
		MissionManager.Get().SetHintItems(MissionManager.Get().GetOptionalItems("Generic_Cops_SquareAndAlleys"));
		MissionManager.Get().CreateHintPopup(); // as a level start offers after repeated busts
		Tap(TestWorld.Popup().transform.Find("Button1").gameObject); // no thanks
		Assert.Null(TestWorld.Popup());
		// Dismissing the hint popup neither hides the second notice nor unlocks the camera.
		Assert.True(Shown(second));
		Assert.False(CameraSystem.CameraMovementEnabled);
		Assert.Empty(Host.Exceptions);
	}

	// ---- cinematics
	static TypewriteText s_typewriter;
	static string Line() { return s_typewriter.GetComponent<TextMesh>().text; }
	/// <summary>
	/// A full press and release at the screen origin.
	/// </summary>
	static void Click() { Host.MouseDown(Vector3.zero); Host.MouseUp(Vector3.zero); }
	static void Press(string button)
	{
		// Held for exactly one step, then released, then 0.6 s is run.
		Host.PressButton(button, true);
		Host.Step();
		Host.PressButton(button, false);
		Host.Run(0.6f);
	}

	[Fact]
	public void OpeningTypesItsLinesUntilTheStartAndTheConclusionClearsItsFlagOnTheWayToTheNextJob()
	{
		TestWorld.Fresh();
		// Registered during Build, before the title loads.
		Host.Build(() => TestWorld.RegisterSoundPrefab("sx_complete_text")); // the typing sound
		TestWorld.Title();
		GameObject next = null;
		Host.SceneBuilder = name =>
		{
			Boot.BuildScene(name);
			// The job scene gets a "2_Next" LoadLevel set to go on to the next mission. Every
			// scene ending in _Cinematic gets a virtual controller, a typewriter line and the
			// matching cinematic.
			if (name == Level) Button<LoadLevel>(next = TestWorld.GuiElement("2_Next")).m_goToNextMission = true;
			if (!name.EndsWith("_Cinematic")) return;
			TestWorld.GuiElement("VirtualController").AddComponent<VirtualController>();
			s_typewriter = TestWorld.GuiText("Line", null).gameObject.AddComponent<TypewriteText>();
			if (name == "Opening_Cinematic") TestWorld.GuiElement("Cinematic").AddComponent<OpeningCinematic>().m_typewriteText = s_typewriter;
			else TestWorld.GuiElement("Cinematic").AddComponent<ConclusionCinematic>().m_typewriteText = s_typewriter;
		};
		Tap(GameObject.Find("LoadLevel"), 0.3f);
		Assert.Equal("Opening_Cinematic", Application.loadedLevelName);
		string typed = Line();
		// After the load, the first line is only partly typed: longer than 0 but shorter than its
		// 16 characters.
		Assert.True(typed.Length > 0 && typed.Length < 16 && "The city sleeps.".StartsWith(typed));
		// A click finishes the line at once.
		Click();
		Assert.Equal("The city sleeps.", Line());
		// Circle starts typing the next line. The cinematic then ends in 1_Start and clears the
		// opening flag.
		Press("Circle");
		typed = Line();
		Assert.True(typed.Length > 0 && "Time for one more job.".StartsWith(typed));
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "1_Start", 8f));
		Assert.False(GameManager.Instance.m_showOpening);

		Host.LoadScene(Level);
		// This job is marked completed and the named one unlocked, before completing the game.
		MissionManager.Get().SetMissionState(Level, LevelSelection.LevelSelectState.COMPLETED_0);
		MissionManager.Get().SetMissionState("Generic_Cops_SquareAndAlleys", LevelSelection.LevelSelectState.UNLOCKED);
		GameManager.OnCompletedGame();
		next.GetComponent<LoadLevel>().SetNextLevel("Conclusion_Cinematic");
		Tap(next);
		Assert.Equal("Conclusion_Cinematic", Application.loadedLevelName);
		// The first click finishes the line, and the conclusion flag stays set until the second
		// click.
		Click();
		Assert.Equal("The whole city is yours.", Line());
		Assert.True(GameManager.ShouldShowConclusion());
		Click();
		Host.Run(1f);
		Assert.Equal("Generic_Cops_SquareAndAlleys", Application.loadedLevelName);
		Assert.False(GameManager.ShouldShowConclusion());
		// The cleared flag must also be in the saved data.
		Assert.False(TestWorld.SavedData()["GameManager"]["showConclusion"].AsBool);
		Assert.Empty(Host.Exceptions);
	}

	// ---- gamepad
	static void Stick(float y)
	{
		// The stick is held for 0.6 s, then released with one more step.
		Host.SetAxis("RightVertical", y);
		Host.Run(0.6f);
		Host.SetAxis("RightVertical", 0f);
		Host.Step();
	}
	[Fact]
	public void GamepadStickAndCrossMoveThroughTheTabs()
	{
		TestWorld.FreshAtTitle();
		Open(Level, () =>
		{
			BuildLevel();
			TestWorld.GuiElement("VirtualController").AddComponent<VirtualController>();
			// The navigator moves through the tabs in the order Store, Accomplice, Pause.
			TestWorld.GuiElement("TabNavigator").AddComponent<TabNavigator>().m_gameMenuItems = new[] { s_tabs["StorePanel"], s_tabs["AccomplicePanel"], s_tabs["PausePanel"] };
		});
		Back();
		// Down moves from the store tab to the accomplice tab, and up moves back.
		Stick(-1f);
		Assert.True(Open("AccomplicePanel"));
		Stick(1f);
		Assert.True(Open("StorePanel"));
		// Cross on the selected store tab closes its open panel.
		Press("Cross");
		Assert.False(PanelManager.IsPanelOpen("StorePanel"));
		Assert.Empty(Host.Exceptions);
	}

	// ---- achievements, ads and analytics
	const string Flurry = "FlurryPlugin.FlurryPlugin";
	static Dictionary<string, GameObject> AdScene(string level)
	{
		// Fetch, Show and Banner sit at x -4, 0 and 4. The banner's anchor sits at y -4 under
		// FrameBottom.
		Dictionary<string, GameObject> ads = new Dictionary<string, GameObject>();
		Open(level, () =>
		{
			Button<FetchAd>(ads["Fetch"] = TestWorld.GuiElement("Fetch", null, -4));
			Button<ShowAd>(ads["Show"] = TestWorld.GuiElement("Show"));
			Button<ShowBannerAd>(ads["Banner"] = TestWorld.GuiElement("ShowBanner", null, 4));
			TestWorld.GuiElement("BannerAdPosition", TestWorld.GuiElement("FrameBottom"), 0, -4);
		});
		// The banner clone is found after the scene has run.
		ads["Ad"] = GameObject.Find("BannerAd(Clone)");
		return ads;
	}
	static void Sent(string call) { Assert.Contains(call, Host.AndroidCalls); }
	/// <summary>
	/// Counts the calls containing part, so one prefix can cover several calls.
	/// </summary>
	static int Calls(string part) { return Host.AndroidCalls.FindAll(c => c.Contains(part)).Count; }

	[Fact]
	public void AchievementsReachGooglePlayOnceSignedInAndAdsAreFetchedShownAndBannered()
	{
		TestWorld.FreshAtTitle();
		// Slow motion without sign-in sends nothing. Once signed in, the same slow motion sends
		// one increment.
		TimeExtensions.SetTimeScale(0.2f, 1f); // a robber's slow motion, as Robber starts it
		Host.Run(1.5f);
		Assert.Equal(0, Calls("Achievement"));
		Host.AndroidAnswers[GooglePlay + ".signedIn"] = true;
		TimeExtensions.SetTimeScale(0.2f, 1f);
		Host.Run(1.5f);
		Sent(GooglePlay + ".IncrementAchievement(ACHIEVEMENT_ID_Matrix,1)");

		Dictionary<string, GameObject> ads = AdScene("Generic_Cop_FollowPath");
		Tap(ads["Fetch"]);
		Sent(Flurry + ".FetchAdForSpace(SuccessScreenFullAd,False,True)");
		Tap(ads["Show"]);
		// Exactly one interstitial is shown per tap.
		Assert.Equal(1, Calls(".DisplayInterstitialAd(SuccessScreenFullAd)"));
		GameObject adManager = GameObject.Find("AdManager");
		// Showing an ad mutes the listener, and closing it brings the volume back to 1.
		adManager.SendMessage("OnShowAd"); // the plug-in's notices
		Assert.Equal(0f, AudioListener.volume);
		adManager.SendMessage("OnClosedAd");
		Assert.Equal(1f, AudioListener.volume);

		Tap(ads["Banner"]);
		Sent(Flurry + ".FetchAdForSpace(BannerBottom,False,True)");
		// A banner is fetched but not displayed until the plug-in reports it is ready. It then
		// moves to the anchor at (0, -4, 0).
		Assert.Equal(0, Calls("DisplayAdForSpace"));
		Host.AndroidAnswers[Flurry + ".AdReadyForSpace"] = true;
		Host.Run(0.2f);
		Sent(Flurry + ".DisplayAdForSpace(BannerBottom)");
		Assert.Equal(new Vector3(0, -4, 0), ads["Ad"].transform.position);
		Assert.Empty(Host.Exceptions);
	}

	// ---- rules
	[Fact]
	public void AdsWaitForALaterJobAndThreeMinutesAfterTheLastOneClosed()
	{
		TestWorld.FreshAtTitle();
		Tap(AdScene(Level)["Show"]);
		// No interstitial shows in the tutorial job.
		Assert.Equal(0, Calls("DisplayInterstitialAd"));
		Dictionary<string, GameObject> ads = AdScene("Generic_Cop_FollowPath");
		Tap(ads["Show"]);
		Assert.Equal(1, Calls("DisplayInterstitialAd"));
		GameObject.Find("AdManager").SendMessage("OnClosedAd");
		// The cooldown runs from when the last ad closed. At 179 s the next show is refused; 2 s
		// later (181 s) it goes through.
		Host.Step(179f);
		Tap(ads["Show"]);
		Assert.Equal(1, Calls("DisplayInterstitialAd"));
		Host.Step(2f);
		Tap(ads["Show"]);
		Assert.Equal(2, Calls("DisplayInterstitialAd"));
	}

	[Fact]
	public void BackKeyAnswersOnlyTheNewestContext()
	{
		TestWorld.FreshAtTitle();
		Open(Level, BuildLegal);
		// The first back key closes the briefing and raises no popup.
		Back();
		Assert.False(PanelManager.IsPanelOpen("BriefingPanel"));
		Assert.Null(TestWorld.Popup());
		Tap(s_tabs["PausePanel"]);
		Tap(s_menu.m_buttons[2]);
		Tap(s_menu.m_settingsButtons[3]);
		// With the legal screen on top, the back key leaves the settings list, the pause panel and
		// the popup state as they were. The legal screen stays until its own button closes it.
		Back();
		Assert.True(s_menu.m_settingsButtonHolder.activeSelf && Open("PausePanel") && TestWorld.Popup() == null);
		Tap(GameObject.Find("Legal(Clone)").transform.Find("Close").gameObject);
		// Back from settings returns to the main list. The next Back closes the pause panel and
		// unpauses.
		Back();
		Assert.True(s_menu.m_mainButtonHolder.activeSelf && Open("PausePanel"));
		Back();
		Assert.False(PanelManager.IsPanelOpen("PausePanel") || CNR_GameManager.Paused);
		Assert.Null(TestWorld.Popup());
		// Two back keys still leave exactly one popup. Button2 dismisses it.
		Back();
		Back();
		Assert.Single(Object.FindObjectsOfType<Popup>());
		Answer("Button2");
		Assert.Null(TestWorld.Popup());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void PopupsShowOneAtATimeTheNextWaitingHidden()
	{
		TestWorld.FreshAtTitle();
		Open(Level, () =>
		{
			BuildTutorial();
			// This tip disappears after its time of 1 s, and the popup tip comes next.
			Tip("TipWait", "TIP_GO", null, s_guiBar).maxTime = 1f;
			PopupTip(s_guiBar);
		});
		Back();
		Back();
		// By now the tip has timed out while the quit popup is up. The tip popup waits hidden
		// rather than showing beside it.
		Host.Run(1.5f);
		Assert.False(Shows(0));
		Assert.Single(Object.FindObjectsOfType<Popup>());
		Assert.Equal("Quit this job?", Msg());
		Answer("Button2");
		Assert.Single(Object.FindObjectsOfType<Popup>());
		Assert.Equal("Tip", TestWorld.Text(TestWorld.Popup(), "Title"));
		Answer("SingleButton");
		Assert.Null(TestWorld.Popup());
		Assert.True(MissionManager.Get().GetTutorialCompleted(Level));
	}

	[Fact]
	public void TipsFollowTheirOrderAnEventSkipsAheadButNeverBack()
	{
		TestWorld.FreshAtTitle();
		GameObject[] buttons = new GameObject[3];
		Open(Level, () =>
		{
			BuildTutorial();
			GameObject events = TestWorld.GuiElement("Events", null, 0, 2);
			for (int i = 0; i < 3; i++)
			{
				string name = "Event" + i;
				buttons[i] = EventButton(name, name, 2f * i - 2f, events);
				Tip("Tip" + i, "TIP_GO", name, buttons[i]);
			}
		});
		// Event2 is tapped while the briefing is open, before any tip is shown. The first tip
		// still shows once the briefing closes.
		Tap(buttons[2]);
		Back();
		Assert.True(Shows(0));
		// Event1, the second tip's event, skips past the second tip to the third.
		Tap(buttons[1]);
		Assert.True(Shows(2) && !Shows(0) && !Shows(1));
		// An earlier tip's event does not send the tutorial back.
		Tap(buttons[0]);
		Assert.True(Shows(2));
		Assert.False(MissionManager.Get().GetTutorialCompleted(Level));
		// The last tip's event ends the tutorial and records it as completed.
		Tap(buttons[2]);
		Assert.False(Shows(2) || s_tutorial.defaultCursor.activeSelf);
		Assert.True(MissionManager.Get().GetTutorialCompleted(Level));
		Assert.Empty(Host.Exceptions);
	}
}
