/*
 * Runs the in-game shop. It reads the item catalogue from the StoreItems CSV into a static list
 * that every Store instance shares, tracks each item's lock state and owned count, and copies
 * those counts to every robber in the inventory. Browsing is a two-level menu: the top level lists
 * the exchange and each robber, and picking one filters the catalogue into pages of two, drawn by
 * whichever StoreDisplay is assigned. Items bought with in-game currency open a copy of the buy
 * popup, while real-money items go through StoreKitInterfacer, whose product, invalid-ID and
 * transaction callbacks set prices and availability and deliver the goods. Inventory and a bitmask
 * of purchased boroughs are saved and loaded as JSON through SaveManager delegates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.SocialPlatforms;
using SimpleJSON;

public class Store : MonoBehaviour
{
	/// <summary>
	/// Pairs a lookup name with a clip. PlaySound matches on m_name and plays the clip by its name.
	/// </summary>
	[Serializable]
	public class StoreSounds
	{
		public string m_name;
		public SetAudioClip m_audioClip;
	}
	/// <summary>
	/// Serves both as the item kind and, through m_category, as the menu level. TOTAL marks the
	/// top-level category list, ITEM marks one robber's items, and EXCHANGE and NEW are flat lists.
	/// NONE is given to catalogue rows whose first robber type is NONE.
	/// </summary>
	public enum STORE_ITEM_TYPE
	{
		LEVEL = 0,
		EXCHANGE,
		ITEM,
		NEW,
		NONE,
		TOTAL
	}

	/// <summary>
	/// This is a very simple class that just holds data.
	/// To create a storeItem just use:
	/// StoreItem storeItem = new StoreItem();
	/// </summary>
	public class StoreItem
	{
		/// <summary>
		/// Key for every lookup by name and for the icon path. For top-level entries it holds the
		/// translated exchange label or a robber's name instead.
		/// </summary>
		public string		m_name = string.Empty;
		public string		m_info = string.Empty;
		/// <summary>
		/// Integer price, shown only when m_friendlyCost is empty.
		/// </summary>
		public int			m_cost;
		public bool			m_isLocked;
		/// <summary>
		/// Owned quantity. It is copied to every robber through SetItemCount and saved in the JSON
		/// inventory.
		/// </summary>
		public int			count;
		/// <summary>
		/// Parsed from the semicolon-separated RobberTypes column. Entry 0 decides the item type,
		/// and on unlock it decides which robber type gets the item equipped.
		/// </summary>
		public List<RobberInfo.ACCOMPLICE_TYPE> 	m_supportedRobberTypes;
		public STORE_ITEM_TYPE				m_itemType;
		/// <summary>
		/// Store product ID for in-app items. The literal NO or YES marks an item that is not an
		/// in-app purchase.
		/// </summary>
		public string						m_productID;
		/// <summary>
		/// Price string supplied by the store. For in-app items it reads UNAVAILABLE until product
		/// info arrives.
		/// </summary>
		public string						m_friendlyCost			= string.Empty;
		public bool							m_isAvailable			= true;
		/// <summary>
		/// Package contents as Name:Count pairs. A single empty entry means the item is not a
		/// package.
		/// </summary>
		public string[]						m_extraData				= new string[]{ string.Empty };
		public bool							m_isInAppPurchase;
		public bool							m_isPackage;
		/// <summary>
		/// Semicolon-separated mission names that must all be past LOCKED before the item opens.
		/// </summary>
		public string						m_reqMissions			= string.Empty;
		/// <summary>
		/// Translation key of the mission this purchase unlocks.
		/// </summary>
		public string						m_missionUnlocked		= string.Empty;
	};
	
	
	/// <summary>
	/// Top-level entries, rebuilt on every ShowStore: the exchange entry first, then one entry per
	/// robber.
	/// </summary>
	private List<StoreItem>		m_storeCategories = new List<StoreItem>();
	/// <summary>
	/// The filtered list for the current category. Page count is derived from it.
	/// </summary>
	private List<StoreItem>		m_curStoreItems = new List<StoreItem>();

	/// <summary>
	/// Only one display is driven: this one if assigned, otherwise the iPhone one.
	/// </summary>
	public StoreDisplay m_storeDisplay; 
	public StoreDisplay m_storeDisplayIphone;
	
	/// <summary>
	/// Maps each product ID to the same StoreItem object held in m_storeItems, so price,
	/// availability and lock changes made through this map show up in the catalogue. Replaced on
	/// every ReadStoreItems.
	/// </summary>
	private static Dictionary<string, StoreItem> m_productIDs;
	/// <summary>
	/// Static so that the catalogue, counts and locks outlive any single Store and can be reached
	/// by the static save, load and unlock methods.
	/// </summary>
	private static List<StoreItem>	m_storeItems		= null;
	private int						m_curPage			= 0;
	/// <summary>
	/// Two entries per page, so five entries give ceil(5 / 2) = 3 pages.
	/// </summary>
	private int						m_numItemsPerPage	= 2;
	private int						m_numPages			= 1;

	//TOTAL if not in a sub category. EXCHANGE/ITEM/LEVEL
	private STORE_ITEM_TYPE			m_category			= STORE_ITEM_TYPE.TOTAL;
	public GameObject				m_buyPopup;
	public GameObject				m_backButton;
	/// <summary>
	/// In-progress popup from the last real-money purchase. Any finishing transaction dismisses it.
	/// </summary>
	protected GameObject			m_IAPPopup;
	private bool					m_isShowing			= false;
	
	/// <summary>
	/// Robber whose items the ITEM category shows. It is null in every other category.
	/// </summary>
	private RobberInfo				m_curRobberInfo;

	public List<StoreSounds>		m_storeSounds;
	private CNR_GameManager			m_cnrGameManager;
	
	//Text at top right that shows info or name.
	public GameObject				m_topRightInfo;
	public GameObject				m_topRightIcon;

	public Color					m_normalColor;

	/// <summary>
	/// Set in Awake by the copy that survives, so Get returns null before that. Static callers
	/// check for this.
	/// </summary>
	private static					Store m_instance;
	public static Store Get()
	{
		return m_instance;
	}
	
	/// <summary>
	/// Reads the catalogue before registering the delegates, so Load always finds the items it
	/// restores.
	/// </summary>
	public static void SetSaveLoadDelegates()
	{
		ReadStoreItems();
		
		SaveManager.AddSaveLoadDelegate("Inventory", Store.Save, Store.Load);
		SaveManager.AddSaveLoadDelegate("PurchaseHistory", Store.SaveBoroughPurchaseHistory, Store.LoadBoroughPurchaseHistory);
	}
	
	void Awake()
	{
		// If this is an original store, then there's no reason to keep it around.
		if( name == "Store" )
		{
			Destroy(gameObject);
			return;
		}
		
		// Assigned only after the name check, so a destroyed object never becomes the instance.
		m_instance = this;
		
		if(StoreKitInterfacer.instance == null)
		{
			StoreKitInterfacer.Spawn();
		}

		// The callbacks are hooked up before the product request below, so its replies reach
		// ReceiveProducts and ReceiveInvalidIDs.
		StoreKitInterfacer.instance.AddReceivedProductInfoCallback(ReceiveProducts);
		StoreKitInterfacer.instance.AddInvalidIDCallback(ReceiveInvalidIDs);
		StoreKitInterfacer.instance.AddTransactionsUpdateCallback(TransactionUpdateReceiver);
		
		//If we've already read the items, send over a request for all their details.
		if(m_productIDs != null)
		{
			// Keys are copied into an array because GetProducts takes a string array.
			string[] pIDs = new string[m_productIDs.Count];
			m_productIDs.Keys.CopyTo(pIDs, 0);
			SendProductRequest(pIDs);
		}
		
		//Regardless, we need the store items.
		if( m_storeItems == null )
		{
			ResetStore();
		}

		// m_isShowing is still false here, so the display is left untouched and only the fat-bucks
		// part of the call runs.
		HideStore(true);
	}

	void Start()
	{	
		GameObject gamePlayObj = GameObject.Find("GamePlay");
		if (gamePlayObj)
		{
			m_cnrGameManager = gamePlayObj.GetComponent<CNR_GameManager>();
		}

		// Applies mission-based locks to in-app items as soon as the store exists. Both arguments
		// are ignored by that method.
		NotifyLockMission(string.Empty, false);
		
		// Back is registered once under StoreBack. SetCategory only turns the StoreBack context on
		// and off.
		GameManager.Instance.AddBackDelegate("StoreBack", Back);
		
		m_isShowing = false;
	}
	
	void OnDestroy()
	{
		if(StoreKitInterfacer.instance)
	   	{
			StoreKitInterfacer.instance.RemoveReceivedProductInfoCallback( ReceiveProducts );
	   		StoreKitInterfacer.instance.RemoveInvalidIDCallback( ReceiveInvalidIDs );
			StoreKitInterfacer.instance.RemoveTransactionsUpdateCallback (TransactionUpdateReceiver);
	   	}
		
		// A back context exists only while the store is in a sub-category, so it is removed only
		// in that case.
		if( m_category != STORE_ITEM_TYPE.TOTAL )
		{
			GameManager.Instance.RemoveBackContext("StoreBack");
		}
		GameManager.Instance.RemoveBackDelegate("StoreBack");
	}
	
	/// <summary>
	/// Copies every item's count to every robber. The robber list is fetched again for each item.
	/// </summary>
	public void GiveItemCount()
	{
		for( int i = 0; i < m_storeItems.Count; i++)
		{
			List<RobberInfo> robbers = InventoryManager.Get().AllRobbers;
			
			for( int j = 0; j < robbers.Count; j++)
			{
				robbers[j].SetItemCount(m_storeItems[i].m_name, m_storeItems[i].count);
			}
		}
	}
	
	public void ToggleStore()
	{
		if( m_isShowing )
		{
			HideStore();
		}
		else
		{
			ShowStore();
		}
	}

	public void ShowStore()
	{
		if( m_isShowing )
			return;
		
		// Goes to the top level without refreshing, because m_storeCategories is rebuilt just
		// below and UpdateItems runs after that.
		SetCategory(STORE_ITEM_TYPE.TOTAL, null, false);
		
		m_storeCategories.Clear();
		
		StoreItem storageItem = new StoreItem();
		storageItem.m_name = StringTranslator.GetString("GO_TO_EXCHANGE");
		storageItem.m_itemType = STORE_ITEM_TYPE.TOTAL;
		m_storeCategories.Add( storageItem );

		int cnt = InventoryManager.Get().AllRobbers.Count;
		for( int i=0; i < cnt; i++ )
		{
			storageItem = new StoreItem();
			storageItem.m_name = InventoryManager.Get().AllRobbers[i].GetNameText();
			storageItem.m_itemType = STORE_ITEM_TYPE.TOTAL;
			// Locked robbers are still listed; only their lock flag differs.
			storageItem.m_isLocked = !InventoryManager.Get().AllRobbers[i].IsUnlocked();
			m_storeCategories.Add(storageItem);
		}
		// Set before UpdateItems so that NotifyLockMission redraws the page from now on.
		m_isShowing = true;
		UpdateItems(true);
		
		PlaySound("StoreEnter");
	}
	
	public void HideStore()
	{
		if( !m_isShowing )
			return;
		
		m_isShowing = false;
		
		if(m_storeDisplay)
		{
			// Passing null clears the items shown on the display.
			m_storeDisplay.SetItems( null );
		}
		else if(m_storeDisplayIphone)
		{
			m_storeDisplayIphone.SetItems( null );
		}
	}
	
	public void HideStore(bool hideFatBucks)
	{
		HideStore();
		if(hideFatBucks)
		{
			HideFatBucks();	
		}
	}
	
	public void ShowFatBucks()
	{
	}
	
	public void HideFatBucks()
	{
	}
	
	/// <summary>
	/// Rebuilds the catalogue inside the existing list object and replaces m_productIDs. StoreItem
	/// objects from an earlier read no longer receive updates from this class.
	/// </summary>
	static void ReadStoreItems()
	{
		if(m_storeItems == null)
		{
			m_storeItems = new List<StoreItem>();
		}
		else
		{
			m_storeItems.Clear();
		}
		// Each row is a dictionary from column name to text. Looking up a missing column throws.
		List<Dictionary<string,string>> storeItems = CSVReader.ReadCSVFile("TextAssets/StoreItems");

		//Read into our list the item names			
		m_productIDs = new Dictionary<string, StoreItem>();
		
		for( int i = 0; i < storeItems.Count; i++ )
		{
			StoreItem item = new StoreItem();
			item.m_name = storeItems[i]["ItemName"];
			item.m_info = storeItems[i]["Info"];
			
			// int.Parse throws on a non-numeric Price, which stops the whole read.
			item.m_cost = int.Parse( storeItems[i]["Price"] );
			item.m_isLocked = true;
			
			item.m_supportedRobberTypes = new List<RobberInfo.ACCOMPLICE_TYPE>();
			string[] robbers = storeItems[i]["RobberTypes"].Split(new char[] {';'});
			
			item.m_itemType = STORE_ITEM_TYPE.ITEM;
			// Each name must match an ACCOMPLICE_TYPE member, or Enum.Parse throws. For example, a
			// RobberTypes value of TOTAL turns the row into an unlocked EXCHANGE item below.
			foreach (string r in robbers)
				item.m_supportedRobberTypes.Add((RobberInfo.ACCOMPLICE_TYPE)Enum.Parse(typeof(RobberInfo.ACCOMPLICE_TYPE), r));
			
			if(item.m_supportedRobberTypes[0] == RobberInfo.ACCOMPLICE_TYPE.TOTAL)
			{
				item.m_isLocked = false;
				item.m_itemType = STORE_ITEM_TYPE.EXCHANGE;
			}
			else if(item.m_supportedRobberTypes[0] == RobberInfo.ACCOMPLICE_TYPE.NONE)
			{
				item.m_isLocked = false;
				item.m_itemType = STORE_ITEM_TYPE.NONE;
			}
			
			//NO means we can't buy this item. YES means it's purchaseable.
			item.m_productID = storeItems[i]["ProductIdentifier"];
			// NO and YES both give false. Any other value counts as a product ID, and that item
			// starts unavailable until the store replies.
			item.m_isInAppPurchase = item.m_productID != "NO" && item.m_productID != "YES";
			// Dictionary.Add below throws on a duplicate product ID, so every in-app row needs its
			// own ID.
			if(item.m_isInAppPurchase)
			{
				//Add to the list of product Identifiers that we will ask about on Awake()
				m_productIDs.Add(item.m_productID, item);
				item.m_isAvailable = false;
				item.m_friendlyCost = "UNAVAILABLE";
			}
			else
			{
				item.m_isAvailable = true;
			}
			
			// Packages are always purchasable here. ReceiveProducts and UnlockItem may lock them
			// again based on their contents.
			item.m_isPackage = storeItems[i]["Type"] == "PACKAGE" ? true : false;
			if(item.m_isPackage)
			{
				item.m_isLocked = false;
			}
			
			// Splitting an empty column gives one empty entry, which CheckPackage and
			// CheckAndGivePackage treat as "not a package".
			item.m_extraData = storeItems[i]["ExtraData"].Split(new char[]{';'});
			item.m_missionUnlocked = storeItems[i]["MissionUnlocked"];
			item.m_reqMissions = storeItems[i]["RequiredMissions"];
			
			m_storeItems.Add( item );
		}
		
		// Runs only when a Store already exists. Otherwise Awake sends the product request once a
		// Store is created.
		if(	Get() )
		{
			string[] pIDs = new string[m_productIDs.Count];
			m_productIDs.Keys.CopyTo(pIDs, 0);
			Get().SendProductRequest(pIDs);
			Get().NotifyLockMission( string.Empty, false );
		}
	}
	
	private void SendProductRequest(string[] pIDs)
	{
		StoreKitInterfacer.instance.GetProducts(pIDs);
	}
	
	private void ReceiveProducts(StoreKitInterfacer.IAPProduct[] prods)
	{
		// Called on every reply, before any product data is used.
		StoreKitInterfacer.instance.EnsureHookedUp();
		
		for(int i = 0; i < prods.Length; i++)
		{
			// Entries without an ID are skipped. IDs not in the catalogue are logged and skipped.
			if(!string.IsNullOrEmpty(prods[i].pID))
			{
				if(!m_productIDs.ContainsKey(prods[i].pID))
				{
					Debug.LogError("Unknown product id received: " + prods[i].pID);
					continue;
				}
				
				StoreItem item = m_productIDs[ prods[i].pID ];
				
				// The store's localized price replaces UNAVAILABLE, and the item becomes
				// purchasable.
				item.m_friendlyCost = prods[i].cost;
				item.m_isAvailable = true;
				
				//If this is one of the named product themes, don't try to check for a bundle.
				if(!item.m_name.StartsWith("UNLOCK_"))
				{
					Dictionary<string, int> itemsIncluded;
					// A bundle stays locked while any item it contains, other than the FatBucks
					// currency entry, is still locked. For example, contents Turbo:3 with Turbo
					// still locked keep the bundle locked.
					if(CheckPackage(item, out itemsIncluded))
					{
						//only if we've not bought the itms so far. 
						foreach(string key in itemsIncluded.Keys)
						{
							if(key != "FatBucks")
							{
								if(GetItemWithName(key).m_isLocked)
								{
									item.m_isLocked = true;
								}
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Every known ID the store rejects is marked UNAVAILABLE, so UpdatePage shows it as locked and
	/// BuyItemRealMoney refuses it.
	/// </summary>
	private void ReceiveInvalidIDs(string[] ids)
	{
		for(int i = 0; i < ids.Length; i++)
		{
			if(!string.IsNullOrEmpty(ids[i]))
			{
				if(!m_productIDs.ContainsKey(ids[i]))
				{
					Debug.LogError("Unknown product id receved as invalid: " + ids[i]);
					continue;
				}
				
				Debug.LogError( "Invalid ID: " + ids[i] );
				
				StoreItem item = m_productIDs[ids[i]];
				item.m_friendlyCost = "UNAVAILABLE";
				item.m_isAvailable = false;
			}
		}
	}
	
	/// <summary>
	/// Forces the store to reload the store items.
	/// 
	/// Useful for debugging when you modify the csv
	/// in run mode and what to retest for changes
	/// without having to quit play mode.
	/// </summary>
	public void ResetStore()
	{
		// Rereading also resets every item's count and lock to its catalogue default.
		ReadStoreItems();

		//Iterate through and re-disable the unlocks.
		foreach(KeyValuePair<string, Store.StoreItem> entry in m_productIDs)
		{
			// These keys are product IDs. Every product whose ID starts with UNLOCK_ is made
			// buyable again after the reread.
			if(entry.Key.StartsWith("UNLOCK_"))
			{
				entry.Value.m_isLocked = false;
			}
		}
		
		if(m_curStoreItems == null)
		{
			m_curStoreItems = new List<StoreItem>();
		}
		else
		{
			m_curStoreItems.Clear();
		}
		// The currency is reset only when an InventoryManager exists.
		if(InventoryManager.Get())
		{
			InventoryManager.Get().ResetFatBucks();
		}
	}
	
	private void ShowBuyPrompt()
	{
		m_buyPopup.SetActive(true);
	}
	
	/// <summary>
	/// Adds to the count, copies the new count to every robber, redraws the page and returns the
	/// item name. The index must be valid for m_storeItems.
	/// </summary>
	private string IncrementItemCount(int index, int count = 1)
	{
		StoreItem item = m_storeItems[index];
		
		item.count += count;
		List<RobberInfo> robbers = InventoryManager.Get().AllRobbers;
		for(int i = 0; i < robbers.Count; i++)
		{
			robbers[i].SetItemCount(item.m_name, item.count);
		}
		UpdatePage();
		return item.m_name;
	}
	
	/// <summary>
	/// Static, so Load can call it before a Store exists. Unlike the increment, it does not redraw
	/// the page.
	/// </summary>
	static void SetItemCount(int index, int count)
	{
		StoreItem item = m_storeItems[index];

		item.count = count;
		List<RobberInfo> robbers = InventoryManager.Get().AllRobbers;
		for(int i = 0; i < robbers.Count; i++)
		{
			robbers[i].SetItemCount(item.m_name, item.count);
		}
	}
	
	/// <summary>
	/// Clamps the count at zero. Unlike the other two, it neither copies the count to robbers nor
	/// redraws.
	/// </summary>
	void DecrementItemCount(int index)
	{
		StoreItem item = m_storeItems[index];
		
		item.count--;
		if( item.count < 0 )
		{
			item.count = 0;
		}
	}
	
	/// <summary>
	/// Increments the item count.
	/// </summary>
	/// <param name='itemName'>
	/// The name of the item to increment the count of.
	/// </param>
	public void IncrementItemCount(string itemName, int count = 1)
	{
		// Only the first item with that name changes. An unknown name does nothing.
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			if(m_storeItems[i].m_name == itemName)
			{
				IncrementItemCount( i, count );
				break;
			}
		}
	}
	
	public static void SetItemCount(string itemName, int count)
	{
		// Same lookup rule as the increment: the first match is set, and an unknown name is
		// ignored.
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			if(m_storeItems[i].m_name == itemName)
			{
				SetItemCount( i, count );
				break;
			}
		}
	}
	
	/// <summary>
	/// Decrements the item count.
	/// Does not return an item count.
	/// </summary>
	/// <param name='itemName'>
	/// The name of the item to decrement the count of.
	/// </param>
	public void DecrementItemCount(string itemName)
	{
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			if(m_storeItems[i].m_name == itemName)
			{
				DecrementItemCount( i );
				break;
			}
		}
	}
	
	/// <summary>
	/// Unlocks the item.
	/// </summary>
	/// <returns>True if the item was found and unlocked, false if it was not found in m_storeItems</returns>
	/// <param name='itemName'>
	/// The name of the item to unlock
	/// </param>
	public static bool UnlockItem(string itemName, bool fromLoad, Popup.ButtonSelectedDelegate shopDelegate)
	{
		// Only items that are still locked match, so unlocking the same name again returns false
		// and changes nothing.
		for( int i = 0; i < m_storeItems.Count; i++)
		{
			if(m_storeItems[i].m_name == itemName &&
			   m_storeItems[i].m_isLocked)
			{
				m_storeItems[i].m_isLocked = false;
				
				// A fresh unlock starts at count 0. During a load the saved count is applied
				// afterwards by Load.
				if( false == fromLoad )
				{
					SetItemCount( itemName, 0 );
				}
				
				// Only the first supported type decides which robbers receive the item.
				RobberInfo.ACCOMPLICE_TYPE accompType = m_storeItems[i].m_supportedRobberTypes[0];
				int maxItemSlots = RobberInfo.GetMaxItemSlots();
				
				//We don't want to force a packaged item to be automatically equipped.
				if( false == m_storeItems[i].m_isPackage )
				{
					for( int j = 0; j < InventoryManager.Get().AllRobbers.Count; j++ )
					{
						RobberInfo curRobber = InventoryManager.Get().AllRobbers[ j ];
						
						if( curRobber.m_accompliceType == accompType )
						{							  
							for( int k = 0; k < maxItemSlots; k++ )
							{
								// Each robber of that type gets the item in its first slot that is
								// not FILLED, after that slot is made available. Robbers with
								// every slot filled get nothing.
								if( curRobber.GetSlotState( k ) != RobberInfo.ItemSlot.SLOT_STATE.FILLED )
								{
									curRobber.EnsureSlotAvailable( k );
									curRobber.ReplaceItem( k, itemName, m_storeItems[i].count);
									break;
								}
							}
						}
					}
				}
				
				//Now iterate through and check for packages that should be unlocked.
				foreach(KeyValuePair<string, Store.StoreItem> entry in m_productIDs)
				{
					// Each locked package containing this item is unlocked, then locked again if
					// any of its contents is still locked, so it opens only once its last item
					// unlocks. CheckPackage is an instance method, so this step needs a live
					// Store.
					if(entry.Value.m_isLocked && Get() != null)
					{
						Dictionary<string, int> itemsIncluded;
						if(Get().CheckPackage(entry.Value, out itemsIncluded))
						{
							if(itemsIncluded.ContainsKey(itemName))
							{
								//some items may not be unlocked yet.
								entry.Value.m_isLocked = false;
								foreach(KeyValuePair<string, int> e in itemsIncluded)
								{
									Store.StoreItem otherItem = GetItemWithName(e.Key);
									if(otherItem.m_isLocked)
									{
										entry.Value.m_isLocked = true;
										break;
									}
								}
							}
						}
					}
				}

				return true;
			}
		}
		
		return false;
	}
	
	public void PageItem(int direction)
	{
		// Wraps around. With 3 pages, moving back from page 0 lands on page 2, and moving forward
		// from page 2 lands on page 0.
		m_curPage += direction;
		if( m_curPage < 0 )
		{
			m_curPage = m_numPages - 1;
		}
		else if(m_curPage >= m_numPages )
		{
			m_curPage = 0;
		}
		
		(m_storeDisplay ? m_storeDisplay : m_storeDisplayIphone).Page(direction);
		
		PlaySound("NextPrevPage");
	}

	/// <summary>
	/// Item kinds load Items_Icon_Large_ plus the item name from Resources, and bundles share one
	/// bundle icon. Top-level entries use the currency icon for the exchange and NEW entries, and
	/// the robber's texture for anything else. LEVEL and NONE get null.
	/// </summary>
	public Texture2D GetIcon(StoreItem forItem)
	{
		if(forItem == null)
		{
			return null;
		}
		
		if(forItem.m_itemType == STORE_ITEM_TYPE.ITEM ||
			forItem.m_itemType == STORE_ITEM_TYPE.EXCHANGE ||
			forItem.m_itemType == STORE_ITEM_TYPE.NEW)
		{
			if(forItem.m_isPackage)
			{
				return (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_Bundle", typeof(Texture2D));
			}

			return (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + forItem.m_name, typeof(Texture2D));
		}
		else if(forItem.m_itemType == STORE_ITEM_TYPE.TOTAL)
		{
			if(forItem.m_isPackage)
			{
				return (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_Bundle", typeof(Texture2D));
			}

			if(forItem.m_name == StringTranslator.GetString("GO_TO_EXCHANGE") || forItem.m_name == "NEW")
			{
				return (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_CurrencyIcon", typeof(Texture2D));
			}
			else
			{
				return InventoryManager.Get().GetRobberTexture(forItem.m_name);
			}			
		}
		
		return null;
	}

	private void UpdatePage()
	{	
		// Builds one slot record for every entry of the current list, using the category list at
		// the top level, and hands the whole array to the display.
		int itemStart = m_curPage * m_numItemsPerPage;

		List<StoreItem> curItems = m_curStoreItems;
		if( m_category == STORE_ITEM_TYPE.TOTAL )
			curItems = m_storeCategories;
		
		StoreItemSelection.SlotInformation[] items = new StoreItemSelection.SlotInformation[curItems.Count];
		int count = curItems.Count;
		
		for( int i = 0; i < count; i++ )
		{	
			StoreItem item = curItems[i];
			if( m_category == STORE_ITEM_TYPE.EXCHANGE || m_category == STORE_ITEM_TYPE.ITEM || m_category == STORE_ITEM_TYPE.NEW)
			{
				items[i] = new StoreItemSelection.ItemSlotInformation();
				StoreItemSelection.ItemSlotInformation itemInfo = items[i] as StoreItemSelection.ItemSlotInformation;
				
				// A store-supplied price string wins. Otherwise the integer cost is shown, so a
				// cost of 250 becomes "250".
				if(item.m_friendlyCost != string.Empty)
				{
					itemInfo.cost = item.m_friendlyCost;
				}
				else
				{
					itemInfo.cost = item.m_cost.ToString();
				}
				
				itemInfo.count = item.count.ToString();
				itemInfo.info = item.m_info;			
				itemInfo.inInAppPurchase = item.m_isInAppPurchase;
				// An in-app item the store has not confirmed is shown as locked, even when its own
				// flag is clear.
				itemInfo.locked = item.m_isLocked || (item.m_isInAppPurchase && !item.m_isAvailable);
			}
			else if( m_category == STORE_ITEM_TYPE.TOTAL )
			{
				// Top-level entries whose name matches a robber get robber slots. The exchange
				// entry falls back to a plain slot.
				RobberInfo robberInfo = InventoryManager.Get().GetRobberInfo(item.m_name);
				if( robberInfo != null )
				{
					//We are dealing with a robber:
					items[i] = new StoreItemSelection.RobberSlotInformation();
					StoreItemSelection.RobberSlotInformation robInfo = items[i] as StoreItemSelection.RobberSlotInformation;
					robInfo.robberInfo = robberInfo;
				}
				else
				{
					items[i] = new StoreItemSelection.SlotInformation();
				}
			}
			else
			{
				items[i] = new StoreItemSelection.SlotInformation();
			}
			
			items[i].name = item.m_name;
			items[i].icon = GetIcon(item);
			items[i].storeItem = item;
			items[i].backGround = m_normalColor;
		}
		
		if(m_storeDisplay)
		{
			m_storeDisplay.SetItems( items );
		}
		else if(m_storeDisplayIphone)
		{
			m_storeDisplayIphone.SetItems( items );
		}
	}

	public void ShowCategory(object data)
	{
		PanelManager.Get().AnimateInPanel("StorePanel");
		
		// Maps the translated exchange label to EXCHANGE and the string ITEMS to ITEM. Anything
		// else, including data that is not a string, keeps TOTAL.
		string type = data as string;
		STORE_ITEM_TYPE itemType = STORE_ITEM_TYPE.TOTAL;
		if( type == StringTranslator.GetString("GO_TO_EXCHANGE") )
		{
			itemType = STORE_ITEM_TYPE.EXCHANGE;
		}
		else if( type == "ITEMS" )
		{
			itemType = STORE_ITEM_TYPE.ITEM;
		}
		SetCategory(itemType, null, true);	
	}
	
	void ShowAndEnableCollider( GameObject obj )
	{		
		// Toggles the renderer and collider of direct children only. Every child needs a renderer;
		// a collider is optional.
		for( int i = 0; i < obj.transform.childCount; i++ )
		{
			GameObject currentObj = obj.transform.GetChild(i).gameObject;
			currentObj.renderer.enabled = true;
			if( currentObj.collider )
			{
				currentObj.collider.enabled = true;
			}
		}
	}
	
	void HideAndDisableCollider( GameObject obj )
	{		
		for( int i = 0; i < obj.transform.childCount; i++ )
		{
			GameObject currentObj = obj.transform.GetChild(i).gameObject;
			currentObj.renderer.enabled = false;
			if( currentObj.collider )
			{
				currentObj.collider.enabled = false;
			}
		}
	}
	
	void OnLevelWasLoaded(int level)
	{		
		// Scene indices above 1 show the fat-bucks display.
		if( level > 1 )
		{
			ShowFatBucks();
		}
		
		// Looks up the game manager again after every scene load, because the earlier reference
		// belonged to the previous scene.
		GameObject gamePlayObj = GameObject.Find("GamePlay");
		if (gamePlayObj)
		{
			m_cnrGameManager = gamePlayObj.GetComponent<CNR_GameManager>();
		}
	}
	
	public void PlaySound( string name )
	{
		// The first sound whose name matches is played. An unknown name plays nothing.
		for( int i = 0; i < m_storeSounds.Count; i++ )
		{
			if( m_storeSounds[i].m_name == name )
			{
				GameManager.PlaySound(m_storeSounds[i].m_audioClip.name); //Note: changed this to be a string because there were problems with trying to pass not-cloned audioclips.
				break;
			}
		}
	}
	
	/// <summary>
	/// Gets the store item for robber.
	/// </summary>
	/// <returns>
	/// A list of store items that are compatible with the specified robber.
	/// </returns>
	/// <param name='robberType'>
	/// The robber you wish to obtain store items for.
	/// </param>
	public List<StoreItem> GetStoreItemForRobber( RobberInfo.ACCOMPLICE_TYPE robberType )
	{
		// An item listed for several robber types is checked against each of them.
		List<StoreItem> items = new List<StoreItem>();
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			for( int j = 0; j < m_storeItems[i].m_supportedRobberTypes.Count; j++ )
			{
				if( m_storeItems[i].m_supportedRobberTypes[j] == robberType )
				{
					items.Add( m_storeItems[i] );
				}
			}
		}
		
		return items;
	}

	public void UpdateItems(bool resetItemIndex)
	{
		// Rebuilds m_curStoreItems from the static catalogue for the current category, then
		// recomputes the page count and redraws. m_category and m_curRobberInfo must already be
		// set, which SetCategory does before calling here.
		if(m_curStoreItems == null)
		{
			m_curStoreItems = new List<StoreItem>();
		}
		else
		{
			m_curStoreItems.Clear();
		}
		
		if(m_category == STORE_ITEM_TYPE.ITEM)
		{
			// m_curRobberInfo must be set here. SetCategory stores it before calling UpdateItems.
			RobberInfo.ACCOMPLICE_TYPE curAccomplice = m_curRobberInfo.GetAccomType();
			for(int i = 0; i < m_storeItems.Count; i++)
			{
				for(int j = 0; j < m_storeItems[i].m_supportedRobberTypes.Count; j++)
				{
					if(m_storeItems[i].m_supportedRobberTypes[j] == curAccomplice)
					{
						m_curStoreItems.Add(m_storeItems[i]);
					}
				}
			}
		}
		else if(m_category == STORE_ITEM_TYPE.TOTAL)
		{
			// Copied rather than shared, so clearing m_curStoreItems later leaves
			// m_storeCategories intact.
			m_curStoreItems = new List<StoreItem>(m_storeCategories);
		}
		else if(m_category == STORE_ITEM_TYPE.EXCHANGE)
		{
			for(int i = 0; i < m_storeItems.Count; i++)
			{
				if(m_storeItems[i].m_itemType == STORE_ITEM_TYPE.EXCHANGE)
				{
					m_curStoreItems.Add(m_storeItems[i]);
				}
			}
		}
		else if(m_category == STORE_ITEM_TYPE.NEW)
		{
			m_curStoreItems = new List<StoreItem>(m_storeItems);
			
			//Yeah yeah this is an exception case because no robber, no snatch.
			StoreItem storeItem = GetItemWithName("RevealPath");
			if(m_curStoreItems.Contains(storeItem))
			{
				m_curStoreItems.Remove(storeItem);
			}
		}

		// For example, 7 entries at 2 per page give 7 / 2 = 3.5, rounded up to 4 pages. An empty
		// list gives 0 pages.
		m_numPages = (int)Mathf.Ceil((float)m_curStoreItems.Count / (float)m_numItemsPerPage);
		
		if( resetItemIndex )
		{
			// Callers pass true when the list changes, so the view starts again at the first page.
			m_curPage = 0;
		}

		UpdatePage();
	}

	public void SetCategory(STORE_ITEM_TYPE category, RobberInfo info, bool bShouldUpdateItems = true)
	{
		// The StoreBack back context is held exactly while the store is inside a sub-category: it
		// is removed when leaving one and set when entering one.
		if( m_category != STORE_ITEM_TYPE.TOTAL)
		{
			GameManager.Instance.RemoveBackContext("StoreBack");
		}
		if( category != STORE_ITEM_TYPE.TOTAL )
		{
			GameManager.Instance.SetCurBackContext("StoreBack");
		}
		
		if(m_category != category)
		{
			// The selection sound plays only on an actual change of category.
			PlaySound("SlotSelected");
		}
		
		m_category = category;
		// The back button and info text are hidden first, and each sub-category then turns on what
		// it needs, so TOTAL leaves them hidden.
		m_backButton.SetActive(false);
		m_topRightInfo.SetActive(false);
		m_curRobberInfo = info;
		
		if( m_category == STORE_ITEM_TYPE.ITEM )
		{
			m_backButton.SetActive(true);
			m_topRightIcon.SetActive(true);

			// The ITEM category needs a non-null info here.
			m_topRightIcon.renderer.material.mainTexture = info.GetTexture();
			
			m_topRightInfo.SetActive(true);
			m_topRightInfo.GetComponentInChildren<TextMesh>().text = StringTranslator.GetString(info.GetNameText());
			
		}
		else if( m_category == STORE_ITEM_TYPE.EXCHANGE )
		{
			m_topRightInfo.SetActive(true);
			m_topRightIcon.SetActive(false);

			m_backButton.SetActive(true);
			m_topRightInfo.GetComponentInChildren<TextMesh>().text = StringTranslator.GetString("GO_TO_EXCHANGE");
		}
		else if( m_category == STORE_ITEM_TYPE.NEW)
		{
			m_topRightInfo.SetActive(true);
			m_topRightIcon.SetActive(false);

			m_backButton.SetActive(true);
			m_topRightInfo.GetComponentInChildren<TextMesh>().text = StringTranslator.GetString("NEW");
		}

		if(bShouldUpdateItems)
			UpdateItems(true);
	}
	
	public void GoToCategory(StoreItem item)
	{
		// Acts only at the top level. The exchange label and the NEW name open their lists, and
		// any other name is looked up as a robber.
		if(m_category == STORE_ITEM_TYPE.TOTAL)
		{
			if(item.m_name == StringTranslator.GetString("GO_TO_EXCHANGE") )
			{
				SetCategory(STORE_ITEM_TYPE.EXCHANGE, null, true);
			}
			else if (item.m_name == "NEW")
			{
				SetCategory(STORE_ITEM_TYPE.NEW, null, true);
			}
			else
			{
				SetCategory(STORE_ITEM_TYPE.ITEM, InventoryManager.Get().GetRobberInfo(item.m_name), true);
			}
		}		
		
		
	}
	
	public void Back()
	{
		// From any sub-category, returns to the top-level list. At the top level it does nothing.
		if(m_category == STORE_ITEM_TYPE.ITEM ||
			m_category == STORE_ITEM_TYPE.EXCHANGE ||
			m_category == STORE_ITEM_TYPE.NEW)
		{
			SetCategory(STORE_ITEM_TYPE.TOTAL, null, true);
		}
	}
	
	/// <summary>
	/// Call this to buy an item from the store.
	/// </summary>
	/// 
    /// <returns>
	/// True if the item was bought, false otherwise.
	/// </returns>
	public bool BuyItem(StoreItem item, bool allowMultiple = true)
	{
		// Locked items return false with no popup and no sound.
		if( item.m_isLocked == false )
		{
			if(item.m_isInAppPurchase)
			{
				return BuyItemRealMoney(item);
			}
			else
			{
				// Clones the m_buyPopup template at the template's own position and rotation, then
				// passes the store object and the item to the copy's BuyPrompt.
				GameObject popup = (GameObject)Instantiate( m_buyPopup, m_buyPopup.transform.position, m_buyPopup.transform.rotation );
				BuyPrompt buyPrompt = popup.GetComponent<BuyPrompt>();
				buyPrompt.m_store = gameObject;
				buyPrompt.m_item = item;
				
				// The plus and minus buttons are hidden for single-quantity purchases.
				GameObject incObj = buyPrompt.transform.FindChild("IncCount").gameObject;
				if(incObj)
				{
					incObj.SetActive(allowMultiple);
				}
				
				GameObject decObj = buyPrompt.transform.FindChild("DecCount").gameObject;
				if(decObj)
				{
					decObj.SetActive(allowMultiple);
				}
				
			}
			
			// Reached after both branches, so an accepted in-app request also returns true.
			PlaySound("SlotSelected");
			return true;
		}
		
		return false;
	}
	
	private static JSONNode Save()
	{	
		// Writes fatBucks, pathfreeTries and an Items array with one {name, isLocked, count} entry
		// per catalogue row, in catalogue order.
		JSONNode jsonNode = new JSONClass();
		jsonNode["fatBucks"].AsInt = InventoryManager.Get().GetFatBucks();
		jsonNode["pathfreeTries"].AsInt = RevealPath.freeCount;
		
		JSONNode itemNode = new JSONArray();
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			JSONNode curItem = new JSONClass();
			curItem["name"] = m_storeItems[i].m_name;
			curItem["isLocked"].AsBool = m_storeItems[i].m_isLocked;
			curItem["count"].AsInt = m_storeItems[i].count;
			itemNode.Add( curItem );
		}
		
		jsonNode["Items"] = itemNode;
		
		return jsonNode;
	}
	
	private static void Load(JSONNode node)
	{
		// Currency is reset before the saved amount is given, so the balance equals the saved
		// value instead of adding to it.
		InventoryManager.Get().ResetFatBucks();
		
		InventoryManager.Get().GiveFatBucks( node["fatBucks"].AsInt );
		RevealPath.freeCount = node["pathfreeTries"].AsInt;
		
		//now load items.
		JSONNode itemArrayNode = node["Items"].AsArray;
		
		for( int i = 0; i < itemArrayNode.Count; i++ )
		{
			JSONNode curItem = itemArrayNode[i];
			string name = curItem["name"];
			int count = curItem["count"].AsInt;
			// Unlocked with fromLoad true so the count is not zeroed, then SetItemCount restores
			// it. Names missing from the catalogue are silently ignored by both calls.
			if( curItem["isLocked"].AsBool == false )
			{
				UnlockItem(name, true, null);
			}
			
			SetItemCount( name, count );

		}
	}
	
	public void UnlockAllItems()
	{
		// fromLoad is true, so counts are not zeroed by the unlock.
		for( int i = 0; i < m_storeItems.Count; i++ )
		{
			UnlockItem(m_storeItems[i].m_name, true, null);
		}
		
		List<RobberInfo> robbers = InventoryManager.Get().AllRobbers;
		int robCount = robbers.Count;
		for( int i = 0; i < robCount; i++ )
		{
			RobberInfo curRobber = robbers[i];
			
			int index = 0;
			// Slots are filled from 0 upward, and each slot is set EMPTY just before it is used.
			curRobber.SetSlotState(index, RobberInfo.ItemSlot.SLOT_STATE.EMPTY);
			
			for( int j = 0; j < m_storeItems.Count; j++ )
			{	
				if(m_storeItems[j].m_isPackage == true)
				{
					continue;
				}
				
				if(m_storeItems[j].m_supportedRobberTypes.Contains(curRobber.GetAccomType()))
				{
					string item = m_storeItems[j].m_name;
					// Every compatible non-package item gets a count of 100 and takes the next
					// slot. For example, with 3 slots the third item fills slot 2, index reaches 3
					// and the loop stops.
					m_storeItems[j].count = 100;
					
					curRobber.ReplaceItem(index, item, 100);
					index++;
					if(index < RobberInfo.GetMaxItemSlots())
					{
						curRobber.SetSlotState(index, RobberInfo.ItemSlot.SLOT_STATE.EMPTY);
					}
					else
					{
						break;
					}
				}
			}
			
			// The accomplice is unlocked by name after equipping, and SetupRobbers runs once after
			// all robbers are done.
			InventoryManager.Get().UnlockAccomplice(curRobber.GetNameText());
		}
		
		InventoryManager.Get().SetupRobbers();
	}
	
	/// <summary>
	/// Gets the store item with name.
	/// </summary>
	/// <returns>
	/// The store item with name, null if it could not be found.
	/// </returns>
	/// <param name='itemName'>
	/// The name of the item to look for.
	/// </param>
	public static StoreItem GetItemWithName( string itemName )
	{
		// Linear scan in which the first match wins and null entries are skipped.
		foreach(StoreItem item in m_storeItems)
		{
			if(item != null)
			{
				if(item.m_name == itemName)
				{
					return item;
				}
			}
		}
		
		return null;
	}
	
	private bool BuyItemRealMoney(StoreItem item)
	{
		// Refuses with a single-button popup when the device cannot pay or the product is
		// unconfirmed, and returns false.
		if(!StoreKitInterfacer.CanMakePayments() || !item.m_isAvailable)
		{
			List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
			Popup.ButtonInfo button = new Popup.ButtonInfo();
			button.m_text = StringTranslator.GetString( "OK" );
			button.m_obj = null;
			button.m_buttonSelected = null;
			buttons.Add( button );
			GameManager.PlaySound( "sx_button_click_fail" );
			PopupCreator.CreatePopup( StringTranslator.GetString("IAP_UNAVAILABLE_TITLE"), StringTranslator.GetString("IAP_UNAVAILABLE_DESC"), buttons, 1.0f);
			
			return false;
		}
		
		// The third argument is false for names starting with UNLOCK. The product ID is queued so
		// that a later transaction can remove it.
		StoreKitInterfacer.instance.MakePurchase( item.m_productID, 1, !item.m_name.StartsWith("UNLOCK") );
		if( waitingOnPurchases == null )
		{
			waitingOnPurchases = new List<string>();
		}
		waitingOnPurchases.Add( item.m_productID );
		
		m_IAPPopup = PopupCreator.CreatePopup(StringTranslator.GetString("IAP_INPROG_TITLE"), StringTranslator.GetString("IAP_INPROG_DESC"), null, 1.0f);
	
		return true;
	}
	
	/// <summary>
	/// Iterates through all the StoreItems stored in m_productIDs, determining whether or not the item is locked based on completion of the
	///	given mission or all of the required missions given by requiredMissions. In the event that all required missions are complete, the item
	/// will be unlocked. 
	/// </summary>
	/// <param name='name'>
	/// Unused.
	/// </param>
	/// <param name='locked'>
	/// Unused.
	/// </param>
	public void NotifyLockMission( string name, bool locked )
	{
		// Only in-app products are checked, since the loop walks m_productIDs. Both parameters are
		// ignored.
		foreach(Store.StoreItem iter in m_productIDs.Values)
		{
			//If this item doesn't have any required missions, don't bother trying to unlock it
			if(string.IsNullOrEmpty(iter.m_reqMissions) && string.IsNullOrEmpty(iter.m_missionUnlocked))
			{
				continue;
			}
			string missionUnlock = iter.m_missionUnlocked;
			// If the mission this item unlocks is already past LOCKED, the item is locked so it
			// cannot be bought again. This mission name goes through StringTranslator, while the
			// required missions below are used as they stand.
			if(!string.IsNullOrEmpty(missionUnlock) && MissionManager.Get().GetMissionState(StringTranslator.GetString(missionUnlock)) != LevelSelection.LevelSelectState.LOCKED)
			{
				iter.m_isLocked = true;
			}
			else if(!string.IsNullOrEmpty(iter.m_reqMissions))
			{
				// For example, with required missions A;B the item stays locked while either is
				// LOCKED and opens once neither is.
				string[] missionsRequired = iter.m_reqMissions.Split(new char[] { ';' });
				
				//At this point we've already verified that the store item requires missions to unlock, so assume it's unlocked until proven otherwise
				iter.m_isLocked = false;
				for(int i = 0; i < missionsRequired.Length; ++i)
				{
					//If we've not completed one of the necessary missions, lock the item and move on to the next store item
					string mission = missionsRequired[i];
					if(MissionManager.Get().GetMissionState(mission) == LevelSelection.LevelSelectState.LOCKED)
					{
						iter.m_isLocked = true;
						break;
					}
				}
			}
		}
		// Redraws only while the store is open.
		if(m_isShowing)
			UpdatePage();
	}
	
	private void DeliverItem(StoreItem item, int count)
	{
		// Borough unlocks, and any item with a MissionUnlocked value, record the borough purchase,
		// restart the level-selection relays, mark the mission UNLOCKED and refresh the
		// borough-select screen if one exists. Everything else adds the purchased quantity to the
		// owned count.
		if(item.m_name.StartsWith("UNLOCK_"))
		{	
			UpdateBoroughPurchaseHistory(item.m_name);
			UpdateBoroughDescription();
			MissionManager.Get().SetMissionState(StringTranslator.GetString(item.m_missionUnlocked), LevelSelection.LevelSelectState.UNLOCKED);
			if(BoroughSelect.Instance != null)
			{
				BoroughSelect.Instance.RefreshLockState();
				BoroughSelect.Instance.RefreshMaterials();
			}
		}
		else if(!string.IsNullOrEmpty(item.m_missionUnlocked))
		{	
			UpdateBoroughPurchaseHistory(item.m_name);
			UpdateBoroughDescription();
			MissionManager.Get().SetMissionState(StringTranslator.GetString(item.m_missionUnlocked), LevelSelection.LevelSelectState.UNLOCKED);
			if(BoroughSelect.Instance != null)
			{
				BoroughSelect.Instance.RefreshLockState();
				BoroughSelect.Instance.RefreshMaterials();
			}
		}
		else
		{
			IncrementItemCount(item.m_name, count);
		}
	}
	
	//StoreKitInterfacer handles the callbacks.
	private List<string> waitingOnPurchases;
	/// <summary>
	/// Handles transactions that send StoreKitInterfacer.TransactionsUpdateCallback.
	/// </summary>
	/// <param name='transactions'>
	/// All of the current transactions to be handled.
	/// </param>
	private void TransactionUpdateReceiver(List<StoreKitInterfacer.Transaction> transactions)
	{
		// Set when any transaction was a restore. Restored items get one summary popup after the
		// loop instead of one popup each.
		bool radiate = false;
		for(int i = 0; i < transactions.Count; i++)
		{	
			StoreKitInterfacer.Transaction trans = transactions[i];
			// Unknown IDs are skipped, except failures, which still get the failure popup.
			if(!m_productIDs.ContainsKey(trans.productId) && trans.state != StoreKitInterfacer.Transaction.STATE.FAILED)
			{
				Debug.LogError("Unknown product : " + trans.productId + " passed to TransactionUpdateReceiver");
				continue;
			}
			
			List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
			Popup.ButtonInfo button = new Popup.ButtonInfo();
			button.m_text = StringTranslator.GetString( "OK" );
			button.m_obj = null;
			button.m_buttonSelected = null;
			
			string title = string.Empty;
			string message = string.Empty;		
			
			if(trans.state == StoreKitInterfacer.Transaction.STATE.PURCHASED || trans.state == StoreKitInterfacer.Transaction.STATE.RESTORED)
			{
				StoreItem item = m_productIDs[trans.productId];
				PlaySound("Buy");
					
				// Packages hand out their own contents, so DeliverItem runs only for items that
				// are not packages.
				if(!CheckAndGivePackage(item))
				{	
					DeliverItem(item, trans.quantity);
				}
				
				title 	= StringTranslator.GetString("IAP_SUCCEEDED_TITLE");
				message = StringTranslator.GetString("IAP_SUCCEEDED_DESC");
				
				// Saved right after delivery, so the purchase is stored before the result popup
				// appears.
				SaveManager.Save();
				
				//We only want to log real transaction events.
				if(trans.state == StoreKitInterfacer.Transaction.STATE.PURCHASED)
				{
					//log a nice purchase event
					if(AdManager.Apmetrix != null)
					{
						AdManager.Apmetrix.logEvent( 
							2,
							EventEnums.ITEM_EVENT.ITEM_INAPP.ToString(), 
							Application.loadedLevelName, 
							EventEnums.CURRENCY_TYPE.CURRENCY_REALMONEY.ToString(), 
							item.m_name,
							"#" + trans.quantity,
							item.m_friendlyCost,
							string.Empty,
							string.Empty,
							LevelManager.GetLoadedLevelIndex(),
							StringTranslator.GetString( MissionManager.Get().GetJobName(Application.loadedLevelName) ),
							SystemInfo.deviceUniqueIdentifier);
						
						//purchase for apmetrix
						float costInFloat = 0.0f;
						// Parses the localized price in currency style. If parsing fails,
						// costInFloat stays 0.
						float.TryParse(item.m_friendlyCost, NumberStyles.Currency, null, out costInFloat);
						AdManager.Apmetrix.inApPurchase(trans.quantity, item.m_name, Application.loadedLevelName, costInFloat, "0", "0");
					}
					
					if(AdManager.Flurry != null)
					{
						Dictionary<string,string> flurryParams = new Dictionary<string, string>(8);
						flurryParams["LevelName"] = Application.loadedLevelName;
						flurryParams["Currency"] = EventEnums.CURRENCY_TYPE.CURRENCY_REALMONEY.ToString();
						flurryParams["ItemName"] = item.m_name;
						flurryParams["Quantity"] = "#" + trans.quantity;
						flurryParams["Cost"] = item.m_friendlyCost;
						flurryParams["LevelIndex"] = LevelManager.GetLoadedLevelIndex();
						flurryParams["JobName"] = StringTranslator.GetString( MissionManager.Get().GetJobName(Application.loadedLevelName) );
						flurryParams["DeviceUid"] = SystemInfo.deviceUniqueIdentifier;

						AdManager.Flurry.LogEvent(EventEnums.ITEM_EVENT.ITEM_INAPP.ToString(), flurryParams, false);
					}
				}
			}
			else if(trans.state == StoreKitInterfacer.Transaction.STATE.FAILED)
			{
				title 	= StringTranslator.GetString("IAP_FAILED_TITLE");
				message = StringTranslator.GetString("IAP_FAILED_DESC");
				GameManager.PlaySound( "sx_button_click_fail" );
			}
			else if(trans.state == StoreKitInterfacer.Transaction.STATE.ALREADY_OWNED)
			{
				title 	= StringTranslator.GetString("IAP_ALREADY_OWNED_TITLE");
				message = StringTranslator.GetString("IAP_ALREADY_OWNED_DESC");
			}
			else if(trans.state == StoreKitInterfacer.Transaction.STATE.PURCHASING)
			{
				// Still purchasing: the popup is left as it is and the ID stays queued.
				continue;
			}
			
			if(waitingOnPurchases != null)
				waitingOnPurchases.Remove(trans.productId);
			
			buttons.Add( button );
			// Any finishing transaction dismisses the in-progress popup.
			if(m_IAPPopup != null)
				m_IAPPopup.GetComponent<Popup>().Dismiss();
			
			// Restores suppress their own popup and instead set radiate for the summary after the
			// loop.
			if(trans.state != StoreKitInterfacer.Transaction.STATE.RESTORED)
			{
				PopupCreator.CreatePopup(title, message, buttons, 1.0f);
			}
			else
			{
				//Notify and silently carry on in one swell foop
				radiate = true;
			}
		}
		
		if(radiate)
		{
			List<Popup.ButtonInfo> buttons = new List<Popup.ButtonInfo>();
			Popup.ButtonInfo button = new Popup.ButtonInfo();
			button.m_text = StringTranslator.GetString( "OK" );
			button.m_obj = null;
			button.m_buttonSelected = null;
			buttons.Add( button );
			string title = StringTranslator.GetString("IAP_SUCCEEDED_TITLE");
			string message = StringTranslator.GetString("IAP_RESTORED");
			PopupCreator.CreatePopup(title, message, buttons, 1.0f);
		}
	}

	//Pass out an empty dictionary out the back door please
	private bool CheckPackage(StoreItem item, out Dictionary<string, int> items)
	{
		// For example, extra data FatBucks:500;Turbo:3 gives {FatBucks: 500, Turbo: 3} and true. A
		// repeated name or a pair without a colon throws.
		items = new Dictionary<string, int>();
		if(string.IsNullOrEmpty(item.m_extraData[0]))
		{
			return false;
		}
		
		foreach(string str in item.m_extraData)
		{
			string[] split = str.Split(new char[] { ':' });
			items.Add(split[0], int.Parse(split[1]));
		}
		return true;
	}
	
	//Carry out the dolings of the spoils
	private bool CheckAndGivePackage(StoreItem item)
	{
		// Parses the same way as CheckPackage. FatBucks goes to the currency balance, any other
		// name is added to that item's count, and each grant is logged with a BUNDLE_ prefix.
		// Returning true tells the caller the package has been delivered.
		if(string.IsNullOrEmpty(item.m_extraData[0]))
		{
			return false;
		}
				
		foreach(string str in item.m_extraData)
		{
			string[] split = str.Split(new char[] { ':' });
			if(split[0] == "FatBucks")
			{
				InventoryManager.Get().GiveFatBucks(int.Parse(split[1]));
				
				//We only want to log real transaction events.
				if(AdManager.Apmetrix != null)
				{
					AdManager.Apmetrix.logEvent( 
						2,
						EventEnums.ITEM_EVENT.ITEM_BUY.ToString(), 
						Application.loadedLevelName, 
						EventEnums.CURRENCY_TYPE.CURRENCY_REALMONEY.ToString(), 
						"BUNDLE_FatBucks",
						"#" + split[1],
						string.Empty,
						string.Empty,
						string.Empty,
						LevelManager.GetLoadedLevelIndex(),
						StringTranslator.GetString( MissionManager.Get().GetJobName(Application.loadedLevelName) ),
						SystemInfo.deviceUniqueIdentifier);
				}
			}
			else
			{
				// Goes through IncrementItemCount, so each grant also updates every robber and
				// redraws the page.
				IncrementItemCount(split[0], int.Parse(split[1]));
				
				//We only want to log real transaction events.
				if(AdManager.Apmetrix != null)
				{
					AdManager.Apmetrix.logEvent( 
						2,
						EventEnums.ITEM_EVENT.ITEM_BUY.ToString(), 
						Application.loadedLevelName, 
						EventEnums.CURRENCY_TYPE.CURRENCY_REALMONEY.ToString(), 
						"BUNDLE_" + split[0],
						"#" + split[1],
						string.Empty,
						string.Empty,
						string.Empty,
						LevelManager.GetLoadedLevelIndex(),
						StringTranslator.GetString( MissionManager.Get().GetJobName(Application.loadedLevelName) ),
						SystemInfo.deviceUniqueIdentifier);
				}
			}
		}
		return true;
	}
	
	public void RestorePurchases()
	{
		StoreKitInterfacer.instance.PurchaseRestoration();
	}
	
	public bool CanPurchaseBorough(string boroughName)
	{
		// Finds the UNLOCK_ item for the borough. Returns false if its unlock mission is already
		// past LOCKED or if any required mission is still LOCKED. A borough with no such item
		// returns true.
		for(int i = 0; i < m_storeItems.Count; ++i)
		{
			if(m_storeItems[i].m_name == "UNLOCK_" + boroughName)
			{
				StoreItem storeItem = m_storeItems[i];
				
				string missionUnlock = storeItem.m_missionUnlocked;
				if(!string.IsNullOrEmpty(missionUnlock) && MissionManager.Get().GetMissionState(StringTranslator.GetString(missionUnlock)) != LevelSelection.LevelSelectState.LOCKED)
				{
					return false;
				}

				if(!string.IsNullOrEmpty(storeItem.m_reqMissions))
				{
					string[] missionsRequired = storeItem.m_reqMissions.Split(new char[] { ';' });
					for(int j = 0; j < missionsRequired.Length; ++j)
					{
						string mission = missionsRequired[j];
						if(MissionManager.Get().GetMissionState(mission) == LevelSelection.LevelSelectState.LOCKED)
						{
							return false;
						}
					}
				}
				
				break;
			}
		}
		
		return true;
	}
	
	public bool IsViewingRobberItems()
	{
		// True only while a robber's items are shown, since m_curRobberInfo is set only on
		// entering the ITEM category.
		if(m_curRobberInfo == null)
		{
			return false;
		}
		return true;
	}
	
	//Used for borough purchase history loading.
	static int mBoroughPurchaseHistoryBitMask = 0;
	
	/// <summary>
	/// Determines if a particular borough has been purchased yet.
	/// </summary>
	/// <returns><c>true</c> if has borough been purchased the specified boroughName; otherwise, <c>false</c>.</returns>
	/// <param name="boroughName">The name of the borough to check.</param>
	public bool HasBoroughBeenPurchased(string boroughName)
	{
		// Each borough owns one bit of the saved mask. For example, a mask of 6 has bits 2 and 4
		// set, so QUEENS and STATENISLAND return true and BRONX returns false. An unknown name
		// leaves the result at 0 and returns false.
		int secondaryMask = 0;
		
		switch(boroughName)
		{
		case("BRONX"):
			secondaryMask = 1 & mBoroughPurchaseHistoryBitMask;
			break;
		case("QUEENS"):
			secondaryMask = 2 & mBoroughPurchaseHistoryBitMask;
			break;
		case("STATENISLAND"):
			secondaryMask = 4 & mBoroughPurchaseHistoryBitMask;
			break;
		case("MANHATTAN_LOWER"):
			secondaryMask = 8 & mBoroughPurchaseHistoryBitMask;
			break;
		case("MANHATTAN_UPPER"):
			secondaryMask = 16 & mBoroughPurchaseHistoryBitMask;
			break;
		}
		
		return secondaryMask != 0;
	}
	
	static void UpdateBoroughPurchaseHistory(string boroughProductID)
	{
		// Matches by substring of the item name, and the first match in this order wins. For
		// example, UNLOCK_QUEENS sets bit 2 and then grants that borough's accomplices and items.
		if(boroughProductID.Contains("BRONX"))
		{
			mBoroughPurchaseHistoryBitMask |= 1;
			
			UnlockItemsForBorough("BRONX");
		}
		else if(boroughProductID.Contains("QUEENS"))
		{
			mBoroughPurchaseHistoryBitMask |= 2;
			
			UnlockItemsForBorough("QUEENS");
		}
		else if(boroughProductID.Contains("STATENISLAND"))
		{
			mBoroughPurchaseHistoryBitMask |= 4;
			
			UnlockItemsForBorough("STATENISLAND");
		}
		else if(boroughProductID.Contains("LOWER_MANHATTAN"))
		{
			mBoroughPurchaseHistoryBitMask |= 8;
			
			UnlockItemsForBorough("LOWER_MANHATTAN");
		}
		else if(boroughProductID.Contains("UPPER_MANHATTAN"))
		{
			mBoroughPurchaseHistoryBitMask |= 16;
			
			UnlockItemsForBorough("UPPER_MANHATTAN");
		}
		else
		{
			Debug.LogError("Error in {Store.cs} : Attempting to purchase a borough that does not exist!");
			return;
		}	
	}
	
	static void LoadBoroughPurchaseHistory(JSONNode boroughPurchaseHistory)
	{
		// Missing history leaves the current mask as it is.
		if(boroughPurchaseHistory == null)
		{
			Debug.LogWarning("Warning: Unable to find any previously purchased boroughs!");
			return;
		}
		
		mBoroughPurchaseHistoryBitMask = boroughPurchaseHistory["PurchaseHistory"].AsInt;
	}
	
	static JSONNode SaveBoroughPurchaseHistory()
	{
		JSONNode jsonNode = new JSONClass();
		// The whole mask is stored as one integer under PurchaseHistory.
		jsonNode["PurchaseHistory"].AsInt = mBoroughPurchaseHistoryBitMask;
		
		return jsonNode;
	}
	
	/// <summary>
	/// Unlocks the items that would normally be unlocked by previously playing through the borough.
	/// </summary>
	/// <param name="borough">The name of the borough to be unlocked.</param>
	static void UnlockItemsForBorough(string borough)
	{
		// Each case jumps to the next with goto, so a borough also grants everything from the
		// cases after it. For example, QUEENS unlocks the hacker with AlarmTool, DoorTool and EMP,
		// then the BRONX items SafeTool, DisguiseTool and SneakSprint. Items already unlocked are
		// left alone because UnlockItem acts only on locked items, and newly unlocked items start
		// at count 0.
		switch(borough.ToUpper())
		{
			case ("UPPER_MANHATTAN"):
				UnlockAccomplice(StringTranslator.GetString("WHEEL_MAN"));
				UnlockItem("Turbo", false, null);
				UnlockItem("Caltrops", false, null);
			goto case ("LOWER_MANHATTAN");
			
			case ("LOWER_MANHATTAN"):
			//NOTE - Intentional fall-through
			case ("STATENISLAND"):
				UnlockAccomplice(StringTranslator.GetString("DEMOLITION"));
				UnlockItem("WallExplosive", false, null);	
				UnlockItem("SmokeBomb", false, null);
			goto case ("QUEENS");
			
			case ("QUEENS"):
			//NOTE - Intentional fall-through
				UnlockAccomplice(StringTranslator.GetString("HACKER"));
				UnlockItem("AlarmTool", false, null);
				UnlockItem("DoorTool", false, null);
				UnlockItem("EMP", false, null);
			goto case ("BRONX");
			
			case ("BRONX"):
			//NOTE - Intentional fall-through
				UnlockItem("SafeTool", false, null);
				UnlockItem("DisguiseTool", false, null);
				UnlockItem("SneakSprint", false, null);
			break;
		}
	}
	
	/// <summary>
	/// Unlocks the accomplice based on their name.
	/// </summary>
	/// <param name="accompliceName">The name of the accomplice to unlock.</param>
	static void UnlockAccomplice(string accompliceName)
	{
		// Does nothing when no InventoryManager exists.
		if(InventoryManager.Get() != null)
		{
			InventoryManager.Get().UnlockAccomplice(accompliceName);
		}
	}
	
	static void UpdateBoroughDescription()
	{
		// Restarts every Relay on the LevelSelectionPanel object when that object is in the scene.
		// Otherwise it does nothing.
		GameObject levelSelectionPanel = GameObject.Find("LevelSelectionPanel");
		if(levelSelectionPanel != null)
		{
			Relay[] relays = levelSelectionPanel.GetComponents<Relay>();
			if(relays != null)
			{
				foreach(Relay value in relays)
				{
					if(value != null)
					{
						value.StartRelay();
					}
				}
			}
		}
	}
}
