// Save, load, reset progress and change language, driven through the objects the title and city map
// scenes hold (pause menu with its reset popup and language menu, borough content, translated labels).
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;
using Xunit;

/// <summary>
/// The tests share static managers (missions, inventory, game, translator) and the two static
/// fields below. Every test therefore begins with Start(true), which goes through TestWorld.Fresh
/// before building the title.
/// </summary>
public class SaveTests
{
	/// <summary>
	/// Each helper calls the manager's Get or the static lookup on every use, so after a restart it
	/// reads the reloaded state rather than an object kept from before.
	/// </summary>
	static LevelSelection.LevelSelectState State(string mission) { return MissionManager.Get().GetMissionState(mission); }
	static Store.StoreItem Item(string name) { return Store.GetItemWithName(name); }
	static RobberInfo Hacker() { return InventoryManager.Get().GetRobberInfo("HACKER_NAME"); }

	// A start of the program with the assets the title loads (item and sound prefabs), and the city map scene.
	static void Start(bool fresh)
	{
		// Start(true) starts from TestWorld.Fresh. Start(false) goes through
		// TestWorld.Restart(false), which the tests use for the second start that must read back
		// what SaveManager.Save or a reset wrote.
		if (fresh) TestWorld.Fresh(); else TestWorld.Restart(false);
		Host.Build(() =>
		{
			// The SafeTool prefab and the mx_theme sound are the ones the asserts later read
			// through Item("SafeTool") and GetAudioSource("mx_theme").
			TestWorld.RegisterItemPrefab("SafeTool");
			foreach (string sound in new[] { "mx_theme", "sx_complete_text" }) TestWorld.RegisterSoundPrefab(sound);
		});
		// This is set before TestWorld.Title, so every later scene load is built by CityMap.
		Host.SceneBuilder = CityMap;
		TestWorld.Title();
	}

	// Progress a player would have: missions, fat bucks, an item, a hired and jailed accomplice, an achievement.
	static void Play()
	{
		MissionManager.Get().SetMissionState("Tutorial_Pathing", LevelSelection.LevelSelectState.COMPLETED_2);
		MissionManager.Get().SetMissionState("Generic_Cops_SquareAndAlleys", LevelSelection.LevelSelectState.UNLOCKED);
		InventoryManager.Get().GiveFatBucks(250);
		Store.UnlockItem("SafeTool", true, null);
		Store.SetItemCount("SafeTool", 4);
		InventoryManager.Get().UnlockAccomplice("HACKER_NAME");
		// The save test expects the remaining arrest time to be between 590 and 600 after a save
		// and restart. At most ten seconds may pass between the arrest and the check.
		Hacker().Arrest(600f);
		// Later checks compare only the first entry of SaveFailRecord as a string: this value
		// after a save or partial load, and "0" after a reset.
		CNR_GameManager.LoadFailRecord(JSONNode.Parse("[268435456]"));
		// The same call is expected to return false again after a reset.
		Assert.False(AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.LevelOne));
		// Together with OnCompletedGame, this leaves ShouldShowConclusion true. A reload must keep
		// that, and a reset must clear it.
		GameManager.Instance.m_showOpening = false;
		GameManager.OnCompletedGame();
	}

	/// <summary>
	/// Checks every value Play changes except the fail record, the conclusion and the achievement,
	/// which the reset test checks on their own.
	/// </summary>
	static void AssertFirstRun()
	{
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, State("Tutorial_Pathing"));
		Assert.Equal(LevelSelection.LevelSelectState.LOCKED, State("Generic_Cops_SquareAndAlleys"));
		Assert.Equal(0, InventoryManager.Get().GetFatBucks());
		Assert.True(Item("SafeTool").m_isLocked);
		Assert.Equal(0, Item("SafeTool").count);
		Assert.False(Hacker().IsUnlocked());
		Assert.False(Hacker().IsArrested);
		Assert.True(GameManager.Instance.m_showOpening);
	}

	// ---- the city map scene: pause menu, borough content, labels
	static GameObject Gui(string name, Transform parent, float x, float y)
	{
		GameObject go = new GameObject(name);
		go.layer = LayerMask.NameToLayer("GUI");
		go.transform.parent = parent;
		// Position is set after parenting, so x and y are world coordinates. The object takes its
		// parent's depth, or z 0 when it has no parent.
		go.transform.position = new Vector3(x, y, parent != null ? parent.position.z : 0f);
		return go;
	}
	static TextMesh Label(string name, Transform parent, string text)
	{
		TextMesh mesh = Gui(name, parent, parent != null ? parent.position.x : 0f, 0f).AddComponent<TextMesh>();
		mesh.text = text;
		return mesh;
	}
	/// <summary>
	/// Buttons stack downward from y 3.5, one unit apart. With 8 buttons, Button0 sits at 3.5 and
	/// Button7 at -3.5. The names "Button"+i are the ones the tap paths use, and the Text labels
	/// start empty for the Menu to fill.
	/// </summary>
	static List<GameObject> MenuButtons(Transform holder, int count, float x)
	{
		List<GameObject> buttons = new List<GameObject>();
		for (int i = 0; i < count; i++)
		{
			GameObject go = Gui("Button" + i, holder, x, 3.5f - i);
			MenuButton button = go.AddComponent<MenuButton>();
			button.m_text = Label("Text", go.transform, "");
			button.m_longStringText = Label("LongText", go.transform, "");
			TestWorld.Tappable(go, button);
			buttons.Add(go);
		}
		return buttons;
	}

	/// <summary>
	/// CityMap reads this when it builds the scene. Only one test sets it to false, and it restores
	/// the value in a finally block.
	/// </summary>
	static bool s_withResetPopup = true;
	/// <summary>
	/// Holds the borough panel from the latest city map build, so OpenCityMap can call DoAction on
	/// it.
	/// </summary>
	static SetBoroughContent s_content;

	static void CityMap(string scene)
	{
		Boot.BuildScene(scene);
		// Every scene is built by Boot.BuildScene. Only 2_Selection gets the objects below.
		if (scene != "2_Selection") return;

		// The popup is registered as an asset and found later as "ResetGamePopup(Clone)", Unity's
		// name for an instantiated copy. z -1 puts it in front of the scene.
		GameObject popup = Host.Asset(Gui("ResetGamePopup", null, 4f, 0f));
		popup.transform.position = new Vector3(4f, 0f, -1f);
		ResetGame reset = popup.AddComponent<ResetGame>();
		reset.m_title = Label("Title", popup.transform, "RESET_GAME_TITLE");
		reset.m_message = Label("Message", popup.transform, "RESET_GAME_MESSAGE");
		string[] names = { "Left", "Middle", "Right" };
		for (int i = 0; i < names.Length; i++)
		{
			// The buttons are Left, Middle and Right at x 2, 4 and 6, with m_index 0, 1 and 2.
			// ButtonFor maps the code words shown in the message to these names.
			GameObject b = Gui(names[i], popup.transform, 2f + 2f * i, -3f);
			b.AddComponent<MeshRenderer>();
			ResetGameItem item = b.AddComponent<ResetGameItem>();
			item.m_index = i;
			TestWorld.Tappable(b, item);
		}

		GameObject languages = Gui("LanguageSelectionMenu", null, 5f, 0f);
		languages.transform.position = new Vector3(5f, 0f, -1f);
		foreach (Language language in new[] { Language.English, Language.French })
		{
			// English sits at y 1 and French at y -1. Settings Button7 opens a clone of this menu
			// from the registered resource path.
			GameObject b = Gui(language.ToString(), languages.transform, 5f, language == Language.English ? 1f : -1f);
			ChangeLanguage change = b.AddComponent<ChangeLanguage>();
			change.Language = language;
			TestWorld.Tappable(b, change);
		}
		Host.Register("Prefabs/Menus/LanguageSelectionMenu", languages);

		// PauseMenu/PauseContent/MainButtons and SettingsButtons match the tap paths. In the
		// tests, main Button1 shows the settings, settings Button0 resets, Button6 saves and
		// Button7 opens the language menu.
		GameObject pause = new GameObject("PauseMenu");
		GameObject content = new GameObject("PauseContent");
		content.transform.parent = pause.transform;
		Menu menu = content.AddComponent<Menu>();
		menu.m_mainButtonHolder = Gui("MainButtons", content.transform, -6f, 0f);
		menu.m_settingsButtonHolder = Gui("SettingsButtons", content.transform, -3f, 0f);
		menu.m_buttons = MenuButtons(menu.m_mainButtonHolder.transform, 4, -6f);
		menu.m_settingsButtons = MenuButtons(menu.m_settingsButtonHolder.transform, 8, -3f);
		// Without a popup, tapping reset goes straight to the title with progress wiped.
		menu.m_restartGamePopup = s_withResetPopup ? popup : null;

		new GameObject("StorePanel").AddComponent<Store>();
		TestWorld.ForegroundCamera(0);
		PanelManager panels = new GameObject("PanelManager").AddComponent<PanelManager>();
		panels.m_panels = new List<GameObject>();
		panels.m_tabHolder = new GameObject("Tabs");

		// On a first run, the Tutorial_Pathing borough shows "1 / 1 jobs unlocked".
		GameObject map = TestWorld.BoroughMap("Tutorial_Pathing").gameObject;

		GameObject panel = Gui("BoroughContent", null, 6f, 4f);
		SetBoroughContent boroughContent = s_content = panel.AddComponent<SetBoroughContent>();
		boroughContent.m_boroughSelect = map;
		boroughContent.m_caseLocked = new GameObject("CaseLocked");
		boroughContent.m_caseUnlocked = new GameObject("CaseUnlocked");
		boroughContent.m_boroughName = Label("Name", panel.transform, "");
		boroughContent.m_jobs = Label("Jobs", panel.transform, "");
		boroughContent.m_stashLabel = Label("StashLabel", panel.transform, "");
		boroughContent.m_diamondStash = Label("Stash", panel.transform, "");
		boroughContent.m_diamondCount = Label("Count", panel.transform, "");
		boroughContent.m_loreText = Label("Lore", panel.transform, "");
		foreach (TextMesh text in panel.GetComponentsInChildren<TextMesh>()) text.gameObject.AddComponent<TypewriteText>();

		// ZoneName has no TranslateText, yet the language test expects it to read "New York" after
		// switching to French.
		Label("ZoneName", null, "NEW_YORK_CITY_NAME");
		Label("LanguageTitle", null, "LANGUAGE").gameObject.AddComponent<TranslateText>();
		// The last test expects this label to keep showing its key.
		Label("Unknown", null, "NO_SUCH_STRING").gameObject.AddComponent<TranslateText>();
	}

	static GameObject Find(string path) { return GameObject.Find(path); }
	static string Text(string path) { return Find(path).GetComponent<TextMesh>().text; }
	/// <summary>
	/// GameObject.Find accepts slash-separated paths. The 0.7 seconds after each tap lets the
	/// response play out before the next step.
	/// </summary>
	static void Tap(string path) { Host.Tap(Find(path)); Host.Run(0.7f); }

	static void OpenCityMap()
	{
		Host.LoadScene("2_Selection");
		Host.Run(1f);
		Assert.Empty(Host.Exceptions);
		// DoAction fills the borough labels that the language test reads.
		s_content.DoAction();
		Host.Run(1f);
	}

	// The code the reset popup shows, as button names.
	static string[] ResetCode()
	{
		// The code starts after the first blank line. For "Enter\n\nA B C", IndexOf returns 5, the
		// substring starts at 7, and the split gives A, B and C. Without a blank line, IndexOf
		// gives -1 and the split starts at index 1.
		string shown = Text("ResetGamePopup(Clone)/Message");
		return shown.Substring(shown.IndexOf("\n\n") + 2).Trim().Split(' ');
	}
	/// <summary>
	/// Compares against the strings in the current language. Any word that matches neither left nor
	/// middle is taken as Right.
	/// </summary>
	static string ButtonFor(string shown)
	{
		if (shown == StringTranslator.GetString("SELECT_LEFT_TEXT")) return "Left";
		return shown == StringTranslator.GetString("SELECT_MIDDLE_TEXT") ? "Middle" : "Right";
	}

	// ---- save and load
	[Fact]
	public void ProgressSavedComesBackOnTheNextStart()
	{
		Start(true);
		Play();
		// Music and language are changed before Save so that both are part of the saved data.
		GameManager.Instance.m_audioMng.ToggleMusic();
		StringTranslator.ChangeLanguage("french");
		SaveManager.Save();

		Start(false);
		Assert.Empty(Host.Exceptions);
		Assert.Equal(LevelSelection.LevelSelectState.COMPLETED_2, State("Tutorial_Pathing"));
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, State("Generic_Cops_SquareAndAlleys"));
		// A mission that Play never touched stays LOCKED after the reload.
		Assert.Equal(LevelSelection.LevelSelectState.LOCKED, State("Generic_Cop_FollowPath"));
		Assert.Equal(250, InventoryManager.Get().GetFatBucks());
		Assert.False(Item("SafeTool").m_isLocked);
		Assert.Equal(4, Item("SafeTool").count);
		Assert.True(Hacker().IsUnlocked());
		Assert.True(Hacker().IsArrested);
		Assert.InRange(Hacker().RobberBailInformation.RemainingArrestTime, 590f, 600f);
		Assert.Equal("268435456", (string)CNR_GameManager.SaveFailRecord()[0]);
		Assert.False(GameManager.Instance.m_showOpening);
		Assert.True(GameManager.ShouldShowConclusion());
		Assert.True(GameManager.Instance.m_audioMng.IsMusicMuted());
		Assert.True(GameManager.Instance.m_audioMng.GetAudioSource("mx_theme").mute);
		Assert.Equal("french", StringTranslator.currentLanguage);
		Assert.Equal("Langue", StringTranslator.GetString("LANGUAGE"));
	}

	// ---- reset progress
	[Fact]
	public void ResetGameFromThePauseMenuWithItsCodeWipesProgressAndGoesToTheTitle()
	{
		Start(true);
		Play();
		SaveManager.Save();
		OpenCityMap();
		Tap("PauseMenu/PauseContent/MainButtons/Button1");
		Assert.Equal("Reset game", Text("PauseMenu/PauseContent/SettingsButtons/Button0/Text"));
		Tap("PauseMenu/PauseContent/SettingsButtons/Button0");
		Assert.Equal("Reset game", Text("ResetGamePopup(Clone)/Title"));
		// Taps the buttons in the order the code lists them.
		foreach (string shown in ResetCode()) Tap("ResetGamePopup(Clone)/" + ButtonFor(shown));
		// Right after the last tap, the city map is still loaded and shows the success message.
		// The title follows within three seconds.
		Assert.Equal("2_Selection", Application.loadedLevelName);
		Assert.Equal(StringTranslator.GetString("RESET_GAME_SUCCEEDED_MESSAGE"), Text("ResetGamePopup(Clone)/Message"));

		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "0_Title", 3f));
		Host.Run(1f);
		Assert.Empty(Host.Exceptions);
		AssertFirstRun();
		Assert.Equal("0", (string)CNR_GameManager.SaveFailRecord()[0]);
		Assert.False(GameManager.ShouldShowConclusion());
		Assert.False(AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.LevelOne));
		// Reads the save file itself, so the wipe was written to it. The restart below must find
		// first-run state there too.
		Assert.Equal(0, TestWorld.SavedData()["Inventory"]["fatBucks"].AsInt);

		Start(false);
		AssertFirstRun();
	}

	// ---- change language
	[Fact]
	public void LanguageMenuRetranslatesTheScreenAndTheChoiceIsSaved()
	{
		Start(true);
		OpenCityMap();
		Assert.Equal("1 / 1 jobs unlocked", Text("BoroughContent/Jobs"));
		Assert.Equal("Language", Text("LanguageTitle"));
		Tap("PauseMenu/PauseContent/MainButtons/Button1");
		// Button7 opens the language menu, and choosing a language closes it again.
		Tap("PauseMenu/PauseContent/SettingsButtons/Button7");
		Assert.NotNull(Find("LanguageSelectionMenu(Clone)"));

		Tap("LanguageSelectionMenu(Clone)/French");
		Host.Run(1f);
		Assert.Empty(Host.Exceptions);
		Assert.Null(Find("LanguageSelectionMenu(Clone)"));
		Assert.Equal("Langue", Text("LanguageTitle"));
		Assert.Equal("Langue", Text("PauseMenu/PauseContent/SettingsButtons/Button7/Text"));
		Assert.Equal("1 / 1 coups debloques", Text("BoroughContent/Jobs"));
		Assert.Equal("Diamants gagnes", Text("BoroughContent/StashLabel"));
		Assert.Equal("New York", Text("ZoneName"));

		// After settings Button6 is tapped, the saved data holds the chosen language.
		Tap("PauseMenu/PauseContent/SettingsButtons/Button6");
		Assert.Equal("french", (string)TestWorld.SavedData()["GameManager"]["language"]);
	}

	// ---- rules
	[Fact]
	public void AnOldSaveWithoutSomeKeysLeavesThoseValuesAsTheyAre()
	{
		Start(true);
		Play();
		GameManager.Instance.m_audioMng.ToggleMusic();
		StringTranslator.ChangeLanguage("french");
		// Only showOpening and one mission are written. SimpleJSON's [-1] appends a new array
		// entry, and [0] then sets its levelState. Every key left out must keep the value Play
		// set.
		JSONNode root = new JSONClass();
		root["data"]["GameManager"]["showOpening"].AsBool = true;
		root["data"]["Missions"][-1]["name"] = "Generic_Cops_SquareAndAlleys";
		root["data"]["Missions"][0]["levelState"] = "COMPLETED_1";
		using (FileStream file = File.Create(TestWorld.SaveFile)) root.SaveToStream(file);

		Assert.True(SaveManager.Load());
		Assert.True(GameManager.Instance.m_showOpening);
		Assert.Equal(LevelSelection.LevelSelectState.COMPLETED_1, State("Generic_Cops_SquareAndAlleys"));
		Assert.Equal(LevelSelection.LevelSelectState.COMPLETED_2, State("Tutorial_Pathing"));
		Assert.True(GameManager.ShouldShowConclusion());
		Assert.Equal("french", StringTranslator.currentLanguage);
		Assert.True(GameManager.Instance.m_audioMng.IsMusicMuted());
		Assert.True(Hacker().IsArrested);
		Assert.Equal("268435456", (string)CNR_GameManager.SaveFailRecord()[0]);
	}

	[Fact]
	public void ASaveFromABuildWithMoreLevelsLoadsItsFailRecordAsFarAsTheLevelsGo()
	{
		Start(true);
		// Fat bucks come after the 64 record entries, so the load must get past them.
		JSONNode root = new JSONClass();
		// written by a build of 512 levels, 8 levels a number
		for (int i = 0; i < 64; i++) root["data"]["LevelFailRecord"][-1].AsInt = 268435456;
		root["data"]["Inventory"]["fatBucks"].AsInt = 250;
		using (FileStream file = File.Create(TestWorld.SaveFile)) root.SaveToStream(file);

		Assert.True(SaveManager.Load());
		Assert.Equal("268435456", (string)CNR_GameManager.SaveFailRecord()[0]);
		Assert.Equal(250, InventoryManager.Get().GetFatBucks());
	}

	[Fact]
	public void ACorruptSaveFileMakesLoadReturnFalseAndTheGameStartsFresh()
	{
		Start(true);
		// Neither these bytes nor the cut-off JSON below load, and both loads return false.
		File.WriteAllBytes(TestWorld.SaveFile, new byte[] { 1, 200, 0, 0, 0, 2 });
		Assert.False(SaveManager.Load());
		File.WriteAllText(TestWorld.SaveFile, "{\"data\": {\"GameManager\": ");
		Assert.False(SaveManager.Load());

		// The next start then shows first-run state.
		Start(false);
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, State("Tutorial_Pathing"));
		Assert.True(GameManager.Instance.m_showOpening);
	}

	[Fact]
	public void AWrongResetCodeKeepsProgress()
	{
		Start(true);
		Play();
		OpenCityMap();
		Tap("PauseMenu/PauseContent/MainButtons/Button1");
		Tap("PauseMenu/PauseContent/SettingsButtons/Button0");
		// Picks a button that cannot match the first code word. If that word is left, Right is
		// tapped; otherwise Left is tapped. The same wrong button is then tapped three times.
		string wrong = ResetCode()[0] == StringTranslator.GetString("SELECT_LEFT_TEXT") ? "Right" : "Left";
		for (int i = 0; i < 3; i++) Tap("ResetGamePopup(Clone)/" + wrong);
		Host.Run(2f);
		Assert.Equal("2_Selection", Application.loadedLevelName);
		Assert.Equal(250, InventoryManager.Get().GetFatBucks());
		Assert.Equal(LevelSelection.LevelSelectState.COMPLETED_2, State("Tutorial_Pathing"));
	}

	[Fact]
	public void ResetWithoutItsPopupAndLoadingSceneZeroBothResetProgress()
	{
		// The finally block restores the popup for the other tests even if an assert fails.
		s_withResetPopup = false;
		try
		{
			Start(true);
			Play();
			OpenCityMap();
			Tap("PauseMenu/PauseContent/MainButtons/Button1");
			Tap("PauseMenu/PauseContent/SettingsButtons/Button0");
			Assert.True(Host.RunUntil(() => Application.loadedLevelName == "0_Title", 2f));
			AssertFirstRun();
		}
		finally { s_withResetPopup = true; }

		// With no new Start in between, loading level 0 through the loading screen must also wipe
		// progress.
		Play();
		OpenCityMap();
		LoadingScreen.Get().LoadLevel(0);
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "0_Title", 2f));
		Host.Run(1f);
		Assert.Empty(Host.Exceptions);
		AssertFirstRun();
	}

	[Fact]
	public void AnUnknownStringKeyShowsTheKeyItself()
	{
		Start(true);
		OpenCityMap();
		Assert.Equal("NO_SUCH_STRING", Text("Unknown"));
		// The key is still shown after switching to French.
		StringTranslator.ChangeLanguage("french");
		Assert.Equal("NO_SUCH_STRING", StringTranslator.GetString("NO_SUCH_STRING"));
	}
}
