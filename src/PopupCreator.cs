using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Builds the game's popups and shows them one at a time. A popup is made at once and returned,
/// but a popup made while another is up waits hidden in a queue; it is shown when the one in front
/// reports itself gone through PopupDestroyed (Popup.Dismiss, or a bail popup moving to the
/// background), or when ShowNextPopup is called with none in front.
///
/// Each popup is built in the plainest form: a root object carrying the project's own popup
/// component, a "Background" that catches taps behind it, "Title" and "Message" TextMeshes, and the
/// buttons "Button1", "Button2" ... and "SingleButton" as direct children (PopupButtonSelected looks
/// up the popup on its parent). A button has a collider on the GUI layer, an InputAction that starts
/// its PopupButtonSelected when the button is tapped, a "Backdrop" and a "Text" TextMesh. The popup
/// is placed in front of the GUI camera when one exists.
///
/// Texts are shown as given: the callers pass translated strings. Only the texts made here (the bail
/// popup) and the four-string form, which is given plain words or keys, go through StringTranslator.
/// </summary>
public static class PopupCreator
{
	/// <summary>
	/// Distance in front of the GUI camera. Notifications sit at 2, so they cover popups.
	/// </summary>
	private const float POPUP_DISTANCE = 5.0f;

	private const float BUTTON_Y = -2.4f;
	private const float BUTTON_SPACING = 4.0f;
	private const float TEXT_SIZE = 0.1f;
	private const float TITLE_SIZE = 0.14f;

	private class QueuedPopup
	{
		public GameObject m_popup;
		public bool m_isBail;
		public bool m_background;
	}

	private class BailRequest
	{
		public RobberInfo m_robber;
		public GameObject m_popup;
	}

	private static List<QueuedPopup> m_queue = new List<QueuedPopup>();
	private static GameObject m_current = null;

	/// <summary>
	/// Set when a button of a popup that is not the one in front is used (a bail popup waiting in
	/// the background): its Dismiss then reports a popup gone that no longer holds the front place.
	/// </summary>
	private static bool m_ignoreNextDestroyed = false;

	// ------------------------------------------------------------------ entry points

	public static GameObject CreatePopup(string title, string text, List<Popup.ButtonInfo> buttons)
	{
		return CreatePopup(title, text, buttons, 1.0f);
	}

	/// <summary>
	/// textScale scales the message text, so a long message can be set smaller (0.9).
	/// </summary>
	public static GameObject CreatePopup(string title, string text, List<Popup.ButtonInfo> buttons, float textScale)
	{
		GameObject root = NewRoot("GeneralPopup");
		GeneralPopup popup = root.AddComponent<GeneralPopup>();
		popup.m_titleMessage = AddText(root, "Title", new Vector3(0.0f, 2.4f, -0.1f), TITLE_SIZE);
		popup.m_message = AddText(root, "Message", new Vector3(0.0f, 0.5f, -0.1f), TEXT_SIZE * textScale);
		AddButtons(root, popup, buttons);

		popup.SetMessage(title, text, buttons);
		return Enqueue(root, false, false);
	}

	public static GameObject CreatePopup(string title, string text, List<Popup.ButtonInfo> buttons, Texture2D icon)
	{
		GameObject root = NewRoot("GeneralPopupIcon");
		GeneralPopupIcon popup = root.AddComponent<GeneralPopupIcon>();
		BuildIconPopup(root, popup, buttons);

		popup.SetMessage(title, text, buttons, icon);
		return Enqueue(root, false, false);
	}

	/// <summary>
	/// A title, a line under it and the message; the line is left out when empty.
	/// </summary>
	public static GameObject CreatePopup(string title, string subtitle, string text, List<Popup.ButtonInfo> buttons)
	{
		string message = StringTranslator.GetString(text);
		if (!string.IsNullOrEmpty(subtitle))
		{
			message = StringTranslator.GetString(subtitle) + "\n" + message;
		}
		return CreatePopup(StringTranslator.GetString(title), message, buttons, 1.0f);
	}

	/// <summary>
	/// The hint popup: text holds the header and the footer split by ';', and each icon and name
	/// fills one item slot between them.
	/// </summary>
	public static GameObject CreatePopupWithButtons(string title, string text, List<Popup.ButtonInfo> buttons, List<Texture2D> icons, List<string> names)
	{
		GameObject root = NewRoot("GeneralPopupButtons");
		GeneralPopupButtons popup = root.AddComponent<GeneralPopupButtons>();
		popup.m_titleMessage = AddText(root, "Title", new Vector3(0.0f, 2.6f, -0.1f), TITLE_SIZE);
		popup.m_headerMessage = AddText(root, "Header", new Vector3(0.0f, 1.6f, -0.1f), TEXT_SIZE);
		popup.m_footerMessage = AddText(root, "Footer", new Vector3(0.0f, -1.3f, -0.1f), TEXT_SIZE);

		int itemCount = Mathf.Max(4, names.Count);
		popup.m_items = new GameObject[itemCount];
		for (int i = 0; i < itemCount; ++i)
		{
			float x = (i - (itemCount - 1) * 0.5f) * 2.2f;
			GameObject item = NewChild(root, "Item" + (i + 1), new Vector3(x, 0.3f, -0.1f));
			GameObject itemIcon = NewChild(item, "Icon", Vector3.zero);
			itemIcon.AddComponent<MeshRenderer>();
			// A tap on the icon starts its HintItemSelected, which reads the Name beside it.
			itemIcon.AddComponent<BoxCollider>().size = new Vector3(1.8f, 1.8f, 0.2f);
			AddTap(itemIcon, itemIcon.AddComponent<HintItemSelected>());
			AddText(item, "Name", new Vector3(0.0f, -0.8f, 0.0f), TEXT_SIZE * 0.8f);
			// SetMessage shows the items it fills.
			item.SetActive(false);
			popup.m_items[i] = item;
		}
		AddButtons(root, popup, buttons);

		// The header and footer are split on ';', which the text must hold.
		if (!text.Contains(";"))
		{
			text += ";";
		}
		popup.SetMessage(title, text, buttons, icons, names);
		return Enqueue(root, false, false);
	}

	/// <summary>
	/// Offers to post an arrested robber's bail. A background popup (an arrested crew member met
	/// when a level loads) stays behind the briefing while the player visits the store, and offers
	/// only to post bail; a foreground popup (a jailed slot tapped in the store) can also be closed.
	/// Posting without enough fat bucks opens the exchange instead.
	/// </summary>
	public static GameObject CreateBailAccomplice(RobberInfo robber, bool background)
	{
		string robberName = StringTranslator.GetString(robber.GetNameText());
		int bailAmount = robber.RobberBailInformation.BailAmount;

		string title = string.Format(StringTranslator.GetString("BAIL_TITLE"), robberName);
		string message = string.Format(StringTranslator.GetString("BAIL_MESSAGE"), bailAmount);

		GameObject root = NewRoot("BailPopup");
		GeneralPopupIcon popup = root.AddComponent<GeneralPopupIcon>();

		BailRequest request = new BailRequest();
		request.m_robber = robber;
		request.m_popup = root;

		List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
		if (!background)
		{
			Popup.ButtonInfo closeButton = new Popup.ButtonInfo();
			closeButton.m_text = StringTranslator.GetString("NO_TEXT");
			buttons.Add(closeButton);
		}
		Popup.ButtonInfo bailButton = new Popup.ButtonInfo();
		bailButton.m_text = StringTranslator.GetString("POST_BAIL_TEXT");
		bailButton.m_buttonSelected = PostBail;
		bailButton.m_obj = request;
		buttons.Add(bailButton);

		BuildIconPopup(root, popup, buttons);
		root.AddComponent<BailPopupBehavior>();

		popup.SetMessage(title, message, buttons, robber.GetTexture());
		return Enqueue(root, true, background);
	}

	/// <summary>
	/// The popup in front is gone (or has moved to the background): the next one is shown.
	/// </summary>
	public static void PopupDestroyed()
	{
		if (m_ignoreNextDestroyed)
		{
			m_ignoreNextDestroyed = false;
			return;
		}

		m_current = null;
		ShowNextPopup();
	}

	/// <summary>
	/// Shows the first waiting popup when none is in front. Popups destroyed while waiting (by a
	/// Dismiss of their own or a scene load) are dropped.
	/// </summary>
	public static void ShowNextPopup()
	{
		// A popup in front that a scene load destroyed compares equal to null, so it no longer holds
		// the place.
		if (m_current != null)
		{
			return;
		}

		while (m_queue.Count > 0)
		{
			QueuedPopup next = m_queue[0];
			m_queue.RemoveAt(0);

			if (next.m_popup == null)
			{
				continue;
			}

			// BailPopupBehavior reads its type from a static when it starts.
			if (next.m_isBail)
			{
				if (next.m_background)
				{
					BailPopupBehavior.OnCreateBackgroundPopup();
				}
				else
				{
					BailPopupBehavior.OnCreateForegroundPopup();
				}
			}

			m_current = next.m_popup;
			PlaceInFrontOfGUICamera(m_current);
			m_current.SetActive(true);
			return;
		}
	}

	// ------------------------------------------------------------------ bail

	private static void PostBail(object obj)
	{
		BailRequest request = (BailRequest)obj;

		// A popup waiting in the background no longer holds the front place, so its Dismiss must not
		// release the popup that does.
		if (request.m_popup != m_current)
		{
			m_ignoreNextDestroyed = true;
		}

		RobberInfo robber = request.m_robber;

		// The jail time may have run out while the popup was up.
		if (!robber.IsArrested)
		{
			BailPopupBehavior.OnPostedBail();
			return;
		}

		int bailAmount = robber.RobberBailInformation.BailAmount;
		if (InventoryManager.Get().TakeFatBucks(bailAmount))
		{
			robber.Release();

			if (AdManager.Apmetrix != null)
			{
				AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[]{EventEnums.ACCOMPLICE.ACCOMPLICE_BAIL.ToString(),
															Application.loadedLevelName,
															string.Empty,
															string.Empty,
															string.Empty,
															string.Empty,
															string.Empty,
															LevelManager.GetLoadedLevelIndex(),
															StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
															SystemInfo.deviceUniqueIdentifier});
			}

			BailPopupBehavior.OnPostedBail();
		}
		else
		{
			GameManager.PlaySound("sx_button_click_fail");
			BailPopupBehavior.OpenExchangeTab(null);
		}
	}

	// ------------------------------------------------------------------ building

	private static GameObject Enqueue(GameObject root, bool isBail, bool background)
	{
		QueuedPopup entry = new QueuedPopup();
		entry.m_popup = root;
		entry.m_isBail = isBail;
		entry.m_background = background;
		m_queue.Add(entry);

		ShowNextPopup();
		return root;
	}

	/// <summary>
	/// The root starts hidden, so its parts wake only when it is shown. It is built at the origin
	/// and moved in front of the camera when shown, so its children keep their local layout.
	/// </summary>
	private static GameObject NewRoot(string name)
	{
		GameObject root = new GameObject(name);
		root.SetActive(false);
		root.layer = LayerMask.NameToLayer("GUI");

		// Catches taps on the popup's face, so they do not reach what lies behind it.
		GameObject background = NewChild(root, "Background", Vector3.zero);
		background.transform.localScale = new Vector3(12.0f, 7.0f, 0.01f);
		BoxCollider backgroundCollider = background.AddComponent<BoxCollider>();
		backgroundCollider.size = new Vector3(1.0f, 1.0f, 10.0f);
		MeshRenderer backdrop = background.AddComponent<MeshRenderer>();
		backdrop.material.color = new Color(0.1f, 0.1f, 0.1f, 0.9f);
		return root;
	}

	private static GameObject NewChild(GameObject parent, string name, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		child.layer = parent.layer;
		child.transform.parent = parent.transform;
		child.transform.localPosition = localPosition;
		return child;
	}

	private static TextMesh AddText(GameObject parent, string name, Vector3 localPosition, float characterSize)
	{
		GameObject textObject = NewChild(parent, name, localPosition);
		TextMesh text = textObject.AddComponent<TextMesh>();
		textObject.AddComponent<MeshRenderer>();
		text.anchor = TextAnchor.MiddleCenter;
		text.characterSize = characterSize;
		return text;
	}

	private static void BuildIconPopup(GameObject root, GeneralPopupIcon popup, List<Popup.ButtonInfo> buttons)
	{
		popup.m_titleMessage = AddText(root, "Title", new Vector3(0.0f, 2.4f, -0.1f), TITLE_SIZE);
		popup.m_message = AddText(root, "Message", new Vector3(1.2f, 0.4f, -0.1f), TEXT_SIZE);

		GameObject icon = NewChild(root, "Icon", new Vector3(-3.8f, 0.4f, -0.1f));
		icon.transform.localScale = new Vector3(2.0f, 2.0f, 0.01f);
		icon.AddComponent<MeshRenderer>();
		popup.m_icon = icon;

		AddButtons(root, popup, buttons);
	}

	/// <summary>
	/// Two buttons at least (more when the list is longer) plus the single button that Popup uses
	/// for a one-entry list. Popup.SetMessage hides the ones it does not fill.
	/// </summary>
	private static void AddButtons(GameObject root, Popup popup, List<Popup.ButtonInfo> buttons)
	{
		int count = Mathf.Max(2, buttons != null ? buttons.Count : 0);

		popup.m_buttons = new List<GameObject>();
		for (int i = 0; i < count; ++i)
		{
			float x = (i - (count - 1) * 0.5f) * BUTTON_SPACING;
			popup.m_buttons.Add(NewButton(root, "Button" + (i + 1), new Vector3(x, BUTTON_Y, -0.2f)));
		}
		popup.m_singleButton = NewButton(root, "SingleButton", new Vector3(0.0f, BUTTON_Y, -0.2f));
	}

	private static GameObject NewButton(GameObject root, string name, Vector3 localPosition)
	{
		GameObject button = NewChild(root, name, localPosition);

		BoxCollider box = button.AddComponent<BoxCollider>();
		box.size = new Vector3(3.4f, 1.0f, 0.2f);

		GameObject backdrop = NewChild(button, "Backdrop", Vector3.zero);
		backdrop.transform.localScale = new Vector3(3.4f, 1.0f, 0.01f);
		backdrop.AddComponent<MeshRenderer>();

		AddText(button, "Text", new Vector3(0.0f, 0.0f, -0.05f), TEXT_SIZE);

		AddTap(button, button.AddComponent<PopupButtonSelected>());
		return button;
	}

	/// <summary>
	/// A tap on the object's collider, seen through the GUI selection, starts the action.
	/// </summary>
	private static void AddTap(GameObject target, Action action)
	{
		InputAction input = target.AddComponent<InputAction>();
		input.m_objectSelection = true;
		input.m_touchType = InputAction.TouchType.TAP;
		input.m_leftMouse = true;
		input.m_action = action;
	}

	private static void PlaceInFrontOfGUICamera(GameObject popup)
	{
		GameObject guiCamera = GameObject.Find("GUICamera");
		if (guiCamera == null)
		{
			return;
		}

		Transform cam = guiCamera.transform;
		popup.transform.position = cam.position + cam.forward * POPUP_DISTANCE;
		popup.transform.rotation = cam.rotation;
	}
}
