/*
 * Drives the accomplice panel. It pages through InventoryManager's robber list by index, fills in
 * the selected robber's name, bio, portrait and item icons, and sets the action button to Hire,
 * Fire, Required or Bail. m_index is the shared cursor, and -1 means no robber is selected. Update
 * and UpdateAccompliceDisplayInfo both hide every child object while the index is outside the
 * list, and show them again once it is valid. Update also counts the jail timer down each frame
 * and refreshes the panel when an arrested robber is released.
 */
using UnityEngine;
using System.Collections.Generic;

public class AccompliceTabInfo : Action
{
	// Start, Update
	public GameObject Name;
	public GameObject Image;
	public GameObject Bio;
	
	/// <summary>
	/// One icon per item slot. The list index is the slot number used by SetAssignSlot,
	/// ItemSelected and ShowBuyPrompt, and robber items beyond this count are not displayed.
	/// </summary>
	public List<GameObject> ItemIcons;
	
	public GenericButton actionButton;
	
	/// <summary>
	/// Optional; UpdateHireButton starts it once, when a robber is flagged as just arrested.
	/// </summary>
	public Action ArrestedAction;
	public Action ReleasedAction;
	
	public GameObject JailOverlay;
	
	public Material HireMaterial;
	public Material FireMaterial;
	public Material DisabledMaterial;
	
	public Material JailMaterial;
	public GameObject JailTime;
	
	/// <summary>
	/// Index into InventoryManager.Get().Robbers of the robber on display. -1 means none is
	/// selected and the panel's children are hidden.
	/// </summary>
	int m_index = -1;
	/// <summary>
	/// Starts true so that the first out-of-range check really deactivates the children. After that
	/// it records whether they are active, so they are toggled only on a change.
	/// </summary>
	bool m_isShowing = true;
	
	/// <summary>
	/// Item slot waiting for an item pick, or -1 when no slot is selected.
	/// </summary>
	int m_assignSlot = -1;
	
	
	private enum ButtonState
	{
		DISABLE,
		HIRE,
		FIRE,
		JAIL
	}
	
	
	/// <summary>
	/// Written by UpdateHireButton and by hire and fire. Update reads JAIL to notice that a robber
	/// has been released.
	/// </summary>
	ButtonState buttonState;
	
	
	public GameObject m_crewLineup;
	
	public GameObject m_backButton;
	
	public Texture2D m_inJailDescTexture;
	public Texture2D m_normalDescTexture;
	
	public GameObject m_descBoxTitle;
	public GameObject m_descBox;
	
	void Start ()
	{
		// Show resets the index to -1, so the panel opens on the crew lineup with its own children
		// hidden.
		Show();
	}
	
	protected override void BeginAction()
	{		
		base.BeginAction();
	}
	
	// Update is called once per frame
	
		
	public void Update()
	{
		// Without the timer object or its TextMesh, Update does nothing at all, and that includes
		// the visibility check below.
		if(!JailTime)
		{
			return;
		}
		
		TextMesh jailTimeText = JailTime.GetComponent<TextMesh>();
		
		
		if(!jailTimeText)
		{
			return;
		}
		
		// Same visibility toggle as in UpdateAccompliceDisplayInfo. Running it each frame hides
		// the panel if the robber list shrinks below the index.
		if(m_index < 0 || m_index >= InventoryManager.Get().Robbers.Count)
		{
				m_isShowing = false;
				for(int i = 0; i < transform.childCount; i++)
				{
						transform.GetChild(i).gameObject.SetActive(false);
				}
				return;
		}else if(!m_isShowing)
		{
				m_isShowing = true;
				for(int i = 0; i < transform.childCount; i++)
				{
						transform.GetChild(i).gameObject.SetActive(true);
				}
				// Children were just reactivated, so their content is refilled for the current
				// index.
				UpdateAccompliceDisplayInfo();
		}
		
		RobberInfo currentRobber = InventoryManager.Get().Robbers[m_index];
		if(currentRobber.IsArrested)
		{
			// Clamped at zero so the timer never shows a negative value.
			float	releaseTime = Mathf.Max(0, currentRobber.RobberBailInformation.RemainingArrestTime);
			
			// Example: 3725.4 seconds gives minute 62 and second 5, so the hour branch shows
			// 1:02:05. 125 seconds gives 02:05.
			int	minute = (int)releaseTime / 60;
			int	second = (int)releaseTime % 60;
			
			if(minute < 60)
			{
				jailTimeText.text = string.Format("{0}:{1}", 
													(minute < 10 ? "0" : string.Empty) + minute.ToString(), 
													(second < 10 ? "0" : string.Empty) + second.ToString());
			}
			else
			{
				int hour = (int)(releaseTime / 60 / 60);
				minute = ( (int)releaseTime / 60 ) % 60;
				
				jailTimeText.text = string.Format("{0}:{1}:{2}", 
													hour.ToString(),
													(minute < 10 ? "0" : string.Empty) + minute.ToString(), 
													(second < 10 ? "0" : string.Empty) + second.ToString());
			}
		}
		else
		{
				// A robber still marked JAIL but no longer arrested has just been released.
				// Rebuilding the panel turns Bail back into Hire or Fire.
				if(buttonState == ButtonState.JAIL)
				{
						UpdateAccompliceDisplayInfo();
				}
			
				if(JailTime && JailTime.activeSelf)
				{
					JailTime.SetActive(false);
				}
			
				if(JailOverlay && JailOverlay.activeSelf)
				{
					JailOverlay.SetActive(false);
				}
		}
	}
	
	public void NextAccomplice()
	{
		int robberCount = InventoryManager.Get().Robbers.Count;		
		// Wraps to 0 past the last robber, and from -1 it moves to the first. With an empty list
		// the index lands on 0, which is out of range, so the panel hides.
		m_index++;
		if(m_index >= robberCount)
		{
			m_index = 0;
		}
		GameManager.PlaySound("sx_store_scroll_01");
		UpdateAccompliceDisplayInfo();
	}
	
	public void PrevAccomplice()
	{
		int robberCount = InventoryManager.Get().Robbers.Count;		
		// Below 0 it wraps to the last robber, so from -1 it also lands on the last one.
		m_index--;
		if(m_index < 0)
		{
			m_index = robberCount-1;
		}
		GameManager.PlaySound("sx_store_scroll_01");
		UpdateAccompliceDisplayInfo();
	}
	
	public void UpdateAccompliceDisplayInfo()
	{
		// Out-of-range indices, including -1, return before UpdateHireButton runs, so the action
		// button keeps its previous state.
		if(m_index < 0 || m_index >= InventoryManager.Get().Robbers.Count)
		{
				m_isShowing = false;
				for(int i = 0; i < transform.childCount; i++)
				{
						transform.GetChild(i).gameObject.SetActive(false);
				}
				return;
		}else if(!m_isShowing)
		{
				m_isShowing = true;
				for(int i = 0; i < transform.childCount; i++)
				{
						transform.GetChild(i).gameObject.SetActive(true);
				}
		}
		
		if(m_index == -1)
		{
				return;
		}
		
		RobberInfo robber = InventoryManager.Get().Robbers[m_index];	
		if(Name != null)
		{
			Name.GetComponent<TextMesh>().text = StringTranslator.GetString(robber.GetNameText());
		}
		
		if(Bio != null)
		{
			Bio.GetComponent<TextMesh>().text = StringTranslator.GetString(robber.GetBioText());
		}
		
		if(robber.IsUnlocked())
		{
			Image.renderer.material.mainTexture = robber.GetTexture();
		}
		else
		{
			Image.renderer.material.mainTexture = robber.GetLockedTexture();
		}
		
		// Every icon is hidden first, and only the first itemCount are turned back on. Slots left
		// over from a robber with more items therefore stay hidden.
		for(int i = 0; i < ItemIcons.Count; i++)
		{
			ItemIcons[i].SetActive(false);
		}
		
		int itemCount = robber.GetTotalItems();
		for(int i = 0; i < itemCount && i < ItemIcons.Count; i++)
		{
			ItemIcons[i].renderer.material.mainTexture = robber.GetTextureFromIndex(i);
			ItemIcons[i].SetActive(true);
			// Each icon's ItemCount child gets the store item looked up by the item name in that
			// slot.
			ItemIcons[i].GetComponentInChildren<ItemCount>().item = Store.GetItemWithName(robber.GetItemName(i));
		}
		
		// The button is rebuilt last, after the content matches the new index.
		UpdateHireButton();
	}
	
	/// <summary>
	/// Handles the action button and returns true when bail, hire or fire went through. It indexes
	/// the robber list directly, so m_index must point at a valid robber.
	/// </summary>
	public bool HireUnHireCurrentAccomplice()
	{
		bool didSucceed = false;
		//if we're in jail we jail bail button
		if(InventoryManager.Get().Robbers[m_index].IsArrested)
		{
			RobberInfo currentRobber = InventoryManager.Get().Robbers[m_index];
			//get the bail amount
			int bailAmount = currentRobber.RobberBailInformation.BailAmount;
			//if we have enough money to pay it
			if(InventoryManager.Get().HasEnoughFatBucks(bailAmount))
			{
				// Bail is paid only when the balance covers BailAmount. Otherwise nothing changes
				// and false is returned.
				InventoryManager.Get().TakeFatBucks(bailAmount);
				InventoryManager.Get().Robbers[m_index].Release();
				
				//update the UI so we can immediately check if it is still in Jail
				UpdateAccompliceDisplayInfo();
				didSucceed = true;
				//save event
				if(AdManager.Apmetrix != null)
				{
					// Logs a custom event with the level name, level index, translated job name
					// and device id. It is skipped when the logger is null.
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
			}
		}
		else
		{
			RobberInfo robber = InventoryManager.Get().Robbers[m_index];
			if(robber.IsHired())
			{
				didSucceed = FireAccomplice();
			}
			else
			{
				didSucceed = HireAccomplice();
			}
		}
		// Runs on every branch, including failures, so the button reflects any state change.
		UpdateHireButton();
		return didSucceed;
	}
	
	bool HireAccomplice()
	{
		RobberInfo robber = InventoryManager.Get().Robbers[m_index];
		// A robber with no items is refused with a popup before any money or current-robber state
		// changes.
		if(!robber.HasItems())
		{
			List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
			Popup.ButtonInfo button = new Popup.ButtonInfo();
			button.m_text = "OK";
			buttons.Add(button);
			PopupCreator.CreatePopup("NO ITEMS", string.Empty, "This accomplice doesn't\nhave any items. Go to\nthe store to buy items", buttons);
			return false;
		}
		
		
		// Selects this robber as the current one in the inventory before the payment check, so
		// this happens even when the hire below fails.
		InventoryManager.Get().SetCurrentRobberInfo(m_index);
		InventoryManager.Get().GiveRobberInformation();
		// Hire counts as done only when the robber has an owner object, is not arrested and its
		// cost is paid; otherwise false is returned and the panel stays open.
		if(robber.GetOwner() && !robber.IsArrested && InventoryManager.Get().TakeFatBucks(robber.GetCost()))
		{
			robber.GetOwner().GetComponent<Robber>().Show();
			// On success the robber object is shown and the accomplice panel animates out.
			PanelManager.Get().AnimateOutPanel("AccomplicePanel");
			buttonState = ButtonState.FIRE;
			//save event
			if(AdManager.Apmetrix != null)
			{
				AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[]{EventEnums.ACCOMPLICE.ACCOMPLICE_HIRE.ToString(),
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
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns to the lineup view. The lineup is shown and the index goes to -1, which hides the
	/// detail children.
	/// </summary>
	public void Show()
	{
		if(m_crewLineup != null)
		{
			m_crewLineup.GetComponent<CrewLineUp>().Show();
		}
		m_index = -1;
		UpdateAccompliceDisplayInfo();
		GameManager.PlaySound("sx_store_in_01");
	}
	
	bool FireAccomplice()
	{
		RobberInfo robber = InventoryManager.Get().Robbers[m_index];
		// Robbers with m_employmentSecured cannot be fired; UpdateHireButton labels them Required.
		if(robber.m_employmentSecured)
		{
			return false;
		}
		// Removal and the refund of GetCost happen before the owner check, so they take effect
		// even when false is returned.
		InventoryManager.Get().RemoveCurrentRobberInfo(m_index);
		InventoryManager.Get().GiveRobberInformation();
		InventoryManager.Get().GiveFatBucks(robber.GetCost());
		if(robber.GetOwner() && !robber.IsArrested)
		{
			robber.GetOwner().GetComponent<Robber>().Hide();
			buttonState = ButtonState.HIRE;
			//save event
			if(AdManager.Apmetrix != null)
			{
				AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[]{EventEnums.ACCOMPLICE.ACCOMPLICE_FIRE.ToString(),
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
			return true;
		}
		return false;
	}
	
	//this function exists just cause.
	public int GetCurrentRobberIndex()
	{
			return m_index;
	}
		
	/// <summary>
	/// Switches from the lineup to one robber's details. m_crewLineup and m_backButton must be
	/// assigned, because both are used without null checks.
	/// </summary>
	public void SetRobberIndex(int index)
	{		
		m_crewLineup.SetActive(false);
		
		m_index = index;
		
		UpdateAccompliceDisplayInfo();
		
		m_backButton.SetActive(true);
	}
	
	/// <summary>
	/// Reverses SetRobberIndex: it clears the selection, brings back the lineup and hides the back
	/// button.
	/// </summary>
	public void Back()
	{
		GameManager.PlaySound("sx_store_slot_01");
		
		m_index = -1;
		
		UpdateAccompliceDisplayInfo();
		
		m_crewLineup.SetActive(true);
		m_crewLineup.GetComponent<CrewLineUp>().Show();
	
		m_backButton.SetActive(false);
	}
	
	void UpdateHireButton()
	{
		// With no selection the button is hidden and buttonState is left untouched.
		if(m_index == -1)
		{
			actionButton.SetVisibility(false);
			return;
		}
		
		RobberInfo robber = InventoryManager.Get().Robbers[m_index];
		
		// When the owner is null the arrest alone decides, so an arrested robber keeps its button.
		bool isAccomplice = robber.GetOwner() != null ? robber.GetOwner().GetComponent<Robber>().IsAccomplice : robber.IsArrested;
		
		//the main robber does not need an accomplice button!
		if(robber.GetAccomType() == RobberInfo.ACCOMPLICE_TYPE.LEADER || !isAccomplice)
		{
			actionButton.SetVisibility(false);
		}
		else
		{	
			actionButton.SetVisibility(true);
		}
		
		//check button state
		if(robber.IsHired())
		{
			buttonState = ButtonState.FIRE;
		}
		else
		{
			//set the robber as the current robber so when When you go in a level you have the correct robber.
			InventoryManager.Get().SetCurrentRobberInfo(m_index);
			InventoryManager.Get().GiveRobberInformation();
			
			//if the robber is in jail we lock the ability to buy it.
			if(robber.IsArrested)
			{
				// This subtracts remaining time from realtime since startup and compares the
				// result with 1200 seconds; once it is reached, the jail state below is shown
				// without the arrested animation.
				float secondsInArrest = Time.realtimeSinceStartup - robber.RobberBailInformation.RemainingArrestTime;
				
				//this is necessary cause actions in a prefab just kinda suck...
				if(secondsInArrest < 60 * 20 && robber.WasJustArrested)//20 minutes; this is necessary cause actions in a prefab just kinda suck...
				{	
					if(ArrestedAction)//this is necessary cause actions in a prefab just kinda suck...
					{
						ArrestedAction.StartAction(this);//this is necessary cause actions in a prefab just kinda suck...
					}
					robber.WasJustArrested = false;//this is necessary cause actions in a prefab just kinda suck...
					// Both arrest branches end in JAIL. This one starts ArrestedAction once and
					// clears WasJustArrested, so later calls take the overlay branch.
					buttonState = ButtonState.JAIL;
				
					if(JailTime)
					{
						JailTime.SetActive(true);
					}
				}
				else
				{
					// The jail overlay is turned on only in this branch.
					buttonState = ButtonState.JAIL;
				
					if(JailOverlay)
					{
						JailOverlay.SetActive(true);
					}
					
					if(JailTime)
					{
						JailTime.SetActive(true);
					}
				}
			}else if(!InventoryManager.Get().HasEnoughFatBucks(robber.GetCost()))
			{
				// When the cost can't be covered, the button shows a neutral Hire.
				buttonState = ButtonState.DISABLE;
				
				if(JailTime)
				{
					JailTime.SetActive(true);
				}
			}
			else
			{
				if(JailOverlay)
				{
					JailOverlay.SetActive(false);
				}
				
				if(JailTime)
				{
					JailTime.SetActive(false);
				}
				// HireAccomplice needs an owner object, so a robber without one gets DISABLE.
				buttonState = robber.GetOwner() ? ButtonState.HIRE:ButtonState.DISABLE;
			}
		}
		
		switch(buttonState)
		{
			case ButtonState.DISABLE:
				actionButton.SetState(GenericButton.State.NEUTRAL);
				actionButton.SetText("Hire", true);
		        break;
			case ButtonState.HIRE:
				actionButton.SetState(GenericButton.State.GOOD);
				actionButton.SetText("Hire", true);
				break;
			case ButtonState.FIRE:
				if(robber.m_employmentSecured)
				{
					actionButton.SetState(GenericButton.State.NEUTRAL);
					actionButton.SetText("Required", true);
				}
				else
				{
					actionButton.SetState(GenericButton.State.BAD);
					actionButton.SetText("Fire", true);
				}
				break;
			case ButtonState.JAIL:
				actionButton.SetState(GenericButton.State.NEUTRAL);
				actionButton.SetText("Bail", true);
				// The bail amount is appended after a colon; for a BailAmount of 500 the text
				// reads Bail:500.
				actionButton.AppendText(":" + robber.RobberBailInformation.BailAmount.ToString(), false);
				break;
		}
	}
	
	/// <summary>
	/// Moves the selection highlight. The old slot's AssignItemAction is deselected before the new
	/// one is selected, and passing -1 just clears it.
	/// </summary>
	public void SetAssignSlot(int slot)
	{
		GameManager.PlaySound("sx_store_slot_01");
		
		if(m_assignSlot != -1)
		{
			ItemIcons[m_assignSlot].GetComponent<AssignItemAction>().SetSelected(false);	
		}
		
		m_assignSlot = slot;
		
		if(slot != -1)
		{
			ItemIcons[m_assignSlot].GetComponent<AssignItemAction>().SetSelected(true);	
		}
	}
	
	/// <summary>
	/// Puts the picked store item into the selected slot unless that slot is locked, and clears the
	/// icon's item for locked store items. The slot is reset to -1 and the panel redrawn in every
	/// case, so a pick with no selected slot only refreshes the panel.
	/// </summary>
	public void ItemSelected(Store.StoreItem item)
	{
		RobberInfo robber = InventoryManager.Get().Robbers[m_index];
		if(m_assignSlot != -1)
		{
			if(robber.GetSlotState(m_assignSlot) != RobberInfo.ItemSlot.SLOT_STATE.LOCKED)
			{
				robber.ReplaceItem(m_assignSlot, item.m_name, item.count);
				GameManager.PlaySound("sx_store_slot_01");
			}
			ItemIcons[m_assignSlot].GetComponentInChildren<ItemCount>().item = item.m_isLocked ? null : item;
			ItemIcons[m_assignSlot].GetComponent<AssignItemAction>().SetSelected(false);	
		}
		m_assignSlot = -1;
		UpdateAccompliceDisplayInfo();
	}
	
	/// <summary>
	/// Applies an item to a given slot without losing the current selection. After ItemSelected has
	/// set m_assignSlot to -1, SetAssignSlot(oldSlot) skips the deselect step and re-highlights the
	/// old slot.
	/// </summary>
	public void ItemSelected(Store.StoreItem item, int slot)
	{
		if(!item.m_isLocked)
		{			
			InventoryManager.Get().Robbers[m_index].EnsureSlotAvailable(slot);
		}
		
		int oldSlot = m_assignSlot;
		SetAssignSlot(slot);
		ItemSelected(item);
		SetAssignSlot(oldSlot);
	}
		
	/// <summary>
	/// Selects the slot and, when its item name maps to a store item, starts a purchase through
	/// Store.BuyItem. An unknown name leaves only the highlight.
	/// </summary>
	public void ShowBuyPrompt(int index)
	{
		string itemName = InventoryManager.Get().Robbers[m_index].GetItemName(index);
		Store.StoreItem item = Store.GetItemWithName(itemName);
		
		if(m_assignSlot != -1)
		{
			ItemIcons[m_assignSlot].GetComponent<AssignItemAction>().SetSelected(false);	
		}
		
		m_assignSlot = index;
		if(m_assignSlot != -1)
		{
			ItemIcons[m_assignSlot].GetComponent<AssignItemAction>().SetSelected(true);	
		}
		
		if(item == null)
		{
				return;
		}
		Store.Get().BuyItem(item, true);
	}
}
