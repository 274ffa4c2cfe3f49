// City map (scene "2_Selection"): choose a borough, choose a mission, read its briefing and start it; the older
// pin map; and the rules they rest on (borough unlock by diamonds, required missions, % completion, star count).
// Each test builds the objects the scene holds, with the inspector fields the code reads, and taps them.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class CityMapTests
{
	/// <summary>
	/// Layer indices looked up by name; LayerMask.NameToLayer gives -1 for a missing layer.
	/// BuildMap turns FG into a mask bit with 1 &lt;&lt; FG, so the selected borough or mission
	/// still renders and can be picked after it moves to FG.
	/// </summary>
	static readonly int GUI = LayerMask.NameToLayer("GUI"), FG = LayerMask.NameToLayer("FG");
	/// <summary>
	/// Shared materials that the asserts tell apart by name: "Locked", "Unlocked" and "Completed"
	/// on boroughs, markers and pins.
	/// </summary>
	static readonly Material Locked = TestWorld.NamedMaterial("Locked"), Open = TestWorld.NamedMaterial("Unlocked"), Done = TestWorld.NamedMaterial("Completed");
	/// <summary>
	/// One-pixel textures named only for readability; the bonus-diamond asserts compare them by
	/// reference with Assert.Same, so every diamond must be given these same two instances.
	/// </summary>
	static readonly Texture2D DiamondOn = new Texture2D(1, 1) { name = "DiamondOn" }, DiamondOff = new Texture2D(1, 1) { name = "DiamondOff" };

	// ---- the objects 2_Selection holds
	class Map
	{
		public GameObject content, ring, back, zone, boroughInfo, missionInfo, mapPlane;
		public Dictionary<string, GameObject> selectable = new Dictionary<string, GameObject>(), levels = new Dictionary<string, GameObject>(), shape = new Dictionary<string, GameObject>();
		public SetBoroughContent borough;
		public SetMissionContent mission;
	}
	/// <summary>
	/// Set by BuildMap each time 2_Selection is built, so a later load replaces it; a test that
	/// reloads the map has to read it again, as the diamond test does with m = s_map.
	/// </summary>
	static Map s_map;

	/// <summary>
	/// Every helper-made object sits on the GUI layer. The parent is set before the position, so x
	/// and y are world coordinates; z is always 0.
	/// </summary>
	static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0)
	{
		GameObject go = new GameObject(name);
		go.layer = GUI;
		if (parent != null) go.transform.parent = parent.transform;
		go.transform.position = new Vector3(x, y, 0);
		return go;
	}
	/// <summary>
	/// A tappable object: it gets a tag, a renderer whose material the asserts read, and a 0.5 box
	/// collider for taps to hit. Several solids may share a spot, as the three bonus diamonds do at
	/// (-4, 4).
	/// </summary>
	static GameObject Solid(string name, GameObject parent, float x, float y, string tag = "Untagged")
	{
		GameObject go = Obj(name, parent, x, y);
		go.tag = tag;
		go.AddComponent<MeshRenderer>();
		go.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
		return go;
	}
	/// <summary>
	/// Text labels come with a TypewriteText unless typed is false; labels the tests read straight
	/// from .text, such as the zone name, are left untyped.
	/// </summary>
	static TextMesh Text(string name, GameObject parent, bool typed = true)
	{
		GameObject go = Obj(name, parent);
		go.AddComponent<MeshRenderer>();
		TextMesh t = go.AddComponent<TextMesh>();
		if (typed) go.AddComponent<TypewriteText>();
		return t;
	}
	/// <summary>
	/// Attaches a Relay holding the given actions in order. The borough selectable relays to its
	/// BoroughSelection and then to the ring's TranslateHere; the levels objects relay to the
	/// briefing.
	/// </summary>
	static Relay Relay(GameObject go, params Action[] actions)
	{
		Relay r = go.AddComponent<Relay>();
		r.m_actions = actions;
		return r;
	}

	/// <summary>
	/// Builds scene 2_Selection in code when the SceneBuilder hook asks for it. It assigns s_map
	/// first, so the handles exist even while the scene's objects are being wired.
	/// </summary>
	static void BuildMap()
	{
		Map m = s_map = new Map();
		// Add FG to the GUI camera's culling mask so that objects moved to FG on selection stay
		// visible.
		Boot.GuiCamera().cullingMask |= 1 << FG;
		TestWorld.ForegroundCamera(0);
		// the selected borough or mission moves to FG and is tapped again to go on
		InputSelection.Instance.m_guiSelection.m_selectableLayers |= 1 << FG;

		// Untyped text, so the tests can read the zone name ("Brooklyn", "New York City") at once,
		// without waiting for it to type out.
		m.zone = Text("ZoneName", null, false).gameObject;
		m.mapPlane = Obj("Map Plane");
		Animation planeAnim = m.mapPlane.AddComponent<Animation>();
		m.ring = Obj("SelectionRing");
		m.ring.tag = "SELECT_RING";
		Obj("Ring", m.ring).AddComponent<MeshRenderer>();
		// Draws the connection lines: from the selection ring toward a target at x = 6, at speed
		// 100. The tests wait for a line's Status.DONE before a second tap.
		GameObject lines = Obj("ConnectionManager");
		LineController lc = lines.AddComponent<LineController>();
		lc.selectionRing = m.ring;
		lc.targetObj = Obj("LineTarget", null, 6, 0);
		lc.speed = 100;
		LineStyle style = lines.AddComponent<LineStyle>();

		// BoroughSelect and BoroughSelected live on one object and point at each other. Entering a
		// borough goes through m_goBoroughAction, and starting a level goes through
		// LoadActiveLevel.
		m.content = Obj("BoroughContent");
		BoroughSelect select = m.content.AddComponent<BoroughSelect>();
		BoroughSelected selected = m.content.AddComponent<BoroughSelected>();
		selected.boroughInfo = select;
		select.m_goBoroughAction = selected;
		select.m_goLevelAction = m.content.AddComponent<LoadActiveLevel>();
		// The back button at (5, -4); tapping it runs BoroughUnselected, which the first test
		// asserts hides the borough's levels and resets the zone name.
		m.back = Solid("Back", null, 5, -4);
		TestWorld.Tappable<BoroughUnselected>(m.back).boroughInfo = select;

		// the borough panel (SetBoroughContent) and the briefing (SetMissionContent)
		m.boroughInfo = Obj("BoroughInfo", null, 0, -4);
		SetBoroughContent b = m.borough = m.boroughInfo.AddComponent<SetBoroughContent>();
		b.m_boroughSelect = m.content;
		b.m_caseLocked = Obj("CaseLocked", m.boroughInfo);
		b.m_caseUnlocked = Obj("CaseUnlocked", m.boroughInfo);
		b.m_goButton = Obj("Go", m.boroughInfo);
		b.m_unlockButton = Obj("Unlock", m.boroughInfo);
		b.m_unlockText = Text("UnlockText", m.boroughInfo, false);
		// Fills the text fields by reflection: each name must be a public field of
		// SetBoroughContent, or GetField returns null and SetValue throws. Substring(2) drops
		// "m_", so "m_jobs" becomes a label named "jobs".
		foreach (string f in new[] { "m_boroughName", "m_jobs", "m_stashLabel", "m_diamondStash", "m_diamondCount", "m_loreText" })
			typeof(SetBoroughContent).GetField(f).SetValue(b, Text(f.Substring(2), m.boroughInfo));
		// A "New York" object relays to the borough panel.
		Relay(Obj("New York"), b);

		// The mission briefing panel, filled through SetMissionContent. Its fields are set by name
		// in the same way as the borough panel's.
		m.missionInfo = Obj("MissionInfo");
		SetMissionContent c = m.mission = m.missionInfo.AddComponent<SetMissionContent>();
		foreach (string f in new[] { "m_jobTitle", "m_jobDesc", "m_locationTitle", "m_bonusTitle", "m_bonusTime", "m_bonusItems", "m_bonusCallingCards",
			"m_cashTitle", "m_cashTotal", "m_bucksTotal", "m_highScoreTotal", "m_highScoreTitle", "m_noCrewRequired", "m_optionalItemsNone", "m_accText" })
			typeof(SetMissionContent).GetField(f).SetValue(c, Text(f.Substring(2), m.missionInfo));
		// Three bonus diamonds, for the time, item and calling-card goals. The briefing test
		// checks each one's mainTexture against DiamondOn or DiamondOff.
		c.m_bonusTimeDiamond = Solid("TimeDiamond", m.missionInfo, -4, 4);
		c.m_bonusItemDiamond = Solid("ItemDiamond", m.missionInfo, -4, 4);
		c.m_bonusCallingCardDiamond = Solid("CardDiamond", m.missionInfo, -4, 4);
		c.m_diamondCompleteTexture = DiamondOn;
		c.m_diamondIncompleteTexture = DiamondOff;
		// The crew icon's material is one of the three role materials below; the briefing test
		// expects "Hacker" for Tutorial_Alarm.
		c.m_accomplices = Obj("Crew", m.missionInfo);
		c.m_accomplices.AddComponent<MeshRenderer>();
		c.m_accPics = new Renderer[] { Obj("Crew1", m.missionInfo).AddComponent<MeshRenderer>(), Obj("Crew2", m.missionInfo).AddComponent<MeshRenderer>() };
		c.m_hackerMat = TestWorld.NamedMaterial("Hacker");
		c.m_demomanMat = TestWorld.NamedMaterial("Demoman");
		c.m_driverMat = TestWorld.NamedMaterial("Driver");
		// The jail mesh and the free-item widget are passed through Host.Asset instead of being
		// kept as ordinary scene objects.
		c.m_jailMeshObj = Host.Asset(Obj("JailMesh"));
		c.m_freeItemPrefab = Host.Asset(Obj("FreeItem"));
		RobberAndItems free = c.m_freeItemPrefab.AddComponent<RobberAndItems>();
		free.m_robberIcon = Obj("Robber", c.m_freeItemPrefab);
		free.m_robberIcon.AddComponent<MeshRenderer>();
		free.m_itemIcons = new List<GameObject> { Obj("Item", c.m_freeItemPrefab) };
		c.m_freeItemPosition = new List<GameObject> { Obj("FreeSlot", m.missionInfo, -2, -2) };
		c.m_optionalItemPrefab = Host.Asset(Obj("OptionalItem"));
		OptionalItems opt = c.m_optionalItemPrefab.AddComponent<OptionalItems>();
		opt.m_itemIcon = Obj("Icon", c.m_optionalItemPrefab);
		opt.m_itemIcon.AddComponent<MeshRenderer>();
		// Each optional-item widget carries a tappable "Buy" child. The briefing test taps it and
		// expects a BuyPrompt for SafeTool at cost "10".
		GameObject buy = Solid("Buy", c.m_optionalItemPrefab, 0, 0);
		TestWorld.Tappable<PuchasePromptAction>(buy);
		c.m_optionalItemPosition = new List<GameObject> { Obj("OptSlot1", m.missionInfo, -2, -3), Obj("OptSlot2", m.missionInfo, -1, -3) };
		// Plain objects the briefing test finds by name with transform.Find("OptionalGear"), to
		// check that the optional section is hidden for one job and shown again for the next.
		Obj("OptionalGear", m.missionInfo);
		Obj("OptionalGearHighlight", m.missionInfo);

		// the panel that switches between them, and the store its optional items are bought from
		GameObject panelObj = Obj("LevelSelectionPanel", null, 0, 6);
		LevelSelectionPanel panel = panelObj.AddComponent<LevelSelectionPanel>();
		panel.m_lineController = lc;
		panel.m_boroughContent = m.boroughInfo;
		panel.m_levelContent = m.missionInfo;
		panel.m_infoHolder = Obj("Info", panelObj);
		GameObject tabs = Obj("Tabs", null, 0, 6);
		panel.m_tab = Obj("Tab", tabs);
		panel.m_tab.AddComponent<MeshRenderer>();
		TabSelected tab = panel.m_tab.AddComponent<TabSelected>();
		tab.m_leftArrow = Obj("Left", panel.m_tab);
		tab.m_rightArrow = Obj("Right", panel.m_tab);
		// The PanelManager is given this one panel and the tab holder.
		PanelManager panels = Obj("PanelManager").AddComponent<PanelManager>();
		panels.m_panels = new List<GameObject> { panelObj };
		panels.m_tabHolder = tabs;
		// The store starts with no sounds. Its buy popup has name, count, cost and icon fields,
		// plus plain IncCount and DecCount children.
		Store store = Obj("StoreManager").AddComponent<Store>();
		store.m_storeSounds = new List<Store.StoreSounds>();
		store.m_buyPopup = Host.Asset(Obj("BuyPopup"));
		BuyPrompt prompt = store.m_buyPopup.AddComponent<BuyPrompt>();
		prompt.m_itemName = Text("Name", store.m_buyPopup, false);
		prompt.m_itemCount = Text("Count", store.m_buyPopup, false);
		prompt.m_cost = Text("Cost", store.m_buyPopup, false);
		prompt.m_itemIcon = Obj("Icon", store.m_buyPopup);
		prompt.m_itemIcon.AddComponent<MeshRenderer>();
		Obj("IncCount", store.m_buyPopup);
		Obj("DecCount", store.m_buyPopup);

		// the boroughs: shape, selectable (with its line and centre) and the levels object with a marker per mission
		List<Dictionary<string, string>> rows = CSVReader.ReadCSVFile("TextAssets/Mission_Briefings");
		select.m_boroughLevelHolder = new List<BoroughSelect.BoroughInfo>();
		// Brooklyn is placed at x = -3 and the Bronx at x = 3, since bx grows by 6 after each
		// borough.
		float bx = -3;
		foreach (string name in new[] { "BROOKLYN", "BRONX" })
		{
			planeAnim.AddClip(new AnimationClip { name = name, length = 1f }, name);
			GameObject shape = m.shape[name] = Obj(name + "_Map", null, bx, 3);
			shape.AddComponent<MeshRenderer>();
			// The tappable part of a borough is a child of its map shape. The completion text and
			// the "Center" point of its connection line hang under it.
			GameObject sel = m.selectable[name] = Solid(name, shape, bx, 3, "SELECT_BOROUGH");
			BoroughSelection bs = sel.AddComponent<BoroughSelection>();
			bs.m_lockedMat = Locked; bs.m_unlockedMat = Open; bs.m_completedMat = Done;
			bs.textCompleted = Text("TextPercent", sel, false);
			GameObject centre = Obj("Center", sel, bx, 3);
			TranslateHere here = centre.AddComponent<TranslateHere>();
			here.m_transform = m.ring.transform;
			sel.AddComponent<ConnectionLine>().startObject = centre;
			TestWorld.Tappable(sel, Relay(sel, bs, here));

			GameObject lv = m.levels[name] = Obj(name);
			Relay(lv, c);
			// Markers run left from x = -5 in steps of 0.8 in CSV order; Brooklyn's 13 jobs end at
			// x = 4.6.
			float x = -5;
			foreach (Dictionary<string, string> row in rows)
			{
				if (row["Location"] != name) continue;
				GameObject mission = Solid(row["LevelName"], lv, x, -1, "SELECT_LEVEL_ICON");
				x += 0.8f;
				LevelSelection ls = mission.AddComponent<LevelSelection>();
				ls.m_lockedMat = Locked; ls.m_unlockedMat = Open; ls.m_completedMat = Done;
				ls.m_bonusCompletedTexture = DiamondOn; ls.m_bonusIncompleteTexture = DiamondOff;
				ls.m_bonusDiamond1 = Obj("Diamond1", mission); ls.m_bonusDiamond2 = Obj("Diamond2", mission); ls.m_bonusDiamond3 = Obj("Diamond3", mission);
				foreach (GameObject d in new[] { ls.m_bonusDiamond1, ls.m_bonusDiamond2, ls.m_bonusDiamond3 }) d.AddComponent<MeshRenderer>();
				mission.AddComponent<ConnectionLine>();
				mission.AddComponent<MissionLine>().lineStyle = style;
				TestWorld.Tappable(mission, ls);
			}
			// The levels object stays hidden until the borough is flown into; the tests assert its
			// activeSelf to tell whether the player entered.
			lv.SetActive(false);
			// BoroughInfo entries are added in loop order: index 0 is Brooklyn, which needs 0
			// diamonds, and index 1 is the Bronx, which needs 6.
			select.m_boroughLevelHolder.Add(new BoroughSelect.BoroughInfo { levelsObject = lv, diamondsToUnlock = name == "BRONX" ? 6 : 0 });
			bx += 6;
		}
		planeAnim.clip = planeAnim["BROOKLYN"].clip;
	}

	// A fresh start of the program with the assets the title loads (item prefabs, the typing sound).
	static void Start()
	{
		TestWorld.Fresh();
		Host.Build(() =>
		{
			foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/StoreItems")) TestWorld.RegisterItemPrefab(row["ItemName"]);
			TestWorld.RegisterSoundPrefab("sx_complete_text");
		});
		TestWorld.Title();
	}

	// A fresh start with the given progress, then the city map.
	static Map OpenMap(System.Action progress = null)
	{
		Start();
		if (progress != null) progress();
		Host.SceneBuilder = s => { if (s == "2_Selection") BuildMap(); else Boot.BuildScene(s); };
		LoadingScreen.Get().LoadLevel("2_Selection");
		// Allow 1.5 s for the loading screen. The assert makes sure the map really loaded before
		// s_map is returned.
		Host.Run(1.5f);
		Assert.Equal("2_Selection", Application.loadedLevelName);
		return s_map;
	}
	/// <summary>
	/// Tap, then let the game run for wait seconds, 1 s by default.
	/// </summary>
	static void Tap(GameObject go, float wait = 1f) { Host.Tap(go); Host.Run(wait); }
	/// <summary>
	/// Returns null for a label that is not active in the hierarchy, so an assert can tell a hidden
	/// label from one showing empty text.
	/// </summary>
	static string Shown(TextMesh t) { return t.gameObject.activeInHierarchy ? t.text : null; }
	/// <summary>
	/// Searches each borough's levels object for a direct child with that name; returns null if no
	/// borough has it.
	/// </summary>
	static GameObject Mission(string name) { foreach (GameObject lv in s_map.levels.Values) { Transform t = lv.transform.Find(name); if (t != null) return t.gameObject; } return null; }
	/// <summary>
	/// Marks a job as won with goals stars (0 to 3), where the state is COMPLETED_0 plus goals; for
	/// example, 2 gives COMPLETED_2. Goals are granted in a fixed order, time then item then
	/// calling card, so goals = 2 leaves the calling-card goal unmet.
	/// </summary>
	static void Won(string mission, int goals)
	{
		MissionManager mm = MissionManager.Get();
		mm.SetMissionState(mission, (LevelSelection.LevelSelectState)((int)LevelSelection.LevelSelectState.COMPLETED_0 + goals));
		mm.IncreaseMissionTimesBeaten(mission);
		if (goals > 0) mm.CompletedTimeGoal(mission);
		if (goals > 1) mm.CompletedItemUseGoal(mission);
		if (goals > 2) mm.CompletedCallingCardGoal(mission);
	}

	[Fact]
	public void ChooseABoroughThenFlyInAndOut()
	{
		Map m = OpenMap();
		SetBoroughContent b = m.borough;
		// Brooklyn is chosen first: one job open, nothing won yet
		Assert.Equal("Brooklyn", Shown(b.m_boroughName));
		Assert.Equal("1 / 13 " + StringTranslator.GetString("JOBS_UNLOCKED"), Shown(b.m_jobs));
		Assert.Equal("0 / 39", Shown(b.m_diamondStash));
		Assert.True(b.m_goButton.activeSelf && b.m_caseUnlocked.activeSelf && !b.m_unlockButton.activeSelf);
		Assert.Equal("0%", Shown(m.selectable["BROOKLYN"].GetComponent<BoroughSelection>().textCompleted));
		Assert.Equal("Unlocked", m.shape["BROOKLYN"].renderer.material.name);
		Assert.Equal("Locked", m.shape["BRONX"].renderer.material.name);
		Assert.Null(Shown(m.selectable["BRONX"].GetComponent<BoroughSelection>().textCompleted));
		// Bail figures belong to the active borough: 50 base bail here, and a leader jail time of
		// 240 once the Bronx is chosen.
		Assert.Equal(50, BoroughSelect.Instance.GetActiveBorough().BailInformation.BaseBailCost);

		// The Bronx has no job open: it shows its diamond price, and a second tap does not enter it
		Tap(m.selectable["BRONX"]);
		Assert.Equal("The Bronx", Shown(b.m_boroughName));
		Assert.Equal("X6", Shown(b.m_diamondCount));
		Assert.True(b.m_unlockButton.activeSelf && b.m_caseLocked.activeSelf && !b.m_goButton.activeSelf && !b.m_jobs.gameObject.activeSelf);
		Assert.Equal(240, BoroughSelect.Instance.GetActiveBorough().BailInformation.LeaderJailTime);
		// The second tap plays no animation and leaves the Bronx levels hidden.
		Tap(m.selectable["BRONX"]);
		Assert.False(m.mapPlane.animation.isPlaying);
		Assert.False(m.levels["BRONX"].activeSelf);

		// Brooklyn: once its line is drawn, a second tap flies in and opens the most advanced job
		Tap(m.selectable["BROOKLYN"]);
		Assert.Equal(ConnectionLine.Status.DONE, m.selectable["BROOKLYN"].GetComponent<ConnectionLine>().GetStatus());
		// Host.Tap with a short 0.2 s run catches the fly-in while its clip is still playing; the
		// next 2 s let it finish.
		Host.Tap(m.selectable["BROOKLYN"]);
		Host.Run(0.2f);
		Assert.True(m.mapPlane.animation.IsPlaying("BROOKLYN"));
		Assert.Equal("Brooklyn", m.zone.GetComponent<TextMesh>().text);
		Host.Run(2f);
		Assert.True(m.levels["BROOKLYN"].activeSelf);
		Assert.Equal("Tutorial_Pathing", LevelSelection.GetCurrentName());
		Assert.True(m.missionInfo.activeSelf);
		Assert.False(m.boroughInfo.activeSelf);
		Assert.Equal("First steps", Shown(m.mission.m_jobTitle));

		// back out to the city
		Tap(m.back);
		Assert.False(m.levels["BROOKLYN"].activeSelf);
		Assert.Equal("New York City", m.zone.GetComponent<TextMesh>().text);
		Assert.Null(LevelSelection.GetCurrentName());
		Assert.True(LineController.selectBoroughs);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ChooseAMissionReadItsBriefingAndStartIt()
	{
		// Progress used here: Tutorial_Pathing won with the time goal and a 900 high score; two
		// jobs won with no goals; Tutorial_Alarm open; SafeTool unlocked in the store.
		Map m = OpenMap(() =>
		{
			Won("Tutorial_Pathing", 1);
			MissionManager.Get().SetCashHighScore("Tutorial_Pathing", 900);
			Won("Generic_Cops_SquareAndAlleys", 0);
			Won("Generic_Cop_FollowPath", 0);
			MissionManager.Get().SetMissionState("Tutorial_Alarm", LevelSelection.LevelSelectState.UNLOCKED);
			Store.UnlockItem("SafeTool", false, null);
		});
		Tap(m.selectable["BROOKLYN"]);
		// The second tap waits 2.5 s so the fly-in ends and the most advanced job is chosen.
		Tap(m.selectable["BROOKLYN"], 2.5f);
		SetMissionContent c = m.mission;

		// the most advanced job: open, a hacker needed, no free items, cash shown
		Assert.Equal("Tutorial_Alarm", LevelSelection.GetCurrentName());
		Assert.Equal("Alarms", Shown(c.m_jobTitle));
		Assert.Equal("Keep clear of the alarms.", Shown(c.m_jobDesc));
		Assert.Equal("2000", Shown(c.m_cashTotal));
		// Unwon jobs show cash and hide the high score; the won job a few lines below shows the
		// reverse.
		Assert.False(c.m_highScoreTotal.renderer.enabled);
		Assert.Equal("Finish in 2:00", Shown(c.m_bonusTime));
		Assert.Equal("Hacker", c.m_accomplices.renderer.material.name);
		Assert.True(c.m_accomplices.activeSelf && c.m_accomplices.renderer.enabled);
		Assert.True(c.m_noCrewRequired.gameObject.activeSelf);
		Assert.Equal("Unlocked", Mission("Tutorial_Alarm").renderer.material.name);
		Assert.Equal("Completed", Mission("Tutorial_Pathing").renderer.material.name);
		Assert.False(Mission("Tutorial_Hacker_Tool_Door").renderer.enabled);

		// a won job shows its high score and its won bonus; a locked one can't be chosen
		Tap(Mission("Tutorial_Pathing"));
		Assert.Equal("First steps", Shown(c.m_jobTitle));
		Assert.Equal("900", Shown(c.m_highScoreTotal));
		Assert.False(c.m_cashTotal.renderer.enabled);
		Assert.Same(DiamondOn, c.m_bonusTimeDiamond.renderer.material.mainTexture);
		Assert.Same(DiamondOff, c.m_bonusItemDiamond.renderer.material.mainTexture);
		// The locked Tutorial_Hacker_Tool_Door marker is hidden, and tapping it leaves
		// Tutorial_Pathing as the current job.
		Tap(Mission("Tutorial_Hacker_Tool_Door"));
		Assert.Equal("Tutorial_Pathing", LevelSelection.GetCurrentName());

		// optional items: one widget per item, none left over from the job shown before, and the section back after
		// a job that hid it or showed its none label; tapping one offers it
		Tap(Mission("Generic_Cops_SquareAndAlleys"));
		Assert.Equal("Back alleys", Shown(c.m_jobTitle));
		Tap(Mission("Tutorial_Alarm"));
		Assert.False(c.transform.Find("OptionalGear").gameObject.activeSelf);
		Tap(Mission("Generic_Cop_FollowPath"));
		Assert.True(c.m_optionalItemsNone.renderer.enabled);
		Tap(Mission("Generic_Cops_SquareAndAlleys"));
		Assert.True(c.transform.Find("OptionalGear").gameObject.activeSelf && !c.m_optionalItemsNone.renderer.enabled);
		// Only one OptionalItems exists after several briefings, so widgets from earlier jobs must
		// have been removed.
		OptionalItems[] items = Object.FindObjectsOfType<OptionalItems>();
		Assert.Single(items);
		Assert.Equal("SafeTool", items[0].GetInfo());
		Tap(items[0].transform.Find("Buy").gameObject);
		BuyPrompt prompt = Object.FindObjectOfType<BuyPrompt>();
		Assert.Equal(StringTranslator.GetString("SafeTool_NAME"), prompt.m_itemName.text);
		Assert.Equal("10", prompt.m_cost.text);
		// Object.Destroy takes effect at the end of the frame, so Host.Step runs one frame before
		// the test carries on.
		Object.Destroy(prompt.gameObject);
		Host.Step();

		// a second tap on the chosen job, once its line is drawn, starts it through the loading screen
		Assert.Equal(ConnectionLine.Status.DONE, Mission("Generic_Cops_SquareAndAlleys").GetComponent<ConnectionLine>().GetStatus());
		Tap(Mission("Generic_Cops_SquareAndAlleys"), 1f);
		Assert.Equal("Generic_Cops_SquareAndAlleys", Application.loadedLevelName);
		Assert.Empty(Host.Exceptions);
	}

	// The older pin map (scene 2_Selection): three pins numbered from 3 in list order, each with its mission panel
	// and start button, and the map's unlock button.
	static List<GameObject> s_pins = new List<GameObject>(), s_starts = new List<GameObject>();
	static GameObject s_blink;
	static void OpenPinMap()
	{
		// Builds the pin map in code in place of the borough map. The camera is orthographic at z
		// = -10 and has a Camera_Zoom clip.
		Host.SceneBuilder = s =>
		{
			if (s != "2_Selection") { Boot.BuildScene(s); return; }
			List<GameObject> pins = s_pins, starts = s_starts;
			pins.Clear();
			starts.Clear();
			Boot.GuiCamera();
			Camera camera = TestWorld.MainCamera(null);
			camera.orthographic = true;
			camera.transform.position = new Vector3(0, 0, -10);
			camera.gameObject.AddComponent<Animation>().AddClip(new AnimationClip { name = "Camera_Zoom", length = 0.5f }, "Camera_Zoom");
			GameObject mgmt = new GameObject("MGMT");
			mgmt.tag = "MGMT";
			mgmt.AddComponent<CNR_InputManager>();
			mgmt.AddComponent<CashManager>();
			LevelSelect select = mgmt.AddComponent<LevelSelect>();
			select.FadeObjectList = new List<GameObject>();
			select.startingPlane = new GameObject("Ring");
			select.startingPlane2 = new GameObject("Ring2");
			// Inactive at first. The StateSet on each pin turns it on through an Enable action
			// when that pin's level is UNLOCKED, so an open pin shows it.
			GameObject blink = s_blink = new GameObject("Blink");
			blink.SetActive(false);
			for (int i = 0; i < 3; i++)
			{
				// Pins are named and numbered 3, 4, 5 and spaced 3 apart from x = -3. Their level
				// names "3", "4" and "5" are the PlayerPrefs keys the tests set.
				GameObject pin = new GameObject("Pin" + (3 + i));
				pin.tag = "LEVEL";
				pin.transform.position = new Vector3(-3 + 3 * i, 2, 0);
				pin.AddComponent<MeshRenderer>();
				pin.AddComponent<BoxCollider>();
				LevelSelect_ClickLevel click = pin.AddComponent<LevelSelect_ClickLevel>();
				click.Level = 3 + i;
				click.lockedMat = Locked; click.unlockedMat = Open; click.completeMat = Done;
				StateSet ifOpen = pin.AddComponent<StateSet>();
				ifOpen.m_levelName = click.Level.ToString();
				ifOpen.m_levelState = LevelSelection.LevelSelectState.UNLOCKED;
				ifOpen.m_action = pin.AddComponent<Enable>();
				((Enable)ifOpen.m_action).m_gameObject = blink;
				click.m_startingAction = ifOpen;
				// Each pin has a mission panel below it with SlideIn and SlideOut clips. Its
				// expectedHaul is 700 + i, so the third pin gives 702.
				GameObject panel = click.MissionPanel = new GameObject("MissionPanel" + (3 + i));
				panel.transform.position = new Vector3(-3 + 3 * i, -2, 0);
				panel.AddComponent<MissionPanel>().expectedHaul = 700 + i;
				Animation slide = panel.AddComponent<Animation>();
				slide.AddClip(new AnimationClip { name = "SlideIn", length = 0.3f }, "SlideIn");
				slide.AddClip(new AnimationClip { name = "SlideOut", length = 0.3f }, "SlideOut");
				// The LEVEL_START button sits under a Button_Holder, which sits under the panel,
				// at the panel's position.
				GameObject start = new GameObject("StartButton");
				start.tag = "LEVEL_START";
				start.transform.parent = new GameObject("Button_Holder").transform;
				start.transform.parent.parent = panel.transform;
				start.transform.position = panel.transform.position;
				start.AddComponent<MeshRenderer>();
				start.AddComponent<BoxCollider>();
				pins.Add(pin);
				starts.Add(start);
			}
			select.LevelClickObjects = pins;
			// A MENU-type button tagged BUTTON. The unlock test shows that tapping it unlocks the
			// locked pins and loads 0_Title.
			GameObject unlock = new GameObject("UnlockButton");
			unlock.tag = "BUTTON";
			unlock.transform.position = new Vector3(6, 4, 0);
			unlock.AddComponent<BoxCollider>();
			unlock.AddComponent<ButtonScript>().buttonType = ButtonScript.ButtonType.MENU;
		};
		LoadingScreen.Get().LoadLevel("2_Selection");
		Host.Run(1f);
	}
	/// <summary>
	/// The material names of the pins in list order, so one assert covers all three pins.
	/// </summary>
	static string[] PinLooks() { return s_pins.ConvertAll(p => p.renderer.material.name).ToArray(); }

	[Fact]
	public void TheStickSkipsAMissionLinkThatLeadsIntoAnotherBorough()
	{
		// Progress: every Brooklyn job won with no goals, and Bronx_Pawnshop open.
		Map m = OpenMap(() =>
		{
			foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/Mission_Briefings"))
				if (row["Location"] == "BROOKLYN") Won(row["LevelName"], 0);
			MissionManager.Get().SetMissionState("Bronx_Pawnshop", LevelSelection.LevelSelectState.UNLOCKED);
		});
		// Adds a virtual controller, and a MissionNavigator with no fake connections on Brooklyn's
		// levels object, so the stick moves only along the real mission links.
		Host.Build(() =>
		{
			new GameObject("VirtualController").AddComponent<VirtualController>();
			m.levels["BROOKLYN"].AddComponent<MissionNavigator>().m_addConnections = new List<MissionNavigator.FakeConnection>();
		});
		Tap(m.selectable["BROOKLYN"]);
		Tap(m.selectable["BROOKLYN"], 2.5f);
		Tap(Mission("Tutorial_Wheelman_Caltrops"));
		Assert.Equal("Tutorial_Wheelman_Caltrops", LevelSelection.GetCurrentName());
		// Hold the stick left for 0.5 s and then release it; the choice moves from
		// Tutorial_Wheelman_Caltrops to Tutorial_Wheelman_Turbo_2.
		Host.SetAxis("Horizontal", -1f);
		Host.Run(0.5f);
		Host.SetAxis("Horizontal", 0f);
		Assert.Equal("Tutorial_Wheelman_Turbo_2", LevelSelection.GetCurrentName());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OlderPinMapShowsSavedStatesAndStartsTheLevel()
	{
		Start();
		// "3" open, "4" locked, "5" won with two stars
		PlayerPrefs.SetInt("3", 1);
		PlayerPrefs.SetInt("4", 0);
		PlayerPrefs.SetInt("5", 3);
		OpenPinMap();
		List<GameObject> pins = s_pins, starts = s_starts;

		Assert.Equal(new[] { "Unlocked", "Locked", "Completed" }, PinLooks());
		// b_LevelState holds the raw saved integers 1, 0 and 3.
		Assert.Equal(new[] { 1, 0, 3 }, pins.ConvertAll(p => p.GetComponent<LevelSelect_ClickLevel>().b_LevelState));
		Assert.True(s_blink.activeSelf);
		// The starting ring is placed on the first pin.
		Assert.Equal(pins[0].transform.position, GameObject.Find("Ring").transform.position);

		// a locked pin opens its panel but does not start; a won one starts again
		PinTap(pins[1]);
		Assert.True(pins[1].GetComponent<LevelSelect_ClickLevel>().MissionPanel.animation.IsPlaying("SlideIn"));
		PinTap(starts[1]);
		Host.Run(1f);
		Assert.Equal("2_Selection", Application.loadedLevelName);
		PinTap(pins[2]);
		PinTap(starts[2]);
		Host.Run(1.5f);
		Assert.Equal("Tutorial_Pathing", Application.loadedLevelName);
		// Starting the third pin (index 2) saves its expectedHaul, 700 + 2 = 702, under
		// "ExpectedHaul".
		Assert.Equal(702, PlayerPrefs.GetInt("ExpectedHaul"));
		Assert.Empty(Host.Exceptions);
	}
	/// <summary>
	/// Moves the mouse over the object's screen point first, then taps, then runs 0.2 s.
	/// </summary>
	static void PinTap(GameObject go) { Host.MouseMove(Host.ScreenPoint(go)); Host.Tap(go); Host.Run(0.2f); }

	[Fact]
	public void OlderPinMapsUnlockButtonUnlocksTheLockedPinsKeepsTheWonOneAndReloadsTheTitle()
	{
		Start();
		// "4" is never set, so PlayerPrefs.GetInt gives its default of 0 and the pin shows as
		// locked.
		PlayerPrefs.SetInt("3", 1);
		PlayerPrefs.SetInt("5", 3);
		OpenPinMap();
		Assert.Equal(new[] { "Unlocked", "Locked", "Completed" }, PinLooks());
		PinTap(GameObject.Find("UnlockButton"));
		Host.Run(1f);
		Assert.Equal("0_Title", Application.loadedLevelName);
		LoadingScreen.Get().LoadLevel("2_Selection");
		Host.Run(1f);
		// After the reload the locked pin is open and "5" still holds 3.
		Assert.Equal(new[] { "Unlocked", "Unlocked", "Completed" }, PinLooks());
		Assert.Equal(3, PlayerPrefs.GetInt("5"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void DiamondsUnlockTheNextBoroughAndABoroughWithoutAnOpenJobStaysLocked()
	{
		// 3 + 2 = 5 diamonds, one short of the Bronx's 6.
		Map m = OpenMap(() => { Won("Tutorial_Pathing", 3); Won("Generic_Cops_SquareAndAlleys", 2); });
		Tap(m.selectable["BRONX"]);
		Assert.Equal("X6", Shown(m.borough.m_diamondCount));
		Assert.Equal("Locked", m.shape["BRONX"].renderer.material.name);

		// the next win brings the sixth diamond: the reward screen opens the Bronx's first job
		Won("Generic_Cop_FollowPath", 1);
		// The win adds 1 diamond, making 6. GameManager's global count is refreshed from
		// MissionManager before the level loads.
		GameManager.Instance.m_globalDiamondCount = MissionManager.Get().GetDiamondCount();
		RewardScreen reward = null;
		// Every scene built from here on gets an inactive RewardScreen with four slots, each
		// holding an icon and a text. The test reads it after the level loads.
		Host.SceneBuilder = s =>
		{
			Boot.BuildScene(s);
			reward = new GameObject("RewardScreen").AddComponent<RewardScreen>();
			reward.m_rewards = new List<RewardScreen.RewardElement>();
			for (int i = 0; i < 4; i++)
			{
				GameObject icon = new GameObject("Icon" + i);
				icon.AddComponent<MeshRenderer>();
				reward.m_rewards.Add(new RewardScreen.RewardElement { m_gameObj = new GameObject("Slot" + i), m_icon = icon, m_text = new GameObject("Text" + i).AddComponent<TextMesh>() });
			}
			reward.gameObject.SetActive(false);
		};
		LoadingScreen.Get().LoadLevel("Generic_Cop_FollowPath");
		Host.Run(0.5f);
		// the job's own rewards (the hacker, the door hack), then the borough
		Assert.Equal(3, reward.SetRewards());
		Assert.Equal("The Bronx unlocked!", reward.m_rewards[2].m_text.text);
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, MissionManager.Get().GetMissionState("Bronx_Pawnshop"));

		// Go back to the map through BuildMap; a new Map is built, so m is read again from s_map.
		Host.SceneBuilder = s => { if (s == "2_Selection") BuildMap(); else Boot.BuildScene(s); };
		LoadingScreen.Get().LoadLevel("2_Selection");
		Host.Run(1.5f);
		// back on the map, the last borough chosen is open now: the map goes straight into it
		m = s_map;
		Host.Run(1f);
		Assert.Equal("Unlocked", m.shape["BRONX"].renderer.material.name);
		Assert.True(m.levels["BRONX"].activeSelf);
		Assert.Equal("Bronx_Pawnshop", LevelSelection.GetCurrentName());
		Assert.Equal("Pawnshop", Shown(m.mission.m_jobTitle));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AJobOpensOnlyOnceItsRequiredJobsAreWon()
	{
		Start();
		// A SetLevelState that tries to open Bronx_Jeweler. It is started three times, once for
		// each step of progress.
		SetLevelState open = null;
		Host.Build(() =>
		{
			open = new GameObject("OpenJeweler").AddComponent<SetLevelState>();
			open.m_levelName = "Bronx_Jeweler";
			open.m_levelState = LevelSelection.LevelSelectState.UNLOCKED;
		});
		open.StartAction("test");
		Host.Run(0.2f);
		// Nothing is won yet, so Bronx_Jeweler stays LOCKED.
		Assert.Equal(LevelSelection.LevelSelectState.LOCKED, MissionManager.Get().GetMissionState("Bronx_Jeweler"));
		MissionManager.Get().SetMissionState("Bronx_Pawnshop", LevelSelection.LevelSelectState.UNLOCKED);
		open.StartAction("test");
		Host.Run(0.2f);
		Assert.Equal(LevelSelection.LevelSelectState.LOCKED, MissionManager.Get().GetMissionState("Bronx_Jeweler"));
		Won("Bronx_Pawnshop", 0);
		open.StartAction("test");
		Host.Run(0.2f);
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, MissionManager.Get().GetMissionState("Bronx_Jeweler"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void CompletionCountsEachWinAndEachGoalOfTheBoroughsJobs()
	{
		// 13 Brooklyn jobs = 52 points; one win with two goals = 3 points = 5%
		Map m = OpenMap(() => Won("Tutorial_Pathing", 2));
		// 3 of 52 is about 5.77%, shown as "5%", so the figure is rounded down.
		Assert.Equal("5%", Shown(m.selectable["BROOKLYN"].GetComponent<BoroughSelection>().textCompleted));
		// Two diamonds, one per goal met, out of 13 times 3.
		Assert.Equal("2 / 39", Shown(m.borough.m_diamondStash));
		// the game's own figures find the borough's jobs by their level names: 12 of 13 not won yet, and the
		// one job each of Staten Island and Queens, which the game counts before the Bronx
		Assert.Equal(14, MissionManager.Get().GetMissionsSkipped("Bronx_Pawnshop"));

		// every job won with every goal: 100% and the completed look
		m = OpenMap(() => { foreach (string job in LevelsIn("BROOKLYN")) Won(job, 3); });
		Assert.Equal("100%", Shown(m.selectable["BROOKLYN"].GetComponent<BoroughSelection>().textCompleted));
		Assert.Equal("Completed", m.shape["BROOKLYN"].renderer.material.name);
		// With all 13 Brooklyn jobs won, only the Staten Island and Queens jobs are still counted.
		Assert.Equal(2, MissionManager.Get().GetMissionsSkipped("Bronx_Pawnshop"));
		Assert.Empty(Host.Exceptions);
	}
	static List<string> LevelsIn(string location)
	{
		List<string> names = new List<string>();
		foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/Mission_Briefings"))
			if (row["Location"] == location) names.Add(row["LevelName"]);
		return names;
	}

	[Fact]
	public void StarCountIsTheJobStateAboveCompletedAndShowsOnItsMarker()
	{
		// goals met on an open job: viewing the borough records them as stars (COMPLETED_0 + goals)
		Map m = OpenMap(() =>
		{
			MissionManager.Get().CompletedTimeGoal("Tutorial_Pathing");
			MissionManager.Get().CompletedCallingCardGoal("Tutorial_Pathing");
		});
		// Opening the map after the two goals turns the job's state into COMPLETED_2, although Won
		// was never called.
		Assert.Equal(LevelSelection.LevelSelectState.COMPLETED_2, MissionManager.Get().GetMissionState("Tutorial_Pathing"));
		Assert.Equal("2 / 39", Shown(m.borough.m_diamondStash));
		Tap(m.selectable["BROOKLYN"]);
		Tap(m.selectable["BROOKLYN"], 2.5f);
		GameObject marker = Mission("Tutorial_Pathing");
		Assert.Equal("Completed", marker.renderer.material.name);
		LevelSelection ls = marker.GetComponent<LevelSelection>();
		// The diamonds follow the goal order: time met, item not met, calling card met.
		Assert.Equal(new object[] { DiamondOn, DiamondOff, DiamondOn },
			new object[] { ls.m_bonusDiamond1.renderer.material.mainTexture, ls.m_bonusDiamond2.renderer.material.mainTexture, ls.m_bonusDiamond3.renderer.material.mainTexture });
		Assert.Empty(Host.Exceptions);
	}
}
