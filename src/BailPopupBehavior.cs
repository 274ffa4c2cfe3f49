/*
 * Runs a popup that, when created as a background popup, moves itself deeper along z, places the
 * briefing panel just past it, and hands the active tab from the briefing panel to the store. All
 * state is static and shared by every instance: the creation type, the one popup currently holding
 * the adjusted layout, and the briefing panel's saved position. The type must be set through
 * OnCreateForegroundPopup or OnCreateBackgroundPopup before the new instance's Start runs. When
 * that popup is destroyed, or OnPostedBail removes it, the briefing panel's z is restored and
 * NavPathSaver is asked to dequeue the next bail popup. Every panel and tab lookup goes through
 * PanelManager by panel name and yields null if any step is missing.
 */
using UnityEngine;

public class BailPopupBehavior : Action
{
	enum PopupType
	{
		Background,
		Foreground,
	}

	/// <summary>
	/// Defaults to Background, the first enum value, and OnDestroy resets it to Background, so a
	/// popup is treated as foreground only when OnCreateForegroundPopup was called just before it
	/// started.
	/// </summary>
	static PopupType mType;
	/// <summary>
	/// Only the instance stored here reverts the layout and dequeues the next popup when it is
	/// destroyed.
	/// </summary>
	static private GameObject mBackgroundPopup = null; 
	/// <summary>
	/// Vector3.zero means nothing is saved; SaveBriefingPanelPosition records only when it is zero,
	/// and RevertBriefingPanelPosition sets it back to zero.
	/// </summary>
	static private Vector3 mBriefingPanelPosition = Vector3.zero;

	void Start()
	{
		// Foreground popups leave the layout alone and never become the recorded background popup.
		switch (mType) 
		{
		case PopupType.Background:
			{
				// Must run before AdjustLayout moves the briefing panel, or the saved z would be
				// the moved one.
				SaveBriefingPanelPosition();
				AdjustLayout();	
			}
		break;
		}
	}

	void AdjustLayout()
	{
		Panel briefingPanel = GetBriefingPanel();
		TabSelected storeTab = GetStorePanelTab();
		TabSelected briefingTab = GetBriefingPanelTab();
		GameObject briefingPanelObject = GetBriefingPanelObject();

		// If any lookup fails, nothing is moved and mBackgroundPopup stays unset, so OnDestroy
		// will neither revert nor dequeue for this popup.
		if (briefingPanel != null && briefingPanelObject != null && briefingTab != null && storeTab != null)
		{
			if (gameObject != null)
			{
				Vector3 originalBriefingPanelPos = briefingPanelObject.transform.position;

				// Example: a popup at z 0 moves to z 20 and the briefing panel keeps its x and y
				// but gets z 25.
				gameObject.transform.position += new Vector3(0, 0, 20);
			
				briefingPanelObject.transform.position = new Vector3(originalBriefingPanelPos.x,
			                                                    originalBriefingPanelPos.y,
			                                                    gameObject.transform.position.z + 5);
			}

			// The tabs are swapped only when the briefing tab is active: the briefing tab is
			// deactivated and its panel animated in, then the store tab is activated, or, if it is
			// already active and StorePanel is the current panel, only the briefing tab's colour
			// is set to unselected.
			if (briefingTab.IsActive())
			{
				PanelManager.Get().DeactiveTab("BriefingPanel");
				briefingPanel.AnimateIn();

				if (!storeTab.IsActive())
				{
					PanelManager.Get().ActiveTab("StorePanel");
				}
				else if (PanelManager.Get().CurrentPanelName() == "StorePanel")
				{
					briefingTab.SetUnSelectedColor();
				}
			}
			mBackgroundPopup = gameObject;

			// PopupCreator is told the popup is destroyed here, while this object stays alive as
			// the background popup.
			PopupCreator.PopupDestroyed();
		}
	}

	/// <summary>
	/// Restores only z from the saved position; x and y keep their current values. Clearing the
	/// saved value lets the next background popup record a fresh position.
	/// </summary>
	void RevertBriefingPanelPosition()
	{
		GameObject briefingPanelObject = GetBriefingPanelObject();
		if (briefingPanelObject)
		{
			Vector3 revertedPosition = briefingPanelObject.transform.position;
			revertedPosition.z = mBriefingPanelPosition.z;
			briefingPanelObject.transform.position = revertedPosition;
		}
		mBriefingPanelPosition = Vector3.zero;
	}

	void SaveBriefingPanelPosition()
	{
		if (mBriefingPanelPosition == Vector3.zero)
		{
			GameObject briefingPanelObject = GetBriefingPanelObject();
			
			if (briefingPanelObject != null)
			{
				mBriefingPanelPosition = briefingPanelObject.transform.position;
			}
		}
	}

	/// <summary>
	/// The argument is not read. Needs both PanelManager and Store instances; otherwise it does
	/// nothing.
	/// </summary>
	static public void OpenExchangeTab(object obj)
	{
		if (PanelManager.Get() != null && Store.Get() != null)
		{
			PanelManager.Get().AnimateInPanel("StorePanel");
			Store.Get().SetCategory(Store.STORE_ITEM_TYPE.EXCHANGE, null, true);
		}
	}

    /// <summary>
    /// Returns null when PanelManager is missing, no panel is named BriefingPanel, or that object
    /// has no Panel component.
    /// </summary>
    static Panel GetBriefingPanel()
    {
        Panel panel = null;

        if (PanelManager.Get() != null)
        {
            GameObject briefingPanelObj = PanelManager.Get().GetPanel("BriefingPanel");
            if (briefingPanelObj != null)
            {
                panel = briefingPanelObj.GetComponent<Panel>();
            }
        }
        return panel;
    }

	static GameObject GetBriefingPanelObject()
	{
		GameObject briefingPanelObj = null;

		if (PanelManager.Get() != null)
		{
			briefingPanelObj = PanelManager.Get().GetPanel("BriefingPanel");
		}

		return briefingPanelObj;
	}

    /// <summary>
    /// TabSelected is searched for in the children of the panel's tab object, so it may sit below
    /// the tab itself.
    /// </summary>
    static TabSelected GetBriefingPanelTab()
    {
		TabSelected tabSelected = null;
        Panel panel = GetBriefingPanel();

        if (panel != null)
        {
            GameObject panelTab = panel.GetTab();

            if (panelTab != null)
            {
                tabSelected = panelTab.GetComponentInChildren<TabSelected>();
            }
        }

		return tabSelected;
    }

	static Panel GetStorePanel()
	{
		Panel panel = null;
		
		if (PanelManager.Get() != null)
		{
			GameObject storePanelObj = PanelManager.Get().GetPanel("StorePanel");
			if (storePanelObj != null)
			{
				panel = storePanelObj.GetComponent<Panel>();
			}
		}
		return panel;
	}
	
	static TabSelected GetStorePanelTab()
	{
		TabSelected tabSelected = null;
		Panel panel = GetStorePanel();
		
		if (panel != null)
		{
			GameObject panelTab = panel.GetTab();
			
			if (panelTab != null)
			{
				tabSelected = panelTab.GetComponentInChildren<TabSelected>();
			}
		}
		
		return tabSelected;
	}

	static public void OnCreateForegroundPopup()
	{
		mType = PopupType.Foreground;
	}

	static public void OnCreateBackgroundPopup()
	{
		mType = PopupType.Background;
	}

	void OnDestroy()
	{
		// Clearing mBackgroundPopup before the next popup is dequeued means a popup destroyed
		// later is not mistaken for this one.
		if (mBackgroundPopup == gameObject && mBackgroundPopup != null)
		{
			RevertBriefingPanelPosition();
			mBackgroundPopup = null;

			CreateBackgroundPopup();
		}

		// Runs for every destroyed instance, foreground or background.
		mType = PopupType.Background;
	} 

	/// <summary>
	/// Does nothing unless a background popup is recorded. The field is cleared before Destroy
	/// takes effect, so that object's OnDestroy no longer matches it and does not revert or dequeue
	/// a second time.
	/// </summary>
	static public void OnPostedBail()
	{
		if (mBackgroundPopup != null)
		{
			BailPopupBehavior script = mBackgroundPopup.GetComponent<BailPopupBehavior>();
			if (script)
			{
				script.RevertBriefingPanelPosition();
			}

			Destroy(mBackgroundPopup);
			mBackgroundPopup = null;

			if (PanelManager.Get() != null)
			{
				PanelManager.Get().ActiveTab("BriefingPanel");
				
				// The briefing panel is animated in only if activating its tab made it the current
				// panel.
				if (PanelManager.Get().CurrentPanelName() == "BriefingPanel")
				{
					PanelManager.Get().AnimateInPanel("BriefingPanel");
				}
			}
			CreateBackgroundPopup();
		}
	}

	/// <summary>
	/// Looks up the object named GameManager each call; does nothing if it or its NavPathSaver is
	/// missing.
	/// </summary>
	static void CreateBackgroundPopup()
	{
		GameObject gameManager = GameObject.Find("GameManager");

		if (gameManager != null)
		{
			NavPathSaver nps = gameManager.GetComponent<NavPathSaver>();
			if (nps != null)
			{
				nps.DequeueBailPopup();
			}
		}
	}
}
