/*
 * Toggles display of the level's optimal robber path and handles paying for a mission's first
 * reveal. Once a mission is marked revealed, the action only switches the path on and off. Before
 * that, it spends an owned RevealPath item, or offers a free use or a purchase through a popup.
 * Accepting a popup sets waitingForPurchase, and Update then polls each frame until an item or
 * free use is there and grants the reveal.
 */
using UnityEngine;
using System.Collections.Generic;

public class RevealPath : Action {

	public Texture2D revealOnTex;
	public Texture2D revealOffTex;
	bool showingPath = false;
	bool waitingForPurchase;
	/// <summary>
	/// Set in Start; the static popup callbacks reach the live object through it.
	/// </summary>
	public static RevealPath Instance;

	/// <summary>
	/// Static, so free uses are shared by every instance.
	/// </summary>
	public static int freeCount = 3;

	// Use this for initialization
	void Start () {
		Instance = this;
		waitingForPurchase = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (waitingForPurchase) {
			var item = Store.GetItemWithName ("RevealPath");
			// Every grant here lowers freeCount by one and also spends one owned item when there
			// is one, then saves.
			if(item.count > 0 || FreeUsesAvailable()) {
				MissionManager.Get().SetMissionRevealed (Application.loadedLevelName, true);
				ShowPath();
				if(item.count > 0)
					item.count--;
				waitingForPurchase = false;
				freeCount--;
				SaveManager.Save();
			}
		}
	}

	protected override void BeginAction ()
	{
		if(MissionManager.Get().IsMissionRevealed(Application.loadedLevelName)) {
			if(showingPath)
				HidePath();
			else
				ShowPath ();
		} else {
			var item = Store.GetItemWithName ("RevealPath");
			if(item.count > 0) {
				MissionManager.Get().SetMissionRevealed (Application.loadedLevelName, true);
				ShowPath();
				item.count--;
				waitingForPurchase = false;
			}
			else if(FreeUsesAvailable()) {
				List<Popup.ButtonInfo> buts = new List<Popup.ButtonInfo>();
				var but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_YES");
				// Yes only sets the waiting flag; Update performs the grant.
				but.m_buttonSelected = new Popup.ButtonSelectedDelegate(GiveItem);
				buts.Add (but);
				but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_OK");
				buts.Add (but);
				// The message key carries the remaining count, so freeCount 3 gives
				// POPUP_NO_REVEAL_FREE_3.
				string msg = "POPUP_NO_REVEAL_FREE_";
				msg += freeCount;
				PopupCreator.CreatePopup(StringTranslator.GetString("POPUP_NO_REVEAL_TITLE"), StringTranslator.GetString(msg), buts, 0.9f); 
			} else {
				List<Popup.ButtonInfo> buts = new List<Popup.ButtonInfo>();
				var but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_BUY");
				but.m_buttonSelected = new Popup.ButtonSelectedDelegate(BuyItem);
				buts.Add (but);
				but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_OK");
				buts.Add (but);
				PopupCreator.CreatePopup(StringTranslator.GetString("POPUP_NO_REVEAL_TITLE"), StringTranslator.GetString("POPUP_NO_REVEAL_MSG"), buts); 
			}
		}

	}

	private static void BuyItem (object obj) {
		// Waits for the purchase only when the store reports that BuyItem succeeded.
		if (Store.Get ().BuyItem (Store.GetItemWithName ("REVEAL_PATH_PACK"), true))
				Instance.waitingForPurchase = true;
	}

	private static void GiveItem(object obj) {
		Instance.waitingForPurchase = true;
	}

	private void ShowPath() {
		// Clears any earlier reveal state before the optimal paths are rebuilt and the on texture
		// is set.
		RobberPathRenderer.OnDisabledRevealPath ();
		showingPath = true;
		LevelBuilder.Instance.RecoverOptimalPaths ();
		renderer.material.mainTexture = revealOnTex;
		RobberPathRenderer.OnRevealPath ();
	}
	private void HidePath() {
		showingPath = false;
		LevelBuilder.Instance.ClearOptimalPaths ();
		renderer.material.mainTexture = revealOffTex;
		// Also asks the game manager on the MGMT-tagged object to clear its path.
		GameObject.FindGameObjectWithTag ("MGMT").GetComponent<CNR_GameManager> ().ClearPath ();
		RobberPathRenderer.OnDisabledRevealPath ();
	}

	/// <summary>
	/// Only resets the icon and the flag for revealed missions; it leaves the paths as they are.
	/// </summary>
	public void SetRevealOff()
	{
		if (MissionManager.Get ().IsMissionRevealed (Application.loadedLevelName)) {
			renderer.material.mainTexture = revealOffTex;
			showingPath = false;
		}
	}
	
	/// <summary>
	/// Works like BeginAction without the free-use offer: with no item owned, it goes straight to
	/// the buy popup.
	/// </summary>
	public void GivePlayerOptionToBuy()
	{
		if(MissionManager.Get().IsMissionRevealed(Application.loadedLevelName)) {
			if(showingPath)
				HidePath();
			else
				ShowPath ();
		} else {
			var item = Store.GetItemWithName ("RevealPath");
			if(item.count > 0) {
				MissionManager.Get().SetMissionRevealed (Application.loadedLevelName, true);
				ShowPath();
				item.count--;
				waitingForPurchase = false;
			}
			else {
				List<Popup.ButtonInfo> buts = new List<Popup.ButtonInfo>();
				var but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_BUY");
				but.m_buttonSelected = new Popup.ButtonSelectedDelegate(BuyItem);
				buts.Add (but);
				but = new Popup.ButtonInfo();
				but.m_text = StringTranslator.GetString("POPUP_OK");
				buts.Add (but);
				PopupCreator.CreatePopup(StringTranslator.GetString("POPUP_NO_REVEAL_TITLE"), StringTranslator.GetString("POPUP_NO_REVEAL_MSG"), buts); 
			}
		}
		
	}

	public void HideIcon()
	{
		renderer.enabled = false;
	}

	public static bool FreeUsesAvailable() {
		return freeCount > 0;
	}
}
