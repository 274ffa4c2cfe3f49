/*
 * Drives one slot of a store grid, which shows a purchasable item, a plain tile, or an accomplice
 * card. SetInformation stores the slot data and picks one of three private overloads by the data's
 * runtime type. Each overload turns on its own holder object and turns off the others. Buy sends a
 * tap to a purchase, a category jump, or the accomplice bail, hire and fire flows; the hire and
 * fire popups call back into HireAccomplice and FireAccomplice, which redraw the slot. While an
 * accomplice is arrested, Update writes a countdown each frame and redraws the card once the
 * accomplice is released.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StoreItemSelection : MonoBehaviour
{
    /// <summary>
    /// Width and height given to a FontBoundingBox that is added to the item name text when that
    /// object has none.
    /// </summary>
    private const float ITEM_DESCRIPTION_WIDTH = 6f;
    private const float ITEM_DESCRIPTION_HEIGHT = 1.8f;

    /// <summary>
    /// Local x scale the status background returns to when the status text is no wider than half of
    /// it.
    /// </summary>
    private const float DEFAULT_STATUS_BACKGROUND_SCALE = 0.685f;


    public TextMesh m_itemCostValue;
    public GameObject m_fatBucksIcon;
    public TextMesh m_itemCount;
    public TextMesh m_itemInfo;
    public TextMesh m_itemName;
    public GameObject m_itemIcon;
    public GameObject m_costBox;
    public GameObject m_itemInfoButton;
    public GameObject m_itemHolder;
    public GameObject m_nonItemHolder;
    public TextMesh m_nonItemName;
    public TextMesh m_nonItemNameLong;
    public GameObject m_nonItemIcon;
    public GameObject m_nonItemLockedIcon;
    public GameObject m_background;
    public GameObject m_lockedIcon;
    /// <summary>
    /// m_lockedIcon shows m_unavailableTexture for in-app purchase items and m_lockedTexture for
    /// other locked items.
    /// </summary>
    public Texture2D m_lockedTexture;
	public Texture2D m_unavailableTexture;

    public GameObject m_robberInfoHolder;
    public GameObject m_robberIcon;
    public GameObject m_jailTimeBG;

    public TextMesh m_robberName;
    public TextMesh m_statusName;

    public GameObject m_jailOverlay;
    public GameObject m_statusBg;

    /// <summary>
    /// m_hireColor and m_fireColor tint the status background behind the Hire and Fire labels in
    /// the robber overload.
    /// </summary>
    public Color m_hireColor;
    public Color m_fireColor;
    public Color m_requiredColor;
    public GameObject m_robberNA;

    /// <summary>
    /// Base slot data. name is a translation key passed to StringTranslator, backGround tints
    /// m_background, and storeItem supplies lock state, item type and the category target.
    /// </summary>
    public class SlotInformation
    {
        public Store.StoreItem storeItem;
        public string name;
        public Texture2D icon;
        public Color backGround;
    };

    /// <summary>
    /// Item slot data. cost is shown as given, info is a translation key, and name gets "_NAME"
    /// appended before lookup. isShowingItemInfo is written back by ShowItemInfo and HideItemInfo,
    /// so a later SetInformation restores the same view.
    /// </summary>
    public class ItemSlotInformation : SlotInformation
    {
        public string cost;
        public string count;
        public string info;
        public bool locked;
        public bool inInAppPurchase;
        public bool isShowingItemInfo;
    };

    /// <summary>
    /// Accomplice slot data; robberInfo supplies ownership, hire, arrest and bail state.
    /// </summary>
    public class RobberSlotInformation : SlotInformation
    {
        public RobberInfo robberInfo;
    };

    /// <summary>
    /// UpdateInformation reads m_isLocked and m_isShowingItemInfo. m_isRobberInJail makes Update
    /// run the jail countdown.
    /// </summary>
    private bool m_isLocked;
    private bool m_isShowingItemInfo;
    private bool m_isIAP;
    private bool m_isRobberInJail;
    private SlotInformation m_information;
    private CNR_GameManager cnrManager;
	
	void Start()
    {
		// cnrManager stays null where no "GamePlay" object exists. Every later use tests it before
		// calling GetLevelComplete, and a null manager counts as "level not complete".
		GameObject mainGameObject = GameObject.Find("GamePlay");
        
        //the main game doesn't exist on the main menu so we put in a protection for that
        if(mainGameObject != null)
            cnrManager = mainGameObject.GetComponent<CNR_GameManager>();
        else
            cnrManager = null;
		
        // SetInformation may already have run before Start, while cnrManager was still unset.
        // Running it again here lets the robber overload see the manager.
        if (m_information != null)
        {
            SetInformation(m_information);
        }        
    }

    public void SetInformation(SlotInformation information)
    {
        // Cleared first so Update stops the countdown unless the robber overload sets it again.
        // The item and plain branches also hide the status background, status label and N/A
        // marker, which only the robber overload uses.
        m_isRobberInJail = false;

        this.m_information = information;
        if (information is ItemSlotInformation)
        {
            ItemSlotInformation itemSlotInformation = information as ItemSlotInformation;
            SetInformation(itemSlotInformation.cost, itemSlotInformation.count, itemSlotInformation.info, itemSlotInformation.name, itemSlotInformation.icon, itemSlotInformation.locked, itemSlotInformation.backGround, itemSlotInformation.inInAppPurchase);

            m_statusBg.SetActive(false);
            m_statusName.gameObject.SetActive(false);

            m_robberNA.SetActive(false);
        }
        else if (information is RobberSlotInformation)
        {
            RobberSlotInformation robberSlotInformation = information as RobberSlotInformation;
            SetInformation(information.name, information.icon, information.backGround, robberSlotInformation.robberInfo);
        }
        else
        {
            SetInformation(information.name, information.icon, information.backGround);
            m_statusBg.SetActive(false);            
            m_statusName.gameObject.SetActive(false);

            m_robberNA.SetActive(false);
        }
    }

    /// <summary>
    /// Covers four cases in order: not an accomplice, unowned and free, owned, and the rest. The
    /// status label is left empty unless an owned accomplice shows Hire or Fire.
    /// </summary>
    private void SetInformation(string name, Texture2D icon, Color bgColor, RobberInfo robInfo)
    {
        m_isRobberInJail = robInfo.IsArrested;

        string statusDescription = string.Empty;
        if (!robInfo.IsAccomplice)
        {
            m_robberNA.SetActive(false);
            m_statusBg.SetActive(false);
        }
        // this is the acc is not owned
        else if (robInfo.GetOwner() == null && !robInfo.IsArrested)
        {
            // N/A is shown for a free, unowned accomplice only outside the "2_Selection" scene,
            // only for an unlocked store item, and only while the level is not complete. When no
            // manager exists, N/A is shown.
            if (Application.loadedLevelName != "2_Selection" && !m_information.storeItem.m_isLocked)
            {
                if ((cnrManager) && cnrManager.GetLevelComplete())
                {
                    m_robberNA.SetActive(false);
                }
                else
                {
                    m_robberNA.SetActive(true);
                }
            }
            else
            {
                m_robberNA.SetActive(false);
            }

            m_statusBg.SetActive(false);
        }
        // acct is owned
        else if (robInfo.GetOwner() != null)
        {
            m_robberNA.SetActive(false);
            m_statusBg.SetActive(true);

            // An owned but unhired accomplice is offered Hire. A hired one is offered Fire, unless
            // employment is secured, in which case the status background stays hidden and the
            // label is empty.
            if (robInfo.IsHired())
            {	
                //player can't un-hire an accomplice whose employment is secured
                if (robInfo.m_employmentSecured == true)
                {
                    //do not show the "status" icon
                    m_statusBg.SetActive(false);
                }
                else
                {
                    statusDescription = StringTranslator.GetString("FIRE_TEXT"); // Fire
                    m_statusBg.renderer.material.color = m_fireColor;
                }
            }
            else
            {
                statusDescription = StringTranslator.GetString("HIRE_TEXT"); // Hire
                m_statusBg.renderer.material.color = m_hireColor;
            }
        }
        else
        {
            // Reached only for an accomplice that has no owner and is arrested. N/A follows the
            // same scene and lock test as above, but without the level-complete check.
            if (Application.loadedLevelName != "2_Selection" && !m_information.storeItem.m_isLocked)
            {
                m_robberNA.SetActive(true);
            }
            else
            {
                m_robberNA.SetActive(false);
            }

            m_statusBg.SetActive(false);
        }

        // Arrested accomplices get the robber card layout, with the jail overlay, and Update later
        // overwrites m_robberName with the countdown. Every other case sets the status label,
        // resizes its background, and falls back to the plain layout through the early return.
        if (m_isRobberInJail)
        {
            statusDescription = string.Empty;
            m_jailTimeBG.SetActive(true);
            m_jailOverlay.SetActive(true);
            m_statusBg.SetActive(false);
        }
        else
        {
            m_statusName.gameObject.SetActive(true);

            m_statusName.text = StringTranslator.GetString(statusDescription);

            m_jailTimeBG.SetActive(false);
            m_jailOverlay.SetActive(false);
			ScaleStatusBackground();			
			
            SetInformation(name, icon, bgColor);
            return;
        }

        m_itemHolder.SetActive(false);
        m_nonItemHolder.SetActive(false);

        m_robberInfoHolder.SetActive(true);
        m_robberIcon.SetActive(true);
        
        m_robberIcon.renderer.material.mainTexture = icon;
        m_robberName.text = StringTranslator.GetString(name);
        m_background.renderer.material.color = bgColor;
        m_statusName.text = StringTranslator.GetString(statusDescription);
		ScaleStatusBackground();
    }

    /// <summary>
    /// Only TOTAL and EXCHANGE items that are locked get special text. For name "X" it looks up
    /// "LOCKED_X". If the result equals the key itself, the lookup is treated as having no locked
    /// text and the long text is cleared. Otherwise the lock icon is shown and the long text is
    /// moved under the non-item holder. In both cases the short name is blanked.
    /// </summary>
    private void SetInformation(string name, Texture2D icon, Color backgroundColor)
    {
        m_nonItemLockedIcon.SetActive(false);
        m_nonItemNameLong.text = string.Empty;
        if (m_information.storeItem.m_itemType == Store.STORE_ITEM_TYPE.TOTAL || m_information.storeItem.m_itemType == Store.STORE_ITEM_TYPE.EXCHANGE)
        {
            if (m_information.storeItem.m_isLocked)
            {
                m_nonItemNameLong.text = StringTranslator.GetString("LOCKED_" + name);

                if (m_nonItemNameLong.text != "LOCKED_" + name)
                {
                    m_nonItemLockedIcon.SetActive(true);
                    m_nonItemNameLong.transform.parent = m_nonItemHolder.transform;
                }
                else
                {
                    m_nonItemNameLong.text = string.Empty;
                }

                name = string.Empty;
            }
        }

        m_itemHolder.SetActive(false);
        m_nonItemHolder.SetActive(true);

        m_robberInfoHolder.SetActive(false);
        m_nonItemIcon.SetActive(true);

        m_nonItemIcon.renderer.material.mainTexture = icon;
        m_nonItemName.text = StringTranslator.GetString(name);
        m_background.renderer.material.color = backgroundColor;
    }

    /// <summary>
    /// Stores the lock and in-app flags for UpdateInformation, then fills the item layout. Locked
    /// items show no cost. Unlocked items show the cost, and non-IAP items also show the count, so
    /// count "3" becomes "3/∞".
    /// </summary>
    private void SetInformation(string cost, string count, string info, string name, Texture2D icon, bool locked, Color backgroundColor, bool isIAP)
    {
        m_isLocked = locked;
        m_isIAP = isIAP;
        m_lockedIcon.renderer.material.mainTexture = m_isIAP ? m_unavailableTexture : m_lockedTexture;
        m_itemHolder.SetActive(true);
        m_nonItemHolder.SetActive(false);

        m_robberInfoHolder.SetActive(false);
        m_background.renderer.material.color = backgroundColor;
        m_nonItemNameLong.text = string.Empty;

        string itemName = name + "_NAME";

        if (locked)
        {
            m_itemCostValue.text = string.Empty;
            if (isIAP)
            {
                // Checked with the raw name, not the "_NAME" key.
                if (HasBeenPurchased(name))
                {
                    m_nonItemNameLong.text = StringTranslator.GetString("PURCHASED");
                }
                else
                {
                    m_nonItemNameLong.text = StringTranslator.GetString("LOCKED_IAP");
                }


                // If "LOCKED_IAP" came back as its own key, the long text is dropped and the item
                // name stays. Any other result, including every "PURCHASED" result, replaces the
                // item name with the long text, which is moved under the item holder.
                if (m_nonItemNameLong.text == "LOCKED_IAP")
                {
                    m_nonItemNameLong.text = string.Empty;
                }
                else
                {
                    itemName = string.Empty;
                    m_nonItemNameLong.transform.parent = m_itemHolder.transform;
                }
            }

            if (m_itemCount != null)
            {
                m_itemCount.text = string.Empty;
            }
        }
        else
        {
            m_itemCostValue.text = cost;

            if (m_itemCount != null)
            {
                if (m_isIAP)
                {
                    m_itemCount.text = string.Empty;
                }
                else
                    m_itemCount.text = count + "/∞";
            }
        }

        // m_fatBucksIcon is hidden only for in-app purchase items.
        if (m_isIAP)
        {
            m_fatBucksIcon.SetActive(false);
        }
        else
        {
            m_fatBucksIcon.SetActive(true);
        }

        m_itemInfo.text = StringTranslator.GetString(info);
        m_itemName.text = StringTranslator.GetString(itemName);
        m_itemIcon.renderer.material.mainTexture = icon;

        // Refreshes font fitting on the info text when it has a FontBoundingBox. The name text is
        // given one with the ITEM_DESCRIPTION size the first time, and later calls reuse it.
        FontBoundingBox boundingBox = m_itemInfo.gameObject.GetComponent<FontBoundingBox>();

        if (boundingBox != null)
        {
            boundingBox.UpdateFont();
        }

        boundingBox = m_itemName.gameObject.GetComponent<FontBoundingBox>();

        if (boundingBox == null)
        {
            FontBoundingBox boundingBoxAdded = m_itemName.gameObject.AddComponent<FontBoundingBox>();

            if (boundingBoxAdded != null)
            {
                boundingBoxAdded.BoundingBoxSize = new Vector2(ITEM_DESCRIPTION_WIDTH, ITEM_DESCRIPTION_HEIGHT);
                boundingBoxAdded.UpdateFont();
            }
        }
        else
        {
            boundingBox.UpdateFont();
        }        

        // Restores the info view or the summary view from the slot data. This overload is reached
        // only from the ItemSlotInformation branch, so the cast matches.
        ItemSlotInformation itemSlotInformation = m_information as ItemSlotInformation;

        if (itemSlotInformation.isShowingItemInfo)
        {
            ShowItemInfo();
        }

        else
        {
            HideItemInfo();
        }        
    }

    /// <summary>
    /// Turns the two flags into visibility. The info view swaps the name, icon and count for the
    /// info text. Locked hides the cost and cost box, and the lock icon appears only when locked
    /// and not showing info. Example: locked with info shown leaves only the info text and the info
    /// button among these objects.
    /// </summary>
    public void UpdateInformation()
    {
        m_itemCostValue.gameObject.SetActive(!m_isLocked);

        if (m_itemCount != null)
        {
            m_itemCount.gameObject.SetActive(!m_isShowingItemInfo);
        }
        
        m_itemInfo.gameObject.SetActive(m_isShowingItemInfo);

        m_itemName.gameObject.SetActive(!m_isShowingItemInfo);
        m_itemIcon.SetActive(!m_isShowingItemInfo);

        m_costBox.SetActive(!m_isLocked);
        m_lockedIcon.SetActive(!m_isShowingItemInfo && m_isLocked);
        m_itemInfoButton.SetActive(true);
    }

    /// <summary>
    /// The flag is written both to the slot data and to the component, so a refresh from
    /// SetInformation keeps it. ToggleItemInfo checks the slot type before calling this method or
    /// HideItemInfo.
    /// </summary>
    public void ShowItemInfo()
    {
        ItemSlotInformation itemSlotInformation = m_information as ItemSlotInformation;
        itemSlotInformation.isShowingItemInfo = true;

        m_isShowingItemInfo = true;
        UpdateInformation();
    }

    public void HideItemInfo()
    {
        ItemSlotInformation itemSlotInformation = m_information as ItemSlotInformation;
        itemSlotInformation.isShowingItemInfo = false;

        m_isShowingItemInfo = false;
        UpdateInformation();
    }

    /// <summary>
    /// Only item slots react; for other slot types the toggle plays no sound and changes nothing.
    /// </summary>
    public void ToggleItemInfo()
    {
        ItemSlotInformation itemSlotInformation = m_information as ItemSlotInformation;

        if (itemSlotInformation != null)
        {
            Store.Get().PlaySound("SlotSelected");

            // Go ahead and show the item details
            if (m_isShowingItemInfo)
            {
                HideItemInfo();
            }

            else
            {
                ShowItemInfo();
            }            
        }
    }

    /// <summary>
    /// Writes the raw text without the "/∞" suffix that the item overload adds.
    /// </summary>
    public void SetCount(string count)
    {
        m_itemCount.text = count;
    }

    /// <summary>
    /// Title and message are translated format strings, with the translated accomplice name as {0}.
    /// The first button jumps to the store category, and the second calls FireAccomplice.
    /// </summary>
    void ShowFirePrompt(RobberInfo robInfo)
    {
        string title = string.Format(StringTranslator.GetString("FIRE_ACCOMPLICE_TITLE"), StringTranslator.GetString(robInfo.GetNameText()));
        string message = string.Format(StringTranslator.GetString("FIRE_ACCOMPLICE_MESSAGE"), StringTranslator.GetString(robInfo.GetNameText()));
        List<Popup.ButtonInfo> buttonInfo = new List<Popup.ButtonInfo>();

        Popup.ButtonInfo button01 = new Popup.ButtonInfo();
        button01.m_obj = null;
        button01.m_buttonSelected += GoToCategory;
        button01.m_text = StringTranslator.GetString("GO_TO_STORE");
        buttonInfo.Add(button01);

        Popup.ButtonInfo button02 = new Popup.ButtonInfo();
        button02.m_obj = null;
        button02.m_buttonSelected += FireAccomplice;
        button02.m_text = StringTranslator.GetString("FIRE_TEXT");
        buttonInfo.Add(button02);

        Texture2D texture = robInfo.GetTexture();

        PopupCreator.CreatePopup(title, message, buttonInfo, texture);
    }

    /// <summary>
    /// Same layout as the fire prompt, but the "No" button gets no callback; only the Hire button
    /// calls HireAccomplice.
    /// </summary>
    void ShowHirePrompt(RobberInfo robInfo)
    {
        string title = string.Format(StringTranslator.GetString("HIRE_ACCOMPLICE_TITLE"), StringTranslator.GetString(robInfo.GetNameText()));
        string message = string.Format(StringTranslator.GetString("HIRE_ACCOMPLICE_MESSAGE"), StringTranslator.GetString(robInfo.GetNameText()));
        List<Popup.ButtonInfo> buttonInfo = new List<Popup.ButtonInfo>();

        Popup.ButtonInfo button01 = new Popup.ButtonInfo();
        button01.m_obj = null;
        button01.m_text = StringTranslator.GetString("NO");
        buttonInfo.Add(button01);

        Popup.ButtonInfo button02 = new Popup.ButtonInfo();
		button02.m_text = StringTranslator.GetString("HIRE_TEXT");
        button02.m_obj = null;
        button02.m_buttonSelected += HireAccomplice;
        buttonInfo.Add(button02);

        Texture2D texture = robInfo.GetTexture();

        PopupCreator.CreatePopup(title, message, buttonInfo, texture);
    }

    /// <summary>
    /// Taps on a locked store item do nothing, and an arrested accomplice opens the bail popup.
    /// </summary>
    void HandleRobber()
    {
        RobberInfo robInfo = (m_information as RobberSlotInformation).robberInfo;

        if (m_information.storeItem.m_isLocked)
        {
            return;
        }

        else
        {
            if (robInfo.IsArrested)
            {
                // Show popup
                PopupCreator.CreateBailAccomplice(robInfo, false);
            }

            // Not a member
            else if (robInfo.GetOwner() == null && !robInfo.IsArrested || !robInfo.IsAccomplice || robInfo.m_accompliceType == RobberInfo.ACCOMPLICE_TYPE.LEADER)
            {
                // Non-accomplice go to category
                if (robInfo.GetOwner() != null || Application.loadedLevelName == "2_Selection" || (cnrManager) && cnrManager.GetLevelComplete())
                {

                    GoToCategory(null);
                }
            }

            // Buyable
            else if (robInfo.GetOwner() != null)
            {
                // Hired accomplices get the fire prompt, or a category jump when employment is
                // secured. Unhired ones get the hire prompt.
                if (robInfo.IsHired())
                {
                    if (robInfo.m_employmentSecured == true)
                    {
                        //can't fire an accomplice whose employment is secured
                        GoToCategory(null);
                    }
                    else
                    {
                        ShowFirePrompt(robInfo);
                    }
                }
                else
                {
                    ShowHirePrompt(robInfo);
                }
            }
        }
    }

    /// <summary>
    /// Accomplice slots use HandleRobber. Plain tiles are recognised by the active non-item holder
    /// rather than by slot type, and jump to their category when unlocked. Anything else is bought
    /// through Store.BuyItem.
    /// </summary>
    public void Buy()
    {
        if(m_information is RobberSlotInformation)
        {
            HandleRobber();
        }

        else if (m_nonItemHolder.activeSelf)
        {
            if (!m_information.storeItem.m_isLocked)
            {
                GoToCategory(null);
            }
        }

        else
        {
            Debug.Log("Item Purchased");
            Store.Get().BuyItem(m_information.storeItem, true);
        }

    }

    /// <summary>
    /// Registers the accomplice as current in the inventory and pushes the robber data. Only when
    /// an owner exists and the accomplice is free does it show the Robber, redraw this slot, log
    /// the hire, and jump to the category.
    /// </summary>
    private void HireAccomplice(object obj)
    {
        RobberInfo robberInfo = (m_information as RobberSlotInformation).robberInfo;
        InventoryManager.Get().SetCurrentRobberInfo(robberInfo);

        InventoryManager.Get().GiveRobberInformation();

        if (robberInfo.GetOwner() && !robberInfo.IsArrested)
        {
            robberInfo.GetOwner().GetComponent<Robber>().Show();
            SetInformation(m_information);

            // Event fields in order: event name, scene name, five empty fields, level index,
            // translated job name and device identifier.
            if (AdManager.Apmetrix != null)
                AdManager.Apmetrix.logEvent(
                 EventType.CUSTOM,
                new string[] {EventEnums.ACCOMPLICE.ACCOMPLICE_HIRE.ToString(), 
                                    Application.loadedLevelName, 
                                    string.Empty, 
                                    string.Empty, 
                                    string.Empty, 
                                    string.Empty,
                                    string.Empty,
                                    LevelManager.GetLoadedLevelIndex(),
                                    StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
                                    SystemInfo.deviceUniqueIdentifier}
                );
            GoToCategory(null);

        }
    }

    /// <summary>
    /// The secured check comes after the two inventory calls, so those calls run for every
    /// accomplice. Only the hide, redraw and logging below are skipped. Unlike hiring, firing does
    /// not jump to a category.
    /// </summary>
    void FireAccomplice(object obj)
    {
        RobberInfo robberInfo = (m_information as RobberSlotInformation).robberInfo;
        InventoryManager.Get().RemoveCurrentRobberInfo(robberInfo);
        InventoryManager.Get().GiveRobberInformation();
        
        //an accomplice whose employment is secured can't be fired
        if (robberInfo.m_employmentSecured == true)
            return;

        if (robberInfo.GetOwner() && !robberInfo.IsArrested)
        {
            robberInfo.GetOwner().GetComponent<Robber>().Hide();
            SetInformation(m_information);
            
            if (AdManager.Apmetrix != null)
                AdManager.Apmetrix.logEvent(
                 EventType.CUSTOM,
                new string[] {EventEnums.ACCOMPLICE.ACCOMPLICE_FIRE.ToString(), 
                                    Application.loadedLevelName, 
                                    string.Empty, 
                                    string.Empty, 
                                    string.Empty, 
                                    string.Empty,
                                    string.Empty,
                                    LevelManager.GetLoadedLevelIndex(),
                                    StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
                                    SystemInfo.deviceUniqueIdentifier}
                );
        }
    }

    /// <summary>
    /// Takes an object so it can serve as a popup button callback; the argument is ignored.
    /// </summary>
    void GoToCategory(object obj)
    {
        Store.Get().GoToCategory(m_information.storeItem);
    }

    /// <summary>
    /// Shows the remaining arrest time, clamped at zero and cut to whole seconds. Under an hour it
    /// is MM:SS, so 125 s gives "02:05". From an hour up it is HH:MM:SS, so 3725 s gives 62
    /// minutes, then 1 hour, 2 minutes and 5 seconds, "01:02:05".
    /// </summary>
    void Update()
    {
        if (m_isRobberInJail)
        {
            RobberSlotInformation robSlotInfo = m_information as RobberSlotInformation;
            RobberInfo robberInfo = robSlotInfo.robberInfo;

            if (robberInfo.IsArrested)
            {
                float remainingTime = (int)Mathf.Max(0, robberInfo.RobberBailInformation.RemainingArrestTime);
                int minutes = ((int)remainingTime) / 60;
                int sec = ((int)remainingTime) % 60;
                if (minutes < 60)
                    m_robberName.text = string.Format("{0}:{1}", (minutes < 10 ? "0" : string.Empty) + minutes.ToString(), (sec < 10 ? "0" : string.Empty) + sec.ToString());
                else
                {
                    int hour = ((int)remainingTime) / 60 / 60;
                    minutes = ((int)remainingTime) / 60 % 60;
                    m_robberName.text = string.Format("{0}:{1}:{2}", (hour < 10 ? "0" : string.Empty) + hour.ToString(), (minutes < 10 ? "0" : string.Empty) + minutes.ToString(), (sec < 10 ? "0" : string.Empty) + sec.ToString());
                }

            }
            else
            {
                // Once released, the card is rebuilt with the robber overload and the countdown
                // stops.
                SetInformation(m_information.name, m_information.icon, m_information.backGround, robberInfo);
                m_isRobberInJail = false;
            }

        }
    }

	/// <summary>
	/// Compares world widths taken from renderer bounds and does nothing if an object or renderer
	/// is missing or either width is zero. Text wider than half the background makes the background
	/// 1.5 times the text width. Example: background 2, text 1.6 gives ratio 0.8, so 2.4 / 2
	/// multiplies x by 1.2. The next call sees 2.4 and multiplies by 1, so repeated calls settle.
	/// Narrower text resets x to the default.
	/// </summary>
	private void ScaleStatusBackground()
	{
		if(m_statusBg == null || m_statusName == null || m_statusBg.renderer == null || m_statusName.renderer == null)
		{
			return;
		}
		
        float statusBackgroundWidth = m_statusBg.renderer.bounds.max.x - m_statusBg.renderer.bounds.min.x;
		
		float statusTextWidth = m_statusName.renderer.bounds.max.x - m_statusName.renderer.bounds.min.x;
		
		if(statusTextWidth > 0 && statusBackgroundWidth > 0)
		{
			float ratio = statusTextWidth / statusBackgroundWidth;
			float ratioScale = 0.5f;
			
			Vector3 localScale = m_statusBg.transform.localScale;
			
			if(ratio > ratioScale)
			{
				float additionalWidth = statusTextWidth + (statusTextWidth * (1f - ratioScale));
				float scaleRatio = additionalWidth / statusBackgroundWidth;
				localScale.x *= scaleRatio;
			}
			else
			{
				localScale.x = DEFAULT_STATUS_BACKGROUND_SCALE;
			}
			
			m_statusBg.transform.localScale = localScale;
		}		
	}
	
    /// <summary>
    /// A name containing "UNLOCK_" loses its first seven characters, which are that prefix when the
    /// name starts with it. So "UNLOCK_UPPER_MANHATTAN" becomes "UPPER_MANHATTAN", then
    /// "MANHATTAN_UPPER" before the borough lookup. It returns false without the prefix or when
    /// Store.Get() is null.
    /// </summary>
    private bool HasBeenPurchased(string inAppPurchaseID)
    {
        bool hasBeenPurchased = false;

        if (inAppPurchaseID.Contains("UNLOCK_"))
        {
            inAppPurchaseID = inAppPurchaseID.Remove(0, 7);

            if (Store.Get() != null)
            {
                if (inAppPurchaseID == "UPPER_MANHATTAN")
                    inAppPurchaseID = "MANHATTAN_UPPER";
                else if (inAppPurchaseID == "LOWER_MANHATTAN")
                    inAppPurchaseID = "MANHATTAN_LOWER";

                hasBeenPurchased = Store.Get().HasBoroughBeenPurchased(inAppPurchaseID);
            }
        }

        return hasBeenPurchased;
    }
}
