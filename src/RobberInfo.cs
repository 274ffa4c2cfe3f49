/*
 * Holds one robber's data: type, texts, unlock state, item slots and arrest and bail state.
 * UseItem can be called by name, by type or by index, and the first two resolve to the index
 * overload. That overload counts the use, falls back to the target ShowItems remembered, spawns
 * the item through the owning Robber, spends one count, hides the icons, adds achievement progress
 * and logs the event. Arrest fills the lazily created bail record from the active borough's
 * settings. Update counts the remaining jail time down and calls Release when it runs out.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RobberInfo
{	
	//  Constants
	public const float ARREST_DURATION = 1200.0f;
	public const float LEADER_ARREST_DURATION = 10800.0f;
    /// <summary>
    /// Arrest uses these as caps through the uint Min helper: one for the bail amount and one for
    /// the per-borough arrest count.
    /// </summary>
    private const uint MAX_BAIL_AMOUNT    = 1000000;
    private const uint MAX_TIMES_ARRESTED = 100;

    private const string LOCKED_ICON_PATH = "Textures/AccompliceIcons/icon_lock";
    private const string EMPTY_ICON_PATH  = "Textures/ItemIcons/Items_Icon_Empty";

	//  enums
	public enum ACCOMPLICE_TYPE
	{
		HACKER = 0,
		WHEEL_MAN,
		DEMOLITION,
		INFILTRATOR,
		CLIMBING,
		LEADER,
		/// <summary>
		/// TOTAL has value 6, one past LEADER, and NONE has value 7.
		/// </summary>
		TOTAL,
		NONE
	}
	
	public class ItemSlot
	{
		public enum SLOT_STATE
		{
			FILLED,
			EMPTY,
			LOCKED
		}
		
		public InventoryManager.InventoryItem m_item = null;
		/// <summary>
		/// New slots start LOCKED with cost 30. EnsureSlotAvailable or SetSlotState moves them on.
		/// </summary>
		public SLOT_STATE m_slotState = SLOT_STATE.LOCKED;
		public int m_slotCost = 30;
	}

    /// <summary>
    /// Shared by every RobberInfo instance. GetTextureFromIndex loads each on first use.
    /// </summary>
    private static UnityEngine.Texture2D m_emptyIcon = null;
    private static UnityEngine.Texture2D m_lockedIcon = null;

    /// <summary>
    /// Only the RobberBailInformation property creates this, using the accomplice type.
    /// </summary>
    private RobberBailInformation mBailInformation = null;

	//  Properties
	public ACCOMPLICE_TYPE m_accompliceType;
	public string m_bioText = string.Empty;
	public string m_nameText = string.Empty;
	/// <summary>
	/// Only AddItem and RemoveItem check the index range. The other index-taking methods index the
	/// list directly.
	/// </summary>
	public List<ItemSlot> m_items;
	public int m_cost;
	public bool m_employmentSecured;
	public int m_levelUnlock;
	public string m_textureName = string.Empty;
	public bool IsArrested { get; private set; }
    /// <summary>
    /// Both Arrest overloads set this and Release clears it. The public setter lets other code
    /// clear it too.
    /// </summary>
    public bool WasJustArrested { get; set; }

    public string m_boroughOfCapture = string.Empty;
    public string ArrestLocation { get; private set; }

    /// <summary>
    /// Changed only by Unlock and OnResetProgression. A reset leaves only the LEADER type unlocked.
    /// </summary>
    private bool m_unlocked = false;

	private Texture2D m_iconTexture;
	
	/// <summary>
	/// One remembered target per item type. ShowItems sets them, UseItem falls back to them when
	/// given no target, and HideItems clears one only if it still matches.
	/// </summary>
	private GameObject m_traversalTarget = null;
	private GameObject m_toolTarget = null;
	private GameObject m_defenseTarget = null;
	/// <summary>
	/// Set by SetRobber. UseItem calls GetComponent&lt;Robber&gt; on it whenever it has a target,
	/// so it must be set before items are used.
	/// </summary>
	private GameObject m_owner = null;

	
	/// <summary>
	/// When a LevelBuilder exists, its leaderType decides which type is the leader, so there a
	/// LEADER-type robber counts as an accomplice unless leaderType is LEADER.
	/// </summary>
	public bool IsAccomplice
	{
		get
		{
			if (LevelBuilder.Instance)
			{
				return (m_accompliceType != LevelBuilder.Instance.leaderType);
			}
			else
			{
				return (m_accompliceType != ACCOMPLICE_TYPE.LEADER);
			}
		}
	}

	/// <summary>
	/// False without an owner or without a Robber component on it; otherwise whatever
	/// Robber.IsShowing returns.
	/// </summary>
	public bool IsHired()
	{
		if(null == m_owner)
		{
			return false;
		}
		Robber robber = m_owner.GetComponent<Robber>();
		if(null == robber)
		{
			return false;
		}
		return robber.IsShowing();
	}

	/// <summary>
	/// A fixed value that does not depend on m_items.Count.
	/// </summary>
	public static int GetMaxItemSlots()
	{
		return 6;
	}
	
	public GameObject GetOwner()
	{
		return m_owner;
	}
	
	public ACCOMPLICE_TYPE GetAccomType()
	{
		return m_accompliceType;
	}

	public string GetBioText()
	{
		return m_bioText;
	}
	
	public string GetNameText()
	{
		return m_nameText;
	}
	
	public int GetCost()
	{
		return m_cost;
	}
	
	public int GetUnlockLevel()
	{
		return m_levelUnlock;
	}
	
	public Texture2D GetTexture()
	{
		
		// Loaded from the AccompliceIcons folder by m_textureName and cached per instance. A
		// failed load leaves it null, so the next call tries again.
		if(m_iconTexture == null)
		{
			m_iconTexture = Resources.Load("Textures/AccompliceIcons/" + m_textureName, typeof(Texture2D)) as Texture2D;
		}

		return m_iconTexture;
	}
	
	public int GetTotalItems()
	{
		return m_items.Count;
	}
	
	public string GetItemName(int itemIndex)
	{
		switch(m_items[itemIndex].m_slotState)
		{
		case ItemSlot.SLOT_STATE.LOCKED:
			return "LOCKED";
		case ItemSlot.SLOT_STATE.EMPTY:
			return "EMPTY";
		default:
			// A FILLED slot whose prefab was never set returns a marker string instead of calling
			// GetBaseItem.
			if(m_items[itemIndex].m_item.ItemGameObject == null)
			{
				return "BASE_ITEM_NOT_SET";
			}
			return m_items[itemIndex].m_item.GetBaseItem().Name;
		}
			
	}

	/// <summary>
	/// Gives the same result as GetTotalItemCount: GetTotalCount for FILLED slots and 0 for EMPTY
	/// or LOCKED ones.
	/// </summary>
	public int GetItemCountWithFree(int itemIndex)
	{
		if(m_items[itemIndex].m_slotState != ItemSlot.SLOT_STATE.FILLED)
		{
			return 0;
		}
		else
		{
			return m_items[itemIndex].m_item.GetTotalCount();
		}
	}
	
	public int GetItemCountWithFree( string itemName )
	{
		for(int i = 0; i < m_items.Count; ++ i)
		{
			// Compares the Unity object name, not BaseItem.Name, and skips slots that are not
			// FILLED.
			if(m_items[i].m_slotState == ItemSlot.SLOT_STATE.FILLED && m_items[i].m_item.GetBaseItem() && m_items[i].m_item.GetBaseItem().name == itemName)
			{
				return GetItemCountWithFree(i);
			}
		}
		return 0;
	}
	
	public int GetTotalItemCount(int itemIndex)
	{
		if(m_items[itemIndex].m_slotState != ItemSlot.SLOT_STATE.FILLED)
		{
			return 0;
		}
		else
		{
			return m_items[itemIndex].m_item.GetTotalCount();
		}

	}
	
	/// <summary>
	/// Uses GetCount, while the other count getters use GetTotalCount.
	/// </summary>
	public int GetItemCount(int itemIndex)
	{
		if(m_items[itemIndex].m_slotState != ItemSlot.SLOT_STATE.FILLED)
		{
			return 0;
		}
		else
		{
			return m_items[itemIndex].m_item.GetCount();
		}

	}
	public InventoryManager.InventoryItem GetInventoryItem(int itemIndex)
	{
		return m_items[itemIndex].m_item;
	}
	
	/// <summary>
	/// Does not check the slot state; the answer comes from m_item alone.
	/// </summary>
	public bool CanUseItem(int itemIndex)
	{
		return (m_items[itemIndex].m_item.GetTotalCount() > 0);
	}
	
	public Texture2D GetTextureFromIndex(int itemIndex)
	{
			switch(m_items[itemIndex].m_slotState)
			{
			case ItemSlot.SLOT_STATE.LOCKED:
				if(null == m_lockedIcon)
				{
					// LOCKED and EMPTY slots share one static icon each across all robbers. FILLED
					// slots show their item's own texture.
					m_lockedIcon = (Texture2D)Resources.Load(LOCKED_ICON_PATH, typeof(Texture2D));
				}
				return m_lockedIcon;
			case ItemSlot.SLOT_STATE.EMPTY:
				if(null == m_emptyIcon)
				{
					m_emptyIcon = (Texture2D)Resources.Load(EMPTY_ICON_PATH, typeof(Texture2D));
				}
				return m_emptyIcon;
			default:
				return m_items[itemIndex].m_item.ItemTexture;
			}
	}

	/// <summary>
	/// Loads the same lock icon as GetTextureFromIndex, but on every call and without storing it in
	/// m_lockedIcon.
	/// </summary>
	public Texture2D GetLockedTexture()
	{
		return (Texture2D)Resources.Load(LOCKED_ICON_PATH, typeof(Texture2D));
	}

	public BaseItem.ITEM_TYPE GetItemTypeFromIndex(int itemIndex)
	{
			return m_items[itemIndex].m_item.GetBaseItem().ItemType;
	}

	/// <summary>
	/// Uses the first FILLED slot whose base item Name matches. Returns null when none does.
	/// </summary>
	public GameObject UseItem(string item, GameObject itemTarget)
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if(m_items[i].m_slotState == ItemSlot.SLOT_STATE.FILLED && m_items[i].m_item.GetBaseItem().Name == item)
			{
				return UseItem(i, itemTarget);
			}
		}
		return null;
	}

	/// <summary>
	/// Uses the first FILLED slot of that item type, even if its count is zero; the index overload
	/// then returns null.
	/// </summary>
	public GameObject UseItem(BaseItem.ITEM_TYPE itemType, GameObject itemTarget)
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if(m_items[i].m_slotState == ItemSlot.SLOT_STATE.FILLED && m_items[i].m_item.GetBaseItem().ItemType == itemType)
			{
				return UseItem(i, itemTarget);
			}
		}
		return null;
	}
	
	public GameObject UseItem(int itemIndex, GameObject itemTarget)
	{
		// GetTotalItemCount is 0 for slots that are not FILLED. Empty, locked or spent slots
		// therefore return null before the use is counted.
		if(GetTotalItemCount(itemIndex) <= 0)
		{
			return null;
		}
		GameObject returnObj = null;
		
		// The use is counted here even if no target is found later and nothing is spawned.
		GameObject gameMGMT = GameObject.FindGameObjectWithTag("MGMT");
		if (gameMGMT != null)
		{
			CNR_GameManager gameMgmt = gameMGMT.GetComponent<CNR_GameManager>();
			if (gameMgmt)
			{
				gameMgmt.AddItemUseToCount();
			}
		}
		
		// Without an explicit target, uses the one ShowItems stored for this item's type. Types
		// other than the three listed keep a null target.
		if(!itemTarget)
		{
			switch( m_items[itemIndex].m_item.GetBaseItem().ItemType )
			{
			case BaseItem.ITEM_TYPE.TRAVERSAL:
				itemTarget = m_traversalTarget;
				break;
			case BaseItem.ITEM_TYPE.TOOL:
				itemTarget = m_toolTarget;
				break;
			case BaseItem.ITEM_TYPE.DEFENSE:
				itemTarget = m_defenseTarget;
				break;
			}
		}
	
		m_items[itemIndex].m_item.GetBaseItem().target = itemTarget;
		
		// Stays false when there is no target. The logged event then reports "Optional".
		bool wasFree = false;
		if(itemTarget)
		{
			// Spawning and spending one count happen only with a target. Without one, the item
			// stays in the slot but the code below still runs.
			returnObj = m_owner.GetComponent<Robber>().CreateItem(m_items[itemIndex].m_item.ItemGameObject, itemTarget);
			wasFree = RemoveItem(itemIndex, 1);
		}
		
		// Receives the target actually used, so a remembered target is cleared only if it is that
		// same object.
		HideItems(m_items[itemIndex].m_item.GetBaseItem().ItemType, itemTarget);		

		// Achievement progress depends on the item's Name. For WallExplosive it also depends on
		// whether the target is a blocker obstacle. Sneak, Sprint and unlisted names add nothing.
		switch( m_items[itemIndex].m_item.GetBaseItem().Name )
		{
		
		case "SafeTool":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.SleightOfHand, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.SleightOfHand2, 5.0f);
			break;
		case "DoorTool":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Infiltrator1, 20.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Infiltrator2, 10.0f);
			break;
		case "AlarmTool":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.MasterHacker, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.MasterHacker2, 5.0f);
			break;
		case "EMP":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Pinch, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Pinch2, 5.0f);
			break;
		case "WallExplosive":
			// A null target has no ObstacleBuilding, so no explosive achievement is added.
			ObstacleBuilding currObstacle = itemTarget ? itemTarget.GetComponent<ObstacleBuilding>() : null;
			if( currObstacle != null )
			{
				if( currObstacle.blockerObstacle )
				{
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DemoMan1, 10.0f);
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.DemoMan2, 5.0f);
				}
				else
				{
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.MadBomb1, 20.0f);
					AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.MadBomb2, 10.0f);
				}
			}
			break;
		case "SmokeBomb":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Fog1, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Fog2, 5.0f);
			break;
		case "Turbo":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Burnout1, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.Burnout2, 5.0f);
			break;
		case "Caltrops":
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.PopAWheel1, 10.0f);
			AchievementsManager.Instance.AddAchievementProgress(Achievements.Ids.PopAWheel2, 5.0f);
			break;
		case "Sneak":
		case "Sprint":
			break;
		}
		

			// Logs a use event only when the analytics object exists. The fields are item type,
			// name, free or optional, level and job name, and the device identifier.
			if(null != AdManager.Apmetrix)
			{
				AdManager.Apmetrix.logEvent(
					(int)EventEnums.EVENT_TYPE.EVENT,
					new string[]
					{
					EventEnums.ITEM_EVENT.ITEM_USE.ToString(),
					Application.loadedLevelName, 
					m_items[itemIndex].m_item.GetBaseItem().ItemType.ToString(),
					m_items[itemIndex].m_item.GetBaseItem().Name,
					wasFree ? "Free" : "Optional",
					string.Empty,
					string.Empty,						
					LevelManager.GetLoadedLevelIndex(),											
					StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),
					SystemInfo.deviceUniqueIdentifier,
					}
					); 					
			}
			
		// Refreshes the top display, if one exists, so the new count shows there.
		if(RobberAndItemsTopDisplay.Get() != null)
		{
			RobberAndItemsTopDisplay.Get().UpdateInfo();
		}
		return returnObj;
	}
	
	public void AddItem(int itemIndex, int count )
	{
		// An out-of-range index logs an error and changes nothing.
		if(itemIndex < m_items.Count && itemIndex >= 0)
		{
			m_items[itemIndex].m_item.AddCount(count);
			return;
		}
		Debug.LogError("AddItem - itemIndex (" + itemIndex + ") is not valid");
	}
	
	/// <summary>
	/// Subtracts by adding a negative count and returns AddCount's result, which UseItem reads as
	/// whether the use was free. For example, RemoveItem(2, 1) calls AddCount(-1) on slot 2.
	/// </summary>
	public bool RemoveItem(int itemIndex, int count)
	{
		if(itemIndex < m_items.Count && itemIndex >= 0)
		{
			return m_items[itemIndex].m_item.AddCount(-count);
		}
		Debug.LogError("RemoveItem - itemIndex (" + itemIndex + ") is not valid");
		return false;
	}


	void SetTraversalTarget(GameObject target)
	{
		m_traversalTarget = target;
	}
	
	void SetToolTarget(GameObject target)
	{
		m_toolTarget = target;
	}
	
	void SetDefenseTarget(GameObject target)
	{
		m_defenseTarget = target;
	}
	
	
	/// <summary>
	/// Remembers the target for this type. It then collects FILLED slots with a prefab, this type
	/// and a nonzero total count, and hands them to InventoryGUIManager. baseItem ends as the last
	/// match, or null when none match.
	/// </summary>
	public void ShowItems(BaseItem.ITEM_TYPE itemType, GameObject target, Vector3 offset)
	{
		switch(itemType)
		{
		case BaseItem.ITEM_TYPE.TRAVERSAL:
			SetTraversalTarget(target);
			break;
		case BaseItem.ITEM_TYPE.TOOL:
			SetToolTarget(target);
			break;
		case BaseItem.ITEM_TYPE.DEFENSE:
			SetDefenseTarget(target);
			break;
		}
		
		List<int> itemIndexes = new List<int>();
		InventoryManager.InventoryItem baseItem = null;
		for(int i = 0; i < m_items.Count; ++ i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			
			// Slots without a prefab are skipped before GetBaseItem is called on them.
			if(m_items[i].m_item.ItemGameObject == null)
			{
				continue;
			}
			else
			if(m_items[i].m_item.GetBaseItem().ItemType == itemType && m_items[i].m_item.GetTotalCount() != 0)
			{
				itemIndexes.Add(i);
				baseItem = m_items[i].m_item;
			}
		}
		
		
		InventoryGUIManager.Get().SetIcons(baseItem, itemIndexes, m_owner, target, itemType, offset);
	}
	
	public bool HasItem(BaseItem.ITEM_TYPE itemType)
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			// Counts != 0 as available, where HasItem(string) requires > 0.
			if(m_items[i].m_item.GetBaseItem().ItemType == itemType && m_items[i].m_item.GetTotalCount() != 0)
			{
				return true;
			}
		}
		return false;
	}
	
	public bool HasItem(string itemName)
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			
			// Skips FILLED slots that have no base item instead of reading its Name.
			if(m_items[i].m_item.GetBaseItem() == null)
			{
				continue;
			}
			
			if(m_items[i].m_item.GetBaseItem().Name == itemName && m_items[i].m_item.GetTotalCount() > 0)
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Clears the remembered target only if it is the given one. Only the DEFENSE case then also
	/// resets the time scale.
	/// </summary>
	public void HideItems(BaseItem.ITEM_TYPE itemType, GameObject target)
	{
		switch(itemType)
		{
		case BaseItem.ITEM_TYPE.TRAVERSAL:
			if(m_traversalTarget == target)
			{
				SetTraversalTarget(null);
			}
			break;
		case BaseItem.ITEM_TYPE.TOOL:
			if(m_toolTarget == target)
			{
				SetToolTarget(null);
			}
			break;
		case BaseItem.ITEM_TYPE.DEFENSE:
			if(m_defenseTarget == target)
			{
				SetDefenseTarget(null);
				TimeExtensions.SetTimeScale(1.0f, 0.0f);
			}	
			break;
		}
		
		// Icons are hidden even when the remembered target did not match.
		InventoryGUIManager.Get().HideIcons(itemType, m_owner, target);
	}
	
	public void SetRobber(GameObject robber)
	{
		m_owner = robber;
	}
	
	public bool IsUnlocked()
	{
		return m_unlocked;
	}
	
	public void Unlock()
	{
		m_unlocked = true;
	}
	
	public void Arrest()
	{
		// These flags are set before the borough check, so they stay set even when the bail data
		// cannot be found.
		IsArrested = true;
        WasJustArrested = true;

        var borough = BoroughSelect.Instance.GetActiveBorough();
        var boroughBail = (borough != null) ? borough.BailInformation : null;

        if (boroughBail == null)
        {
            Debug.LogError("Error in { RobberInfo.cs } : Unable to retreive reference to current borough/current borough's bail information! Unable to place robber in jail!");
            return;
        }

        // Runs before the active borough's entry in ArrestRecord is read and clamped below.
        RobberBailInformation.UpdateArrestRecord();
        RobberBailInformation.ArrestDuration = (m_accompliceType == ACCOMPLICE_TYPE.LEADER) ? boroughBail.LeaderJailTime : boroughBail.AccompliceJailTime;
        // The borough's jail time is multiplied by 60, and Update counts it down by deltaTime
        // seconds. For example, 20 becomes 1200 seconds.
        RobberBailInformation.ArrestDuration *= 60.0f;
        RobberBailInformation.RemainingArrestTime = RobberBailInformation.ArrestDuration;
        // Caps the active borough's arrest count at 100.
        RobberBailInformation.ArrestRecord[BoroughSelect.GetActiveBoroughName()] = (int)Min(MAX_TIMES_ARRESTED, (uint)RobberBailInformation.ArrestRecord[BoroughSelect.GetActiveBoroughName()]);
        // Bail is BaseBailCost + (count - 1) * InterestRate, capped at 1,000,000. For example,
        // base 500, rate 250 and a third arrest give 500 + 2 * 250 = 1000. The sum is cast to uint
        // before the cap, so a negative sum wraps to a large value and is then capped.
        RobberBailInformation.BailAmount = (int)Min(MAX_BAIL_AMOUNT, (uint)(boroughBail.BaseBailCost + ((RobberBailInformation.ArrestRecord[BoroughSelect.GetActiveBoroughName()] - 1) * boroughBail.InterestRate)));

        var systemTime = System.DateTime.Now.ToUniversalTime();

        int Year = systemTime.Year;
        int Month = systemTime.Month;
        int Day = systemTime.Day;

        int Hour = systemTime.Hour;
        int Minute = systemTime.Minute;
        int Second = systemTime.Second;

        // Stored as UTC year, month, day, hour, minute and second, joined by commas, with no zero
        // padding.
        RobberBailInformation.TimeOfArrest = string.Format("{0},{1},{2},{3},{4},{5}", Year, Month, Day, Hour, Minute, Second);
	}
    
	/// <summary>
	/// Sets only the flags and the remaining time. It leaves the duration, bail and arrest record
	/// unchanged and does not look up a borough.
	/// </summary>
	public void Arrest(float time)
	{
		IsArrested = true;
        WasJustArrested = true;
        RobberBailInformation.RemainingArrestTime = time;
	}
    
	/// <summary>
	/// Clears the flags, timer, TimesCaught and arrest time, but keeps ArrestRecord and BailAmount.
	/// If the level selection panel is open, its accomplice list is refreshed.
	/// </summary>
	public void Release()
	{
		IsArrested = false;
        WasJustArrested = false;

        RobberBailInformation.RemainingArrestTime = 0.0f;
        RobberBailInformation.TimesCaught = 0;
        RobberBailInformation.TimeOfArrest = string.Empty;
		
		if (m_accompliceType == ACCOMPLICE_TYPE.LEADER)
		{
			// Player is no longer in jail.
			CNR_GameManager.isPlayerInJail = false;
		}
		
		if(PanelManager.Get())
		{
			GameObject panelPrefab = PanelManager.Get().GetPanel("LevelSelectionPanel");
			if (null != panelPrefab && panelPrefab.activeSelf)
			{
				Panel panel = panelPrefab.GetComponent<Panel>();				
				if(panel!=null)
				{				
					SetMissionContent missionContent = panel.gameObject.GetComponentInChildren<SetMissionContent>();
					if(missionContent!=null)
						missionContent.SetAccomplices();					
				}
					
			}
		}
	}

	/// <summary>
	/// RobberInfo is not a MonoBehaviour, so this runs only when other code calls it. Release
	/// happens on the first call after the remaining time reaches zero or below.
	/// </summary>
	public void Update()
	{
		if(IsArrested)
		{
            // Subtracts the frame time and tests the result in one step.
            if ((RobberBailInformation.RemainingArrestTime -= UnityEngine.Time.deltaTime) <= 0.0f)
			    Release();
		}
	}
	

	/// <summary>
	/// If a FILLED slot already holds an item with this Name, only its count is replaced and slot
	/// is ignored. Otherwise a new item is built from the prefab and large icon of that name and
	/// placed in slot as FILLED.
	/// </summary>
	public void ReplaceItem( int slot, string itemName, int count )
	{
		//Try to find it in the inventory
		for(int i = 0; i < m_items.Count; ++i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			
			BaseItem item = m_items[i].m_item.GetBaseItem();
			if( item && item.Name == itemName)
			{
				m_items[i].m_item.ClearCount();
				m_items[i].m_item.AddCount(count);
				return;
			}
		}
		
		InventoryManager.InventoryItem inventoryItem = new InventoryManager.InventoryItem();
		inventoryItem.ItemGameObject = (GameObject)Resources.Load("Prefabs/Items/" + itemName, typeof(GameObject));
		inventoryItem.AddCount(count);
		
		inventoryItem.ItemTexture = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + itemName, typeof(Texture2D));

		ItemSlot copy = m_items[slot];
		copy.m_item = inventoryItem;
		copy.m_slotState = ItemSlot.SLOT_STATE.FILLED;
		m_items[slot] = copy;
	}
	
	/// <summary>
	/// Does the same load as ReplaceItem without searching first, so the same item can end up in
	/// two slots.
	/// </summary>
	public void ForceReplaceItem( int slot, string itemName, int count )
	{
		InventoryManager.InventoryItem inventoryItem = new InventoryManager.InventoryItem();
		inventoryItem.ItemGameObject = (GameObject)Resources.Load("Prefabs/Items/" + itemName, typeof(GameObject));
		inventoryItem.AddCount(count);
		
		inventoryItem.ItemTexture = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + itemName, typeof(Texture2D));

		ItemSlot copy = m_items[slot];
		copy.m_item = inventoryItem;
		copy.m_slotState = ItemSlot.SLOT_STATE.FILLED;
		m_items[slot] = copy;
		
	}
	
	public ItemSlot.SLOT_STATE GetSlotState(int slot)
	{
		return m_items[slot].m_slotState;
	
	}
	
	public int GetSlotCost(int slot)
	{
		return m_items[slot].m_slotCost;
	}
	
	/// <summary>
	/// Changes only the state and leaves m_item as it was.
	/// </summary>
	public void SetSlotState(int slot, ItemSlot.SLOT_STATE state)
	{
		m_items[slot].m_slotState = state;
	}
	
	/// <summary>
	/// Sets the count on the first FILLED slot whose item Name matches. Unlike ReplaceItem, it does
	/// nothing when no slot matches.
	/// </summary>
	public void SetItemCount(string itemName, int count)
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			
			BaseItem item = m_items[i].m_item.GetBaseItem();
			if( item && item.Name == itemName)
			{
				m_items[i].m_item.ClearCount();
				m_items[i].m_item.AddCount(count);
				return;
			}
		}
		
	}
	
	public bool HasItems()
	{
		for(int i = 0; i < m_items.Count; ++i)
		{
			if( m_items[i].m_slotState != ItemSlot.SLOT_STATE.FILLED )
			{
				continue;
			}
			
			if( m_items[i].m_item.GetTotalCount() > 0 )
			{
				return true;
			}
			
		}
		return false;
	}
	
	/// <summary>
	/// Turns LOCKED into EMPTY and leaves EMPTY and FILLED slots unchanged.
	/// </summary>
	public void EnsureSlotAvailable( int slot )
	{
		if( m_items[slot].m_slotState == ItemSlot.SLOT_STATE.LOCKED )
		{
			m_items[slot].m_slotState = ItemSlot.SLOT_STATE.EMPTY;
		}
	}

    /// <summary>
    /// Created on first access with the current m_accompliceType, then kept for the rest of this
    /// instance's life.
    /// </summary>
    public RobberBailInformation RobberBailInformation
    {
        get
        {
            if (mBailInformation == null)
                mBailInformation = new RobberBailInformation(m_accompliceType);

            return mBailInformation;
        }
    }

    /// <summary>
    /// Puts the robber back to its starting state: released, unlocked only if it is the leader, and
    /// with an empty arrest record. WasJustArrested is left as it was.
    /// </summary>
    public void OnResetProgression()
    {
        IsArrested = false;
        m_unlocked = (m_accompliceType == ACCOMPLICE_TYPE.LEADER);
        RobberBailInformation.RemainingArrestTime = -1.0f;
        RobberBailInformation.TimeOfArrest = string.Empty;
        RobberBailInformation.ArrestDuration = 0.0f;
        RobberBailInformation.BailAmount = 0;
        RobberBailInformation.TimesCaught = 0;
        RobberBailInformation.ArrestRecord.Clear();
    }
    private uint Min(uint lhs, uint rhs)
    {
        return (lhs < rhs) ? lhs : rhs;
    }
}
