// Crew jobs: browse, hire and fire accomplices in the crew panel, equip their items, jail and bail.
// The scenes are built here as the engine would load them: 2_Selection holds the borough map (BoroughSelect,
// which reads TextAssets/Borough_Information), a mission scene holds the robbers, a cop, the panels (briefing,
// store, crew) under a PanelManager, and the crew panel's own parts with their inspector fields set.
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;
using TYPE = RobberInfo.ACCOMPLICE_TYPE;

/// <summary>
/// Tests the crew panel by building a mission scene by hand. The scene has four robbers placed far
/// from the GUI, a disabled cop, a PanelManager with briefing, store and crew panels, and the crew
/// panel's lineup, detail tab, item icons and action buttons. BuildScene is installed as the scene
/// builder by Start: the title goes to Boot, 2_Selection becomes a borough map, and every other
/// scene becomes this mission. Each build replaces the static s, which tests read for the objects
/// to tap. Start(bucks) sets the save before any mission loads: the hacker unlocked, two
/// AlarmTools, and the given fat bucks. The tests then hire, fire, equip, jail and bail through
/// taps and check bucks, texts, robber visibility and saved JSON.
/// </summary>
public class CrewTests
{
	// ---- what the mission scene holds for these jobs
	class Scene
	{
		/// <summary>
		/// Objects the tests tap or read. slots and robbers are keyed by accomplice type, so tests
		/// don't depend on lineup order.
		/// </summary>
		public GameObject crewTab, lineup, back, tabRoot, action, next, prev, cop, storeInfo;
		public AccompliceTabInfo tab;
		public RobberDescWindow desc;
		public List<EquipItemSelection> equip = new List<EquipItemSelection>();
		public Dictionary<TYPE, GameObject> slots = new Dictionary<TYPE, GameObject>();
		public Dictionary<TYPE, Robber> robbers = new Dictionary<TYPE, Robber>();
	}
	/// <summary>
	/// Replaced by each mission build. It stays null until the first mission in a run builds.
	/// </summary>
	static Scene s;

	// A GUI text without a renderer of its own, as these panels' texts are built.
	static TextMesh Text(string name, GameObject parent, float x, float y)
	{
		return TestWorld.GuiElement(name, parent, x, y).AddComponent<TextMesh>();
	}

	/// <summary>
	/// Creates the panel root under the manager and its tab at tabY under the tab holder, and links
	/// the tab's TabSelected to the panel. Panels register in the order they are added, which here
	/// is briefing, store, crew. The return type is Panel, so the crew caller casts it to
	/// CrewPanel.
	/// </summary>
	static Panel AddPanel<T>(PanelManager manager, GameObject tabs, string name, float tabY) where T : Panel
	{
		GameObject root = TestWorld.GuiElement(name, manager.gameObject);
		T panel = root.AddComponent<T>();
		panel.m_offsetAnimOut = new Vector2(100f, 0f);
		panel.m_infoHolder = TestWorld.GuiElement("Info", root);
		GameObject tabParent = TestWorld.GuiElement(name + "TabParent", tabs, 0f, tabY);
		GameObject tab = TestWorld.GuiMesh(name + "Tab", tabParent);
		TabSelected selected = TestWorld.Tappable<TabSelected>(tab);
		selected.m_panel = panel;
		selected.m_leftArrow = TestWorld.GuiElement("Left", tab, -0.4f);
		selected.m_rightArrow = TestWorld.GuiElement("Right", tab, 0.4f);
		panel.m_tab = tab;
		manager.m_panels.Add(root);
		return panel;
	}

	static void BuildScene(string scene)
	{
		if (scene == "0_Title") { Boot.BuildScene(scene); return; }
		// Every scene but the title gets an AccompliceTrackerCreator on the GUI camera, including
		// the borough map.
		Boot.GuiCamera().gameObject.AddComponent<AccompliceTrackerCreator>();
		// Loading 2_Selection builds a borough map around Tutorial_Pathing. The jail tests load it
		// first, before arresting, and then expect the bail and jail values checked in Brooklyn.
		if (scene == "2_Selection") { TestWorld.BoroughMap("Tutorial_Pathing"); return; }
		Mission();
	}

	static void Mission()
	{
		s = new Scene();
		TestWorld.ForegroundCamera(0);

		// The crew: a robber of each type stands in the mission; accomplices start hidden (as LevelBuilder.StartGame
		// leaves them). No node map here, so their route setup (CNR_Init, run when bEnabled) is left off: the crew
		// jobs don't move them. NavNodeList is the empty list the engine gives a serialized list field.
		TYPE[] types = { TYPE.LEADER, TYPE.HACKER, TYPE.DEMOLITION, TYPE.WHEEL_MAN };
		for (int i = 0; i < types.Length; i++)
		{
			GameObject go = new GameObject("Robber_" + types[i]);
			go.tag = "ROBBER";
			go.layer = LayerMask.NameToLayer("Robbers");
			// Robbers stand from x = 1000 in steps of 10, far from the GUI and the cop. A cop
			// reaches one only when a test moves it there.
			go.transform.position = new Vector3(1000f + 10f * i, 0f, 0f);
			go.AddComponent<BoxCollider>();
			TestWorld.MeshChild(go, "Mesh");
			Robber robber = go.AddComponent<Robber>();
			robber.robberType = types[i];
			robber.bEnabled = false;
			robber.NavNodeList = new List<NavNode>();
			s.robbers[types[i]] = robber;
		}
		// A cop waiting out of the way (an idle cop is disabled until an alarm wakes it).
		s.cop = new GameObject("Cop");
		s.cop.transform.position = new Vector3(2000f, 0f, 0f);
		// The cop's trigger collider is what catches a robber. The jail test puts the cop on the
		// hacker's position to trigger an arrest.
		s.cop.AddComponent<BoxCollider>().isTrigger = true;
		s.cop.AddComponent<Navigator>().bEnabled = false;
		Cop cop = s.cop.AddComponent<Cop>();
		cop.bEnabled = false;
		cop.m_visionObject = TestWorld.MeshChild(s.cop, "Vision");

		// The panels and their tabs.
		GameObject gui = TestWorld.GuiElement("GUI");
		PanelManager manager = TestWorld.GuiElement("PanelManager", gui).AddComponent<PanelManager>();
		manager.m_panels = new List<GameObject>();
		manager.m_tabHolder = TestWorld.GuiElement("Tabs", gui);
		// The tab anchor and offset are the values the manager uses to place tabs.
		manager.m_tabAnchor = new Vector2(-1f, 0f);
		manager.m_tabOffset = new Vector2(0.6f, 0f);
		AddPanel<Panel>(manager, manager.m_tabHolder, "BriefingPanel", 3f);
		Panel store = AddPanel<Panel>(manager, manager.m_tabHolder, "StorePanel", 1f);
		CrewPanel crew = (CrewPanel)AddPanel<CrewPanel>(manager, manager.m_tabHolder, "AccomplicePanel", -1f);
		s.crewTab = crew.m_tab;

		Store shop = TestWorld.GuiElement("StoreScript", store.gameObject).AddComponent<Store>();
		shop.m_storeSounds = new List<Store.StoreSounds>();
		shop.m_backButton = TestWorld.GuiElement("StoreBack", store.gameObject, 0f, 4f);
		shop.m_topRightIcon = TestWorld.GuiMesh("TopRightIcon", store.gameObject, 6f, 4f);
		shop.m_topRightInfo = TestWorld.GuiElement("TopRightInfo", store.gameObject, 4f, 4f);
		// The store's top-right text, which the bail test reads for the "go to exchange" message.
		s.storeInfo = Text("Text", shop.m_topRightInfo, 0f, 0f).gameObject;
		// The buy prompt is an asset the store instances. Tests find the instance with
		// FindObjectOfType and read its children by name.
		GameObject prompt = Host.Asset(TestWorld.GuiElement("BuyPrompt"));
		BuyPrompt buy = prompt.AddComponent<BuyPrompt>();
		buy.m_itemName = Text("Name", prompt, 0f, 1f);
		buy.m_itemCount = Text("Count", prompt, 0f, 0f);
		buy.m_cost = Text("Cost", prompt, 0f, -1f);
		buy.m_itemIcon = TestWorld.GuiMesh("Icon", prompt, -2f);
		TestWorld.GuiElement("IncCount", prompt, 2f);
		TestWorld.GuiElement("DecCount", prompt, -2f);
		shop.m_buyPopup = prompt;

		// The crew panel: the lineup, the back button and the detail tab.
		GameObject root = crew.gameObject;
		s.tabRoot = TestWorld.GuiElement("AccompliceTab", root);
		s.tab = s.tabRoot.AddComponent<AccompliceTabInfo>();
		crew.m_accompliceTabInfo = s.tab;
		s.lineup = TestWorld.GuiElement("CrewLineUp", root, 0f, 3f);
		CrewLineUp lineup = s.lineup.AddComponent<CrewLineUp>();
		lineup.m_lineupHolder = TestWorld.GuiElement("Holder", s.lineup);
		// The lineup order is leader, demolition, hacker, wheel man, which differs from the order
		// the robbers were created in.
		TYPE[] order = { TYPE.LEADER, TYPE.DEMOLITION, TYPE.HACKER, TYPE.WHEEL_MAN };
		for (int i = 0; i < order.Length; i++)
		{
			GameObject slot = TestWorld.GuiElement("Slot" + i, lineup.m_lineupHolder, -6f + 3f * i);
			RobberSelect select = slot.AddComponent<RobberSelect>();
			select.m_name = Text("Name", slot, 0f, -0.6f);
			select.m_icon = TestWorld.GuiMesh("Icon", slot);
			select.m_backGround = TestWorld.GuiMesh("Background", slot);
			select.m_jailHolder = TestWorld.GuiElement("Jail", slot, 0f, 0.6f);
			select.m_jailTime = Text("Time", select.m_jailHolder, 0f, 0f);
			// Each slot points at the detail tab root, which a tap on the slot opens.
			select.m_accompliceTab = s.tabRoot;
			TestWorld.Tappable<RobberLineupSelected>(slot);
			s.slots[order[i]] = slot;
		}
		s.back = TestWorld.GuiElement("Back", root, 7f, 3f);
		FindAndBroadcast back = TestWorld.Tappable<FindAndBroadcast>(s.back);
		// Back looks up the object named "AccompliceTab" and calls its Back method, so the tab
		// root's name must stay as it is.
		back.m_gameObjectName = "AccompliceTab";
		back.m_methodName = "Back";
		s.tab.m_crewLineup = s.lineup;
		s.tab.m_backButton = s.back;

		GameObject tabRoot = s.tabRoot;
		s.tab.Name = Text("Name", tabRoot, 0f, 1.5f).gameObject;
		s.tab.Bio = Text("Bio", tabRoot, 0f, 0.5f).gameObject;
		s.tab.Image = TestWorld.GuiMesh("Image", tabRoot, -5f, 1f);
		s.tab.JailOverlay = TestWorld.GuiMesh("JailOverlay", tabRoot, -5f, 1f);
		s.tab.JailTime = Text("JailTime", tabRoot, -5f, 0f).gameObject;
		s.tab.ItemIcons = new List<GameObject>();
		// One icon per item slot. slotIndex ties a tap on the icon to the robber's slot of the
		// same index, and its ring is expected to show once the slot is tapped.
		for (int i = 0; i < RobberInfo.GetMaxItemSlots(); i++)
		{
			GameObject icon = TestWorld.GuiMesh("Item" + i, tabRoot, -5f + 2f * i, -1.5f);
			Text("Count", icon, 0.5f, -0.5f).gameObject.AddComponent<ItemCount>();
			AssignItemAction assign = TestWorld.Tappable<AssignItemAction>(icon);
			assign.slotIndex = i;
			assign.m_robberTab = tabRoot;
			assign.m_selectionRing = TestWorld.GuiMesh("Ring", icon);
			s.tab.ItemIcons.Add(icon);
		}
		s.action = TestWorld.GuiElement("ActionButton", tabRoot, 0f, -3.5f);
		GenericButton button = s.action.AddComponent<GenericButton>();
		button.m_backGround = TestWorld.GuiMesh("Background", s.action);
		button.m_text = Text("Text", s.action, 0f, 0f);
		button.m_goodMat = TestWorld.NamedMaterial("Good");
		button.m_neutralMat = TestWorld.NamedMaterial("Neutral");
		button.m_badMat = TestWorld.NamedMaterial("Bad");
		// One button both hires and fires, and also shows "Required" and "Bail:n". Its background
		// material is Good when the robber can be hired, and Neutral when there are too few bucks.
		TestWorld.Tappable<HireAccomplice>(s.action).AccompliceTab = tabRoot;
		s.tab.actionButton = button;
		s.next = TestWorld.GuiElement("Next", tabRoot, 6f, -3.5f);
		TestWorld.Tappable<ChangeAccomplice>(s.next).AccompliceTab = tabRoot;
		s.prev = TestWorld.GuiElement("Prev", tabRoot, -6f, -3.5f);
		ChangeAccomplice prev = TestWorld.Tappable<ChangeAccomplice>(s.prev);
		prev.AccompliceTab = tabRoot;
		// Next and prev share one component. nextAccomplice set to false makes this one step back.
		prev.nextAccomplice = false;

		// The description window beside the lineup, and the store's item choice for a crew slot.
		GameObject desc = TestWorld.GuiElement("RobberDesc", root, 0f, -4.5f);
		s.desc = desc.AddComponent<RobberDescWindow>();
		s.desc.m_name = Text("Name", desc, 0f, 1f);
		s.desc.m_bio = Text("Bio", desc, 0f, 0f);
		s.desc.m_time = Text("Time", desc, 0f, -1f);
		s.desc.m_jailText = Text("JailText", desc, 0f, -2f);
		s.desc.m_bailCostText = Text("BailCost", desc, 0f, -3f);
		s.desc.m_bg = TestWorld.GuiMesh("Background", desc);
		s.desc.m_jailHeader = TestWorld.GuiElement("JailHeader", desc, 0f, 2f);
		// Store-side item choices, one per slot. tabIndex is the slot SetItem fills on the robber
		// shown in the detail tab.
		for (int i = 0; i < RobberInfo.GetMaxItemSlots(); i++)
		{
			GameObject choice = TestWorld.GuiElement("EquipItem" + i, store.gameObject);
			EquipItemSelection equip = choice.AddComponent<EquipItemSelection>();
			equip.m_itemCount = Text("Count", choice, 0f, 0f);
			equip.m_itemInfo = Text("Info", choice, 0f, 0f);
			equip.m_itemName = Text("Name", choice, 0f, 0f);
			equip.m_itemIcon = TestWorld.GuiMesh("Icon", choice);
			equip.m_lockedText = Text("Locked", choice, 0f, 0f);
			equip.m_infoIcon = TestWorld.GuiElement("InfoIcon", choice);
			equip.m_accompliceTab = tabRoot;
			equip.tabIndex = i;
			s.equip.Add(equip);
		}

		// Accomplices start hidden, so hiring or a required job is what makes them show.
		foreach (Robber r in s.robbers.Values) if (r.IsAccomplice) r.Hide();
	}

	// ---- starting points
	static RobberInfo Info(TYPE type) { return InventoryManager.Get().GetRobberInfo(type); }
	static int Bucks { get { return InventoryManager.Get().GetFatBucks(); } }
	static string Str(string key) { return StringTranslator.GetString(key); }
	static string Txt(GameObject go) { return go.GetComponent<TextMesh>().text; }
	static string Txt(GameObject root, string child) { return TestWorld.Text(root, child); }

	// The title boot, then a crew with the hacker unlocked holding an item, and some fat bucks.
	static void Start(int bucks)
	{
		TestWorld.Fresh();
		Host.SceneBuilder = BuildScene;
		TestWorld.Title();
		Host.Build(() =>
		{
			foreach (string item in new[] { "AlarmTool", "DoorTool", "EMP" }) TestWorld.RegisterItemPrefab(item);
		});
		InventoryManager.Get().UnlockAccomplice("HACKER");
		Store.SetItemCount("AlarmTool", 2);
		Store.UnlockItem("AlarmTool", true, null);
		InventoryManager.Get().GiveFatBucks(bucks);
	}
	static void Load(string scene)
	{
		Host.LoadScene(scene);
		// The one-second run lets the new scene finish building and start its components.
		Host.Run(1f);
	}
	static void Tap(GameObject go)
	{
		Host.Tap(go);
		Host.Run(0.5f);
	}
	// Opens the crew panel and picks a robber from the lineup.
	static void Pick(TYPE type)
	{
		Tap(s.crewTab);
		Tap(s.slots[type]);
	}

	// ---- browse, hire and fire
	[Fact]
	public void BrowseTheCrewThenHireAndFireTheHacker()
	{
		// 150 bucks. Hiring leaves 50, so hiring the hacker costs 100 here, and firing gives the
		// 100 back.
		Start(150);
		Load("Generic_Cop_FollowPath");
		Tap(s.crewTab);
		Assert.Equal("AccomplicePanel", PanelManager.Get().CurrentPanelName());
		Assert.Equal(Str("LEADER_NAME"), Txt(s.slots[TYPE.LEADER], "Name"));
		Assert.Equal(Str("HACKER_NAME"), Txt(s.slots[TYPE.HACKER], "Name"));
		Assert.Equal(Str("LOCKED_ACCOMPLICE"), Txt(s.slots[TYPE.DEMOLITION], "Name"));
		Assert.False(s.action.activeInHierarchy);

		Tap(s.slots[TYPE.HACKER]);
		Assert.False(s.lineup.activeSelf);
		Assert.True(s.back.activeSelf);
		Assert.Equal(Str("HACKER_NAME"), Txt(s.tab.Name));
		Assert.Equal(Str("HACKER_BIO"), Txt(s.tab.Bio));
		Assert.Equal("Hire", Txt(s.action, "Text"));
		Assert.Equal("Good", s.action.transform.Find("Background").renderer.material.name);

		Tap(s.next);
		Assert.Equal(Str("LEADER_NAME"), Txt(s.tab.Name));
		// Moving to the leader hides the action button's text.
		Assert.False(s.action.transform.Find("Text").gameObject.activeSelf);
		Tap(s.prev);
		Assert.Equal(Str("HACKER_NAME"), Txt(s.tab.Name));

		Tap(s.action);
		Assert.Equal(50, Bucks);
		Assert.True(s.robbers[TYPE.HACKER].transform.Find("Mesh").gameObject.activeSelf);
		// A hire closes the crew panel and goes back to the briefing.
		Assert.Equal("BriefingPanel", PanelManager.Get().CurrentPanelName());

		Pick(TYPE.HACKER);
		Assert.Equal("Fire", Txt(s.action, "Text"));
		Tap(s.action);
		Assert.Equal(150, Bucks);
		Assert.False(s.robbers[TYPE.HACKER].transform.Find("Mesh").gameObject.activeSelf);
		Assert.Equal("Hire", Txt(s.action, "Text"));
		Tap(s.back);
		Assert.True(s.lineup.activeSelf);
		// Back hides the detail tab's texts and shows the lineup again.
		Assert.False(s.tabRoot.transform.Find("Name").gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AMissionWithoutADemolitionManStillFillsTheWholeLineup()
	{
		Start(150);
		Host.SceneBuilder = scene =>
		{
			BuildScene(scene);
			// The demolition robber is destroyed right after the build. The lineup must still fill
			// the slot as locked and turn off its collider.
			if (scene == "Generic_Cop_FollowPath") Object.DestroyImmediate(s.robbers[TYPE.DEMOLITION].gameObject);
		};
		Load("Generic_Cop_FollowPath");
		Tap(s.crewTab);
		Assert.Equal(Str("LOCKED_ACCOMPLICE"), Txt(s.slots[TYPE.DEMOLITION], "Name"));
		Assert.Equal(Str("HACKER_NAME"), Txt(s.slots[TYPE.HACKER], "Name"));
		Assert.False(s.slots[TYPE.DEMOLITION].collider.enabled);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void HireNeedsItsCostAndARequiredHackerCannotBeFired()
	{
		// 99 bucks is one short of the hire cost, so the button shows Neutral and a tap changes
		// nothing.
		Start(99);
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		Assert.Equal("Neutral", s.action.transform.Find("Background").renderer.material.name);
		Tap(s.action);
		Assert.Equal(99, Bucks);
		Assert.False(s.robbers[TYPE.HACKER].IsShowing());
		Assert.Equal("AccomplicePanel", PanelManager.Get().CurrentPanelName());

		// Tutorial_Alarm requires the hacker: he comes hired and stays in the crew.
		Load("Tutorial_Alarm");
		Assert.True(s.robbers[TYPE.HACKER].IsShowing());
		Pick(TYPE.HACKER);
		// A job that requires the hacker shows him hired and labelled "Required", and a tap
		// neither fires him nor changes the bucks.
		Assert.Equal("Required", Txt(s.action, "Text"));
		Tap(s.action);
		Assert.Equal(99, Bucks);
		Assert.True(s.robbers[TYPE.HACKER].IsShowing());
		Assert.True(InventoryManager.Get().IsRobberInfoSet(Info(TYPE.HACKER)));
		Assert.Empty(Host.Exceptions);
	}

	// ---- equip items
	[Fact]
	public void ASlotOpensTheBuyPromptAndAChosenItemGoesIntoItsSlot()
	{
		Start(0);
		// The store holds three door tools, bought but not yet put in a slot.
		Store.GetItemWithName("DoorTool").m_isLocked = false;
		Store.SetItemCount("DoorTool", 3);
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		Assert.Equal("2", Txt(s.tab.ItemIcons[0], "Count"));
		Assert.Equal("icon_lock", s.tab.ItemIcons[1].renderer.material.mainTexture.name);

		// Tapping a filled slot opens the buy prompt for its item, which is AlarmTool at a cost of
		// 15, and lights the slot's ring.
		Tap(s.tab.ItemIcons[0]);
		GameObject prompt = Object.FindObjectOfType<BuyPrompt>().gameObject;
		Assert.Equal(Str("AlarmTool_NAME"), Txt(prompt, "Name"));
		Assert.Equal("15", Txt(prompt, "Cost"));
		Assert.True(s.tab.ItemIcons[0].transform.Find("Ring").renderer.enabled);

		// The store's choice for slot 1 opens the locked slot and puts the door tool in it.
		s.equip[1].SetItem(Store.GetItemWithName("DoorTool"));
		Host.Step();
		Assert.Equal("DoorTool", Info(TYPE.HACKER).GetItemName(1));
		Assert.Equal("Items_Icon_Large_DoorTool", s.tab.ItemIcons[1].renderer.material.mainTexture.name);
		Assert.Equal("3", Txt(s.tab.ItemIcons[1], "Count"));
		Assert.Equal("x3", s.equip[1].m_itemCount.text);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ALockedItemLeavesALockedSlotLocked()
	{
		Start(0);
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		// EMP was registered but never unlocked, so slot 2 stays "LOCKED" with a lock icon and an
		// empty count.
		s.equip[2].SetItem(Store.GetItemWithName("EMP"));
		Host.Step();
		Assert.Equal("LOCKED", Info(TYPE.HACKER).GetItemName(2));
		Assert.Equal("icon_lock", s.tab.ItemIcons[2].renderer.material.mainTexture.name);
		Assert.Equal("", Txt(s.tab.ItemIcons[2], "Count"));
		Assert.True(s.equip[2].m_lockedText.gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	// ---- jail and bail
	static JSONNode Saved(string name)
	{
		JSONArray robbers = TestWorld.SavedData()["AllRobberInfo"].AsArray;
		for (int i = 0; i < robbers.Count; i++) if (robbers[i]["name"] == name) return robbers[i];
		return null;
	}

	[Fact]
	public void ACopCatchJailsTheHackerAndBailFromTheCrewPanelFreesHim()
	{
		Start(150);
		Load("2_Selection");
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		Tap(s.action);
		// Moving the cop onto the hired hacker and running briefly causes the catch.
		s.cop.transform.position = s.robbers[TYPE.HACKER].transform.position;
		Host.Run(0.2f);
		Assert.True(Info(TYPE.HACKER).IsArrested);
		JSONNode saved = Saved("HACKER_NAME");
		// A first arrest in Brooklyn saves a 1200-second sentence and a bail of 50. 1200 seconds
		// is 20 minutes, so right after loading the timer reads "19:5x".
		Assert.Equal(1200, saved["ArrestDuration"].AsInt);
		Assert.Equal(50, saved["BailAmount"].AsInt);
		Assert.Equal(1, saved["ArrestRecord"]["BROOKLYN"].AsInt);
		Assert.NotEqual("", (string)saved["TimeOfArrest"]);

		// Next time the crew is picked, the hacker sits in jail with his time and bail shown.
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		Assert.Equal("Bail:50", Txt(s.action, "Text"));
		Assert.StartsWith("19:5", Txt(s.tab.JailTime));
		// Index 1 in the description window is the hacker, and index 0 is the leader.
		s.desc.SetRobberIndex(1);
		Host.Step();
		Assert.Equal("Cost: 50", s.desc.m_bailCostText.text);
		Assert.StartsWith("19:5", s.desc.m_time.text);
		Assert.Equal(Str("HACKER_NAME"), s.desc.m_name.text);

		// Bail takes 50 of the 50 left after hiring, which leaves 0 bucks and frees the hacker.
		Tap(s.action);
		Assert.Equal(0, Bucks);
		Assert.False(Info(TYPE.HACKER).IsArrested);
		Assert.False(s.tab.JailTime.activeSelf);
		Assert.Equal("Hire", Txt(s.action, "Text"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void JailTimeAndBailComeFromTheBoroughAndTheTimerEndsInRelease()
	{
		Start(0);
		Load("2_Selection");
		RobberInfo hacker = Info(TYPE.HACKER), leader = Info(TYPE.LEADER);
		// The hacker is arrested a second time, which makes his bail 75. The leader's sentence is
		// three hours, so it reads "02:59:5x".
		hacker.Arrest();
		hacker.Release();
		hacker.Arrest();
		leader.Arrest();
		Load("Generic_Cop_FollowPath");
		Pick(TYPE.HACKER);
		Assert.Equal("Bail:75", Txt(s.action, "Text"));
		s.desc.SetRobberIndex(1);
		Host.Step();
		Assert.Equal("Cost: 75", s.desc.m_bailCostText.text);
		s.desc.SetRobberIndex(0);
		Host.Step();
		Assert.StartsWith("02:59:5", s.desc.m_time.text);

		// While the game was away ten minutes went by: resuming counts them off.
		hacker.RobberBailInformation.TimeOfArrest = Stamp(-600);
		Host.PauseApplication(false);
		Host.Step();
		Assert.StartsWith("09:5", Txt(s.tab.JailTime));

		// A sentence that ran out while the game was closed ends on the next start.
		hacker.RobberBailInformation.TimeOfArrest = Stamp(-1260);
		SaveManager.Save();
		TestWorld.Restart();
		Assert.False(Info(TYPE.HACKER).IsArrested);
		Assert.True(Info(TYPE.LEADER).IsArrested);
		Assert.InRange(Info(TYPE.LEADER).RobberBailInformation.RemainingArrestTime, 10700f, 10800f);
		Assert.Empty(Host.Exceptions);
	}
	/// <summary>
	/// A UTC time offset by the given seconds, with negative values meaning the past, written as
	/// year, month, day, hour, minute and second separated by commas, in the form TimeOfArrest is
	/// set to here.
	/// </summary>
	static string Stamp(int seconds)
	{
		System.DateTime t = System.DateTime.Now.ToUniversalTime().AddSeconds(seconds);
		return string.Format("{0},{1},{2},{3},{4},{5}", t.Year, t.Month, t.Day, t.Hour, t.Minute, t.Second);
	}

	[Fact]
	public void AJailedHackerWithNoRobberInTheSceneShowsHisBail()
	{
		Start(150);
		Load("2_Selection");
		Info(TYPE.HACKER).Arrest();
		// Removes the hacker's robber from each new mission. The s check skips builds made before
		// any mission, and Unity's bool test skips a robber already destroyed.
		Host.SceneBuilder = scene => { BuildScene(scene); if (s != null && s.robbers[TYPE.HACKER]) Object.DestroyImmediate(s.robbers[TYPE.HACKER].gameObject); };
		Load("Generic_Cop_FollowPath");
		// his lineup slot is greyed out here, so the player browses to him from the leader
		Pick(TYPE.LEADER);
		Tap(s.next);
		Assert.Equal(Str("HACKER_NAME"), Txt(s.tab.Name));
		Assert.Equal("Bail:50", Txt(s.action, "Text"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AfterLongPlayAJailedHackerStillShowsHisBail()
	{
		Start(150);
		Load("2_Selection");
		Load("Generic_Cop_FollowPath");
		// Lets a long stretch of play time pass before the arrest, and the bail must still show.
		Host.Step(2500f);
		Info(TYPE.HACKER).Arrest();
		Pick(TYPE.LEADER);
		Tap(s.back);
		Tap(s.slots[TYPE.HACKER]);
		Assert.Equal("Bail:50", Txt(s.action, "Text"));
		Assert.True(s.tab.JailTime.activeSelf);
		Assert.True(s.tab.JailOverlay.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void OnTheNextLoadBailPopupsComeLeaderFirstOneAtATime()
	{
		// 200 bucks pays both bails of 50, leaving 150 after the leader and 100 after the hacker.
		Start(200);
		Load("2_Selection");
		Info(TYPE.HACKER).Arrest();
		Info(TYPE.LEADER).Arrest();
		Load("Tutorial_Alarm");
		// Only one bail popup exists at a time, and the leader's comes first.
		Assert.Single(Object.FindObjectsOfType<BailPopupBehavior>());
		Assert.False(s.robbers[TYPE.HACKER].IsShowing());
		GameObject popup = TestWorld.Popup();
		Assert.Equal(string.Format(Str("BAIL_TITLE"), Str("LEADER_NAME")), Txt(popup, "Title"));
		Tap(popup.transform.Find("SingleButton").gameObject);
		Assert.Equal(150, Bucks);
		Assert.False(Info(TYPE.LEADER).IsArrested);

		popup = TestWorld.Popup();
		Assert.Equal(string.Format(Str("BAIL_TITLE"), Str("HACKER_NAME")), Txt(popup, "Title"));
		Tap(popup.transform.Find("SingleButton").gameObject);
		Assert.Equal(100, Bucks);
		Assert.False(Info(TYPE.HACKER).IsArrested);
		Assert.True(s.robbers[TYPE.HACKER].IsShowing());
		Assert.Null(TestWorld.Popup());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void BailIsRefusedWithoutEnoughFatBucks()
	{
		Start(10);
		Load("2_Selection");
		Info(TYPE.HACKER).Arrest();
		Load("Tutorial_Alarm");
		// 10 bucks is less than the bail of 50. The tap sends the player to the store panel with
		// the exchange message, and the hacker stays in jail.
		Tap(TestWorld.Popup().transform.Find("SingleButton").gameObject);
		Assert.Equal(10, Bucks);
		Assert.True(Info(TYPE.HACKER).IsArrested);
		Assert.Equal("StorePanel", PanelManager.Get().CurrentPanelName());
		Assert.Equal(Str("GO_TO_EXCHANGE"), Txt(s.storeInfo));

		Pick(TYPE.HACKER);
		Tap(s.action);
		Assert.Equal(10, Bucks);
		Assert.True(Info(TYPE.HACKER).IsArrested);
		Assert.Empty(Host.Exceptions);
	}
}
