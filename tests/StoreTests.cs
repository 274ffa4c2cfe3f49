// Store: browse categories and pages, buy with fat bucks, in-app purchases against the billing stand-in.
// The selection scene is built here with the store panel as a scene would hold it: the panel and its tab, the
// store with its display (rows of slots, page dots, page arrows, back button), the buy prompt prefab and a menu.
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using Xunit;

public class StoreTests
{
	/// <summary>
	/// Shared scene handles, reassigned by BuildStoreScene each time the selection scene is built,
	/// so every test reads the objects of its own fresh scene.
	/// </summary>
	static Store s_store;
	static StoreDisplay s_display;
	static PageIndicator s_dots;
	static GameObject s_tab, s_left, s_right, s_topRight;
	static Menu s_menu;
	/// <summary>
	/// FilledDot compares a dot's texture to s_filled by reference, so the two textures must stay
	/// distinct objects even though they look the same.
	/// </summary>
	static readonly Texture2D s_filled = new Texture2D(1, 1), s_empty = new Texture2D(1, 1);

	// ---- scene building
	// A button of the buy prompt that sends its method up to the prompt.
	static void Upwards(string name, GameObject parent, float x, float y, string method)
	{
		// Tappable returns the added SendMessageUpwardsAction, whose methodName the prompt's
		// buttons use as IncrementItemCount, DecrementItemCount, BuyItem or Close.
		TestWorld.Tappable<SendMessageUpwardsAction>(TestWorld.GuiMesh(name, parent, x, y)).methodName = method;
	}

	/// <summary>
	/// Builds one store slot with every child the StoreItemSelection writes to: an item view, a
	/// non-item view for categories and the exchange, a robber view and a status strip. Name()
	/// reads whichever of these is showing.
	/// </summary>
	static StoreItemSelection Slot(GameObject row, float x)
	{
		// Each slot sits on its own anchor, where the page slide puts it back.
		GameObject go = TestWorld.GuiMesh("Slot", TestWorld.GuiElement("Anchor", row, x));
		go.transform.localScale = new Vector3(1.8f, 1.8f, 0.1f);
		// Tapping a slot fires its SendMessage component with the function name Buy; the tests
		// open categories, the exchange and the buy prompt this way.
		SendMessage buy = go.AddComponent<SendMessage>();
		buy.m_functionName = "Buy";
		TestWorld.Tappable(go, buy);
		StoreItemSelection s = go.AddComponent<StoreItemSelection>();
		// The slot's own mesh serves as its background.
		s.m_background = go;
		s.m_itemHolder = TestWorld.GuiElement("Item", go);
		s.m_itemName = TestWorld.GuiText("Name", s.m_itemHolder);
		s.m_itemCount = TestWorld.GuiText("Count", s.m_itemHolder);
		s.m_itemCostValue = TestWorld.GuiText("Cost", s.m_itemHolder);
		s.m_itemInfo = TestWorld.GuiText("Info", s.m_itemHolder);
		s.m_itemIcon = TestWorld.GuiMesh("Icon", s.m_itemHolder);
		s.m_costBox = TestWorld.GuiElement("CostBox", s.m_itemHolder);
		s.m_fatBucksIcon = TestWorld.GuiElement("FatBucks", s.m_itemHolder);
		s.m_lockedIcon = TestWorld.GuiMesh("Lock", s.m_itemHolder);
		s.m_itemInfoButton = TestWorld.GuiElement("InfoButton", s.m_itemHolder);
		s.m_nonItemHolder = TestWorld.GuiElement("NonItem", go);
		s.m_nonItemName = TestWorld.GuiText("Name", s.m_nonItemHolder);
		s.m_nonItemNameLong = TestWorld.GuiText("LongName", s.m_nonItemHolder);
		s.m_nonItemIcon = TestWorld.GuiMesh("Icon", s.m_nonItemHolder);
		s.m_nonItemLockedIcon = TestWorld.GuiElement("Lock", s.m_nonItemHolder);
		s.m_robberInfoHolder = TestWorld.GuiElement("Robber", go);
		s.m_robberIcon = TestWorld.GuiMesh("Icon", s.m_robberInfoHolder);
		s.m_robberName = TestWorld.GuiText("Name", s.m_robberInfoHolder);
		s.m_jailTimeBG = TestWorld.GuiElement("JailTime", s.m_robberInfoHolder);
		s.m_jailOverlay = TestWorld.GuiElement("JailOverlay", s.m_robberInfoHolder);
		s.m_statusBg = TestWorld.GuiMesh("StatusBg", go);
		s.m_statusName = TestWorld.GuiText("Status", go);
		s.m_robberNA = TestWorld.GuiElement("NA", go);
		return s;
	}

	// The selection scene's store panel (the level list, map and briefing are left out) and the pause menu.
	static void BuildStoreScene()
	{
		Boot.GuiCamera();
		// The foreground camera sees only the layer named FG; its mask is the single bit at that
		// layer's index.
		TestWorld.ForegroundCamera(1 << LayerMask.NameToLayer("FG"));

		GameObject panelObj = TestWorld.GuiElement("StorePanel");
		StorePanel panel = panelObj.AddComponent<StorePanel>();
		panel.m_infoHolder = TestWorld.GuiElement("Info", panelObj);
		GameObject tabs = TestWorld.GuiElement("Tabs", null, -7f, 4f);
		s_tab = TestWorld.GuiMesh("StoreTab", tabs);
		TabSelected tab = TestWorld.Tappable<TabSelected>(s_tab);
		tab.m_panel = panel;
		tab.m_leftArrow = TestWorld.GuiElement("TabLeft", s_tab);
		tab.m_rightArrow = TestWorld.GuiElement("TabRight", s_tab);
		panel.m_tab = s_tab;
		// The PanelManager knows one panel and the tab holder, so tapping s_tab opens the store
		// panel and tapping it again closes it.
		PanelManager panels = new GameObject("PanelManager").AddComponent<PanelManager>();
		panels.m_panels = new List<GameObject> { panelObj };
		panels.m_tabHolder = tabs;

		GameObject holder = TestWorld.GuiElement("StoreHolder", panelObj);
		s_store = holder.AddComponent<Store>();
		s_store.m_storeSounds = new List<Store.StoreSounds>();
		s_store.m_backButton = TestWorld.GuiMesh("BackButton", holder, -6f, 4f);
		// The back button gets a BoxCollider, but the tests go back with the Escape key and read
		// only whether the button is active.
		s_store.m_backButton.AddComponent<BoxCollider>();
		s_topRight = TestWorld.GuiElement("TopRightInfo", holder, 5f, 4f);
		TestWorld.GuiText("Text", s_topRight);
		s_store.m_topRightInfo = s_topRight;
		s_store.m_topRightIcon = TestWorld.GuiMesh("TopRightIcon", holder, 7f, 4f);

		// Three rows of three slots: a page is one row.
		s_display = TestWorld.GuiElement("StoreDisplay", holder).AddComponent<StoreDisplay>();
		// The display is marked forIphone and handed to m_storeDisplayIphone below, so it is the
		// display the store fills.
		s_display.forIphone = true;
		s_display.rows = new List<StoreRow>();
		// With three rows, the categories take two pages and two page dots.
		for (int r = 0; r < 3; r++)
		{
			GameObject row = TestWorld.GuiElement("Row" + r, s_display.gameObject);
			for (int i = 0; i < 3; i++) Slot(row, -3f + 3f * i);
			s_display.rows.Add(row.AddComponent<StoreRow>());
		}
		s_dots = TestWorld.GuiElement("PageIndicator", holder, 0f, -3f).AddComponent<PageIndicator>();
		// The page dot is registered as an asset and given a MeshRenderer, so the indicator can
		// make one dot per page and FilledDot can read each dot's texture.
		GameObject dot = Host.Asset(new GameObject("PageDot"));
		dot.AddComponent<MeshRenderer>();
		s_dots.m_pageIconPrefab = dot;
		s_dots.m_filledTexture = s_filled;
		s_dots.m_emptyTexture = s_empty;
		s_display.pageIndicator = s_dots;
		s_store.m_storeDisplayIphone = s_display;
		Page left = TestWorld.Tappable<Page>(TestWorld.GuiMesh("ScrollPageLeft", holder, -5.5f));
		left.store = holder;
		// Only the left arrow sets its direction to -1; the right arrow keeps its default.
		left.direction = -1;
		Page right = TestWorld.Tappable<Page>(TestWorld.GuiMesh("ScrollPageRight", holder, 5.5f));
		right.store = holder;
		s_left = left.gameObject;
		s_right = right.gameObject;

		// The buy prompt prefab, in front of the slots.
		GameObject prompt = Host.Asset(TestWorld.GuiElement("BuyPrompt", null, 0f, 0f, -3f));
		BuyPrompt buy = prompt.AddComponent<BuyPrompt>();
		buy.m_itemName = TestWorld.GuiText("ItemName", prompt);
		buy.m_itemCount = TestWorld.GuiText("Count", prompt);
		buy.m_cost = TestWorld.GuiText("Cost", prompt);
		buy.m_itemIcon = TestWorld.GuiMesh("Icon", prompt);
		Upwards("IncCount", prompt, 2f, 1f, "IncrementItemCount");
		Upwards("DecCount", prompt, -2f, 1f, "DecrementItemCount");
		Upwards("Buy", prompt, -2f, -2f, "BuyItem");
		Upwards("Close", prompt, 2f, -2f, "Close");
		s_store.m_buyPopup = prompt;

		// The pause menu: three main buttons and eight settings buttons.
		GameObject menuObj = TestWorld.GuiElement("Menu", null, 7.7f, 0f, 5f);
		s_menu = menuObj.AddComponent<Menu>();
		s_menu.m_mainButtonHolder = TestWorld.GuiElement("Main", menuObj);
		s_menu.m_settingsButtonHolder = TestWorld.GuiElement("Settings", menuObj);
		s_menu.m_buttons = new List<GameObject>();
		s_menu.m_settingsButtons = new List<GameObject>();
		// The first three buttons go under the main holder at y 4, 3 and 2; the other eight go
		// under the settings holder at y 4 down to -3, since their index is shifted back by three.
		for (int i = 0; i < 11; i++)
		{
			GameObject buttonHolder = i < 3 ? s_menu.m_mainButtonHolder : s_menu.m_settingsButtonHolder;
			MenuButton b = TestWorld.Tappable<MenuButton>(TestWorld.GuiMesh("MenuButton" + i, buttonHolder, 0f, 4f - (i < 3 ? i : i - 3)));
			b.m_text = TestWorld.GuiText("Text", b.gameObject);
			b.m_longStringText = TestWorld.GuiText("LongText", b.gameObject);
			(i < 3 ? s_menu.m_buttons : s_menu.m_settingsButtons).Add(b.gameObject);
		}
	}

	// A fresh game on the selection scene, with the fat bucks given.
	static void Selection(int fatBucks)
	{
		// Runs in this order: a fresh world, item prefabs registered from the StoreItems CSV, the
		// title scene, then the selection scene built by BuildStoreScene.
		TestWorld.Fresh();
		// The item prefabs (engine assets) that equipping an item loads.
		Host.Build(() =>
		{
			foreach (Dictionary<string, string> row in CSVReader.ReadCSVFile("TextAssets/StoreItems")) TestWorld.RegisterItemPrefab(row["ItemName"]);
		});
		TestWorld.Title();
		// Only 2_Selection is built by this class; every other scene name goes to Boot.BuildScene.
		Host.SceneBuilder = s => { if (s == "2_Selection") BuildStoreScene(); else Boot.BuildScene(s); };
		Host.LoadScene("2_Selection");
		Host.Run(0.5f);
		// The balance is reset before the gift, so it is exactly fatBucks whatever the loaded game
		// held.
		InventoryManager.Get().ResetFatBucks();
		InventoryManager.Get().GiveFatBucks(fatBucks);
	}
	/// <summary>
	/// Half a second of game time after the tap lets the tapped object react before the test reads
	/// the screen.
	/// </summary>
	static void Tap(GameObject go) { Host.Tap(go); Host.Run(0.2f); }
	static void OpenStore() { Tap(s_tab); Host.Run(0.5f); }

	// ---- what the player sees
	static List<StoreItemSelection> OnScreen() { return s_display.GetOnScreenItems(); }
	static string Name(StoreItemSelection s)
	{
		// The item view shows the item name; otherwise the short non-item name is used, falling
		// back to the long one when the short one is empty.
		if (s.m_itemHolder.activeSelf) return s.m_itemName.text;
		return s.m_nonItemName.text != "" ? s.m_nonItemName.text : s.m_nonItemNameLong.text;
	}
	/// <summary>
	/// Returns null when no slot on screen has that name, so callers that read .gameObject throw.
	/// </summary>
	static StoreItemSelection SlotNamed(string name)
	{
		foreach (StoreItemSelection s in OnScreen()) if (Name(s) == name) return s;
		return null;
	}
	static List<string> Names()
	{
		List<string> names = new List<string>();
		foreach (StoreItemSelection s in OnScreen()) names.Add(Name(s));
		return names;
	}
	/// <summary>
	/// Gives the index of the first dot showing the filled texture, or -1 if none does.
	/// </summary>
	static int FilledDot()
	{
		for (int i = 0; i < s_dots.transform.childCount; i++)
			if (s_dots.transform.GetChild(i).renderer.material.mainTexture == s_filled) return i;
		return -1;
	}
	/// <summary>
	/// Null once the prompt has closed, which the tests use to check that buying or closing removed
	/// it.
	/// </summary>
	static BuyPrompt Prompt() { return Object.FindObjectOfType<BuyPrompt>(); }
	/// <summary>
	/// Null when no popup is open.
	/// </summary>
	static string PopupTitle() { GameObject p = TestWorld.Popup(); return p == null ? null : TestWorld.Text(p, "Title"); }
	static int Fat() { return InventoryManager.Get().GetFatBucks(); }
	static int Count(string item) { return Store.GetItemWithName(item).count; }
	static string S(string key) { return StringTranslator.GetString(key); }

	// ---- browse
	[Fact]
	public void BrowseCategoriesPagesAndBack()
	{
		Selection(0);
		OpenStore();
		// The first category page holds three slots: the exchange, the leader and the locked
		// hacker.
		Assert.Equal(new List<string> { S("GO_TO_EXCHANGE"), S("LEADER_NAME"), S("LOCKED_HACKER_NAME") }, Names());
		Assert.Equal(2, s_dots.transform.childCount);
		Assert.Equal(0, FilledDot());
		// On the first page only the right arrow shows; on the last page only the left one.
		Assert.True(s_right.activeSelf);
		Assert.False(s_left.activeSelf);

		// The extra second lets the page slide finish before the dots and names are read.
		Tap(s_right);
		Host.Run(1f);
		Assert.Equal(1, FilledDot());
		Assert.Contains(S("LOCKED_WHEELMAN_NAME"), Names());
		Assert.DoesNotContain(S("GO_TO_EXCHANGE"), Names());
		Assert.True(s_left.activeSelf);
		Assert.False(s_right.activeSelf);
		Tap(s_left);
		Host.Run(1f);
		Assert.Equal(0, FilledDot());
		Assert.Contains(S("GO_TO_EXCHANGE"), Names());

		// A robber's category: its items, the back button and its name at the top right.
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		Assert.Equal(S("LEADER_NAME"), TestWorld.Text(s_topRight, "Text"));
		Assert.True(s_store.m_backButton.activeSelf);
		Assert.Equal(new List<string> { S("SafeTool_NAME"), S("DisguiseTool_NAME"), S("SneakSprint_NAME") }, Names());
		// SafeTool shows its lock here because this test never unlocks it.
		Assert.True(SlotNamed(S("SafeTool_NAME")).m_lockedIcon.activeSelf);

		// The back key ("StoreBack") returns to the categories; the exchange slot opens the exchange.
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.2f);
		Assert.False(s_store.m_backButton.activeSelf);
		Assert.Contains(S("LEADER_NAME"), Names());
		Tap(SlotNamed(S("GO_TO_EXCHANGE")).gameObject);
		Assert.Equal(S("GO_TO_EXCHANGE"), TestWorld.Text(s_topRight, "Text"));
		StoreItemSelection pack = SlotNamed(S("BUY_FAT_BUCKS_100_NAME"));
		// Exchange packs show a dollar price and hide the fat bucks icon.
		Assert.Equal("$0.99", pack.m_itemCostValue.text);
		Assert.False(pack.m_fatBucksIcon.activeSelf);

		// Closing the panel hides the store.
		Tap(s_tab);
		Host.Run(0.5f);
		Assert.False(s_display.rows[0].gameObject.activeSelf);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void SwitchToExchangeOpensTheExchange()
	{
		Selection(0);
		GameObject button = null;
		Host.Build(() =>
		{
			button = TestWorld.GuiMesh("ExchangeButton", null, 0f, -4f);
			button.AddComponent<MeshCollider>();
			SwitchToExchange exchange = button.AddComponent<SwitchToExchange>();
			exchange.m_buttonRenderer = button.GetComponent<MeshRenderer>();
			exchange.m_buttonText = TestWorld.GuiMesh("Text", button).GetComponent<MeshRenderer>();
			TestWorld.Tappable(button, exchange);
		});
		Host.Run(0.2f);
		// The exchange button's collider is off once the scene has run, so the test turns it back
		// on before tapping.
		Assert.False(button.GetComponent<MeshCollider>().enabled);
		button.GetComponent<MeshCollider>().enabled = true;
		Tap(button);
		Assert.Equal(S("GO_TO_EXCHANGE"), TestWorld.Text(s_topRight, "Text"));
		Assert.Contains(S("BUY_FAT_BUCKS_500_NAME"), Names());
		Assert.Empty(Host.Exceptions);
	}

	// ---- buy with fat bucks
	[Fact]
	public void BuyAnItemWithFatBucks()
	{
		Selection(100);
		// Unlocking SafeTool first is what lets the buy prompt open; ALockedItemCannotBeBought
		// shows the locked case.
		Store.UnlockItem("SafeTool", false, null);
		OpenStore();
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		StoreItemSelection safe = SlotNamed(S("SafeTool_NAME"));
		// An owned count of zero is shown as 0/∞.
		Assert.Equal("0/∞", safe.m_itemCount.text);
		Tap(safe.gameObject);
		BuyPrompt prompt = Prompt();
		Assert.Equal(S("SafeTool_NAME"), prompt.m_itemName.text);
		Assert.Equal("1", prompt.m_itemCount.text);
		Assert.Equal("10", prompt.m_cost.text);
		// Count trace: starting at 1, two increases and one decrease give 2, at 10 each a cost of
		// 20, leaving 100 - 20 = 80.
		Tap(prompt.transform.Find("IncCount").gameObject);
		Tap(prompt.transform.Find("IncCount").gameObject);
		Tap(prompt.transform.Find("DecCount").gameObject);
		Assert.Equal("2", prompt.m_itemCount.text);
		Assert.Equal("20", prompt.m_cost.text);
		Tap(prompt.transform.Find("Buy").gameObject);

		Assert.Null(Prompt());
		Assert.Equal(80, Fat());
		Assert.Equal("2/∞", SlotNamed(S("SafeTool_NAME")).m_itemCount.text);
		// The purchase is saved at once: the saved balance and SafeTool's saved count match the
		// screen.
		Assert.Equal(80, TestWorld.SavedData()["Inventory"]["fatBucks"].AsInt);
		JSONNode items = TestWorld.SavedData()["Inventory"]["Items"];
		// The assertion runs only on the SafeTool entry; other entries are skipped.
		for (int i = 0; i < items.Count; i++)
			if (items[i]["name"] == "SafeTool") Assert.Equal(2, items[i]["count"].AsInt);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void TheCountStaysBetweenOneAndNinetyNineAndCloseBuysNothing()
	{
		Selection(5000);
		Store.UnlockItem("SafeTool", false, null);
		OpenStore();
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		Tap(SlotNamed(S("SafeTool_NAME")).gameObject);
		GameObject dec = Prompt().transform.Find("DecCount").gameObject, inc = Prompt().transform.Find("IncCount").gameObject;
		// Decreasing from 1 leaves 1, the lower bound.
		Tap(dec);
		Assert.Equal("1", Prompt().m_itemCount.text);
		// A hundred increases, one frame each, stop at the upper bound of 99, costing 99 × 10 =
		// 990.
		for (int i = 0; i < 100; i++) { Host.Tap(inc); Host.Step(); }
		Assert.Equal("99", Prompt().m_itemCount.text);
		Assert.Equal("990", Prompt().m_cost.text);
		// Close removes the prompt without charging or giving anything.
		Tap(Prompt().transform.Find("Close").gameObject);
		Assert.Null(Prompt());
		Assert.Equal(5000, Fat());
		Assert.Equal(0, Count("SafeTool"));
	}

	[Fact]
	public void GamepadButtonsAnswerTheBuyPromptAndAHeldIncreaseRepeats()
	{
		Selection(5000);
		// A VirtualController is built before the buttons are set, so the gamepad presses below
		// have something to read them.
		Host.Build(() => new GameObject("VirtualController").AddComponent<VirtualController>());
		// the buy prompt prefab's gamepad buttons: R1 held raises the count, Cross buys
		InputAction inc = s_store.m_buyPopup.transform.Find("IncCount").GetComponent<InputAction>();
		InputAction buy = s_store.m_buyPopup.transform.Find("Buy").GetComponent<InputAction>();
		// The chained assignment sets all three flags true: both buttons answer the gamepad and
		// the increase repeats while held.
		inc.m_gamePadSelection = buy.m_gamePadSelection = inc.ActivateWhenButtonIsHeld = true;
		inc.m_gamePadButton = VirtualController.Button.R1;
		buy.m_gamePadButton = VirtualController.Button.Cross;
		Store.UnlockItem("SafeTool", false, null);
		OpenStore();
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		Tap(SlotNamed(S("SafeTool_NAME")).gameObject);
		Host.PressButton("R1", true);
		Host.Run(1.5f);
		Host.PressButton("R1", false);
		Host.Run(0.5f);
		Assert.Equal("6", Prompt().m_itemCount.text); // one more every 0.3 s of the 1.5 s held
		Host.PressButton("Cross", true);
		Host.Step();
		Host.PressButton("Cross", false);
		Host.Run(0.5f);
		Assert.Null(Prompt());
		// Six SafeTools at 10 each: 5000 - 60 = 4940.
		Assert.Equal(4940, Fat());
		Assert.Equal(6, Count("SafeTool"));
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ALockedItemCannotBeBought()
	{
		Selection(100);
		OpenStore();
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		// Tapping a locked item opens neither the prompt nor a popup.
		Tap(SlotNamed(S("DisguiseTool_NAME")).gameObject);
		Assert.Null(Prompt());
		Assert.Null(TestWorld.Popup());
		// BuyItem called directly on the locked item also returns false and leaves the balance at
		// 100.
		Assert.False(s_store.BuyItem(Store.GetItemWithName("DisguiseTool")));
		Assert.Equal(100, Fat());
	}

	[Fact]
	public void ShortOfFatBucksShowsOutOfFatBucksWithTheWayToTheExchange()
	{
		Selection(15);
		Store.UnlockItem("SafeTool", false, null);
		OpenStore();
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		Tap(SlotNamed(S("SafeTool_NAME")).gameObject);
		// The count is raised to 2, costing 20, more than the 15 held, so the buy fails.
		Tap(Prompt().transform.Find("IncCount").gameObject);
		Tap(Prompt().transform.Find("Buy").gameObject);

		Assert.Null(Prompt());
		Assert.Equal(15, Fat());
		Assert.Equal(0, Count("SafeTool"));
		GameObject popup = TestWorld.Popup();
		Assert.Equal(S("OUT_OF_FAT_BUCKS"), TestWorld.Text(popup, "Title"));
		Assert.Equal(S("GO_TO_EXCHANGE"), TestWorld.Text(popup, "Button2/Text"));
		// The popup's second button opens the exchange, where the fat bucks packs are listed.
		Tap(popup.transform.Find("Button2").gameObject);
		Host.Run(0.5f);
		Assert.Null(TestWorld.Popup());
		Assert.Equal(S("GO_TO_EXCHANGE"), TestWorld.Text(s_topRight, "Text"));
		Assert.Contains(S("BUY_FAT_BUCKS_100_NAME"), Names());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void AHintPopupsItemIconOpensTheBuyPrompt()
	{
		Selection(100);
		Store.UnlockItem("SafeTool", false, null);
		// The hint popup is filled from the optional items of Generic_Cops_SquareAndAlleys, whose
		// first item is SafeTool.
		MissionManager.Get().SetHintItems(MissionManager.Get().GetOptionalItems("Generic_Cops_SquareAndAlleys"));
		MissionManager.Get().CreateHintPopup();
		GameObject hint = TestWorld.Popup();
		Assert.Equal("SafeTool", TestWorld.Text(hint, "Item1/Name"));
		// Tapping the item's icon closes the hint and opens the buy prompt for that item; one
		// SafeTool then costs 10 of the 100.
		Tap(hint.transform.Find("Item1/Icon").gameObject);
		Assert.Null(TestWorld.Popup());
		Assert.Equal(S("SafeTool_NAME"), Prompt().m_itemName.text);
		Tap(Prompt().transform.Find("Buy").gameObject);
		Assert.Equal(90, Fat());
		Assert.Equal(1, Count("SafeTool"));
		Assert.Empty(Host.Exceptions);
	}

	// ---- in-app purchases
	[Fact]
	public void AnUnpaidPurchaseShowsProgressThenFailureAndDeliversNothing()
	{
		Selection(0);
		OpenStore();
		Tap(SlotNamed(S("GO_TO_EXCHANGE")).gameObject);
		// Host.Tap with a single step, not Tap, so the in-progress popup is read before the unpaid
		// purchase turns it into a failure.
		Host.Tap(SlotNamed(S("BUY_FAT_BUCKS_100_NAME")).gameObject);
		Host.Step();
		Assert.Equal(S("IAP_INPROG_TITLE"), PopupTitle());
		Host.Run(0.5f);
		Assert.Equal(S("IAP_FAILED_TITLE"), PopupTitle());
		// Dismissing the failure popup leaves no popup and the balance unchanged at zero.
		Tap(TestWorld.Popup().transform.Find("SingleButton").gameObject);
		Assert.Null(TestWorld.Popup());
		Assert.Equal(0, Fat());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void APaidFatBucksPackAndPackageDeliverTheirContents()
	{
		Selection(0);
		foreach (string item in new[] { "SafeTool", "DisguiseTool", "SneakSprint" }) Store.UnlockItem(item, false, null);
		OpenStore();
		Tap(SlotNamed(S("GO_TO_EXCHANGE")).gameObject);
		// Each paid purchase is marked just before its tap; without the mark the purchase fails as
		// in the test above.
		StoreKitInterfacer.instance.MarkNextPurchasePaid();
		Tap(SlotNamed(S("BUY_FAT_BUCKS_500_NAME")).gameObject);
		Host.Run(0.5f);
		Assert.Equal(S("IAP_SUCCEEDED_TITLE"), PopupTitle());
		Assert.Equal(500, Fat());
		Assert.Equal(500, TestWorld.SavedData()["Inventory"]["fatBucks"].AsInt);
		Tap(TestWorld.Popup().transform.Find("SingleButton").gameObject);

		// The leader's bundle, on the second page of the leader's items.
		Host.PressKey(KeyCode.Escape);
		Host.Run(0.2f);
		Tap(SlotNamed(S("LEADER_NAME")).gameObject);
		Tap(s_right);
		Host.Run(1f);
		StoreKitInterfacer.instance.MarkNextPurchasePaid();
		Tap(SlotNamed(S("LEADER_PACK_NAME")).gameObject);
		Host.Run(0.5f);
		Assert.Equal(S("IAP_SUCCEEDED_TITLE"), PopupTitle());
		// The pack gives three of each leader item and no fat bucks, so the balance stays 500.
		foreach (string item in new[] { "SafeTool", "DisguiseTool", "SneakSprint" }) Assert.Equal(3, Count(item));
		Assert.Equal(500, Fat());
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void ABoroughPurchaseUnlocksItsItemsAndItsBitmaskIsSavedAndReadBack()
	{
		Selection(0);
		// Mission progress is set before the offer is built; after the paid purchase
		// Bronx_Pawnshop is expected to be unlocked.
		MissionManager.Get().SetMissionState("Tutorial_Pathing", LevelSelection.LevelSelectState.COMPLETED_1);
		MissionManager.Get().SetMissionState("Generic_Cops_SquareAndAlleys", LevelSelection.LevelSelectState.UNLOCKED);
		GameObject buy = null;
		Host.Build(() =>
		{
			OptionalItems offer = TestWorld.GuiElement("BoroughOffer", null, 0f, -4f, -4f).AddComponent<OptionalItems>();
			offer.m_itemIcon = TestWorld.GuiMesh("Icon", offer.gameObject);
			offer.m_item = "UNLOCK_BRONX";
			buy = TestWorld.Tappable<PuchasePromptAction>(TestWorld.GuiMesh("Purchase", offer.gameObject)).gameObject;
		});
		// The first purchase is unpaid: it fails and the borough stays unbought.
		Tap(buy);
		Host.Run(0.5f);
		Assert.Equal(S("IAP_FAILED_TITLE"), PopupTitle());
		Assert.False(s_store.HasBoroughBeenPurchased("BRONX"));
		Tap(TestWorld.Popup().transform.Find("SingleButton").gameObject);

		StoreKitInterfacer.instance.MarkNextPurchasePaid();
		Tap(buy);
		Host.Run(0.5f);
		Assert.Equal(S("IAP_SUCCEEDED_TITLE"), PopupTitle());
		Assert.True(s_store.HasBoroughBeenPurchased("BRONX"));
		Assert.Equal(LevelSelection.LevelSelectState.UNLOCKED, MissionManager.Get().GetMissionState("Bronx_Pawnshop"));
		// The UNLOCK_BRONX entry itself is still marked locked after the purchase.
		Assert.True(Store.GetItemWithName("UNLOCK_BRONX").m_isLocked);
		// Each unlocked item takes a free slot of the leader's: none replaces another.
		RobberInfo leader = InventoryManager.Get().GetRobberInfo(RobberInfo.ACCOMPLICE_TYPE.LEADER);
		List<string> slots = new List<string>();
		for (int i = 0; i < 3; i++) slots.Add(leader.GetItemName(i));
		Assert.Equal(new List<string> { "SafeTool", "DisguiseTool", "SneakSprint" }, slots);
		// One bought borough saves a purchase history of 1.
		Assert.Equal(1, TestWorld.SavedData()["PurchaseHistory"]["PurchaseHistory"].AsInt);

		// A restart and a rebuilt selection scene check that the saved history is read back: BRONX
		// bought, QUEENS not, and DisguiseTool still unlocked.
		TestWorld.Restart();
		Host.SceneBuilder = s => { if (s == "2_Selection") BuildStoreScene(); else Boot.BuildScene(s); };
		Host.LoadScene("2_Selection");
		Host.Run(0.5f);
		Assert.True(s_store.HasBoroughBeenPurchased("BRONX"));
		Assert.False(s_store.HasBoroughBeenPurchased("QUEENS"));
		Assert.False(Store.GetItemWithName("DisguiseTool").m_isLocked);
		Assert.Empty(Host.Exceptions);
	}

	[Fact]
	public void RestorePurchasesFromTheMenuRestoresNothing()
	{
		Selection(0);
		// The second main button switches to the settings buttons; the second of these carries the
		// restore purchases text.
		Tap(s_menu.m_buttons[1]);
		Assert.Equal(S("RESTORE_PURCHASE_TEXT"), s_menu.m_settingsButtons[1].GetComponent<MenuButton>().m_longStringText.text);
		// Restoring with nothing bought shows no popup and changes no balance, borough or item
		// count.
		Tap(s_menu.m_settingsButtons[1]);
		Host.Run(0.5f);
		Assert.Null(TestWorld.Popup());
		Assert.Equal(0, Fat());
		Assert.False(s_store.HasBoroughBeenPurchased("BRONX"));
		Assert.Equal(0, Count("SafeTool"));
		Assert.Empty(Host.Exceptions);
	}
}
