/*
 * Keeps one persistent roster of robbers across scene loads. ParseRobberInformation builds
 * AllRobbers from a built-in leader plus the rows of a CSV asset, and Robbers holds the active
 * subset. m_currentRobberInfo holds at most one chosen RobberInfo per accomplice type, and
 * GiveRobberInformation passes each choice to every scene Robber component of that type. Awake
 * runs Reset and registers SaveInventory and LoadInventory with SaveManager; SetupRobbers then
 * runs on the first Update and after each scene load. The class also holds a fat-bucks balance and
 * sends an analytics event on every change to it.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;

public class InventoryManager : MonoBehaviour
{
    /// <summary>
    /// Keeps a paid count and a free count apart, so that using an item spends the free units first
    /// and the paid count stays the figure written back to the store.
    /// </summary>
    [System.Serializable]
    public class InventoryItem
    {
        public GameObject ItemGameObject = null;
        public Texture2D ItemTexture = null;

        /// <summary>
        /// Paid units only; GetCount and ClearCount work on this field and never on the free count.
        /// </summary>
        private int m_itemCount = 0;
        
        // When using some items, there will be a condition that will result in the "refund of items."
        // In which case, we should not save the item count back to the "store."
        private int m_freeItemCount = 0; // For tutorial purposes only.

        public int GetTotalCount()
        {
            return m_itemCount + m_freeItemCount;
        }


        public int GetCount()
        {
            return m_itemCount;
        }

        /// <summary>
        /// A negative count spends the free units first, and any shortfall spills into the paid
        /// count. For example, with free 1 and paid 3, AddCount(-2) leaves free at -1, so paid
        /// becomes 2, free resets to 0 and the method returns true. Positive or zero counts, and
        /// negative ones when nothing is free, go straight to the paid count and return false.
        /// </summary>
        public bool AddCount(int count)
        {
            if (count < 0)
            {
                
                if (m_freeItemCount > 0)
                {
                    m_freeItemCount += count;
                    if (m_freeItemCount < 0)
                    {
                        m_itemCount += m_freeItemCount;
                        m_freeItemCount = 0;
                    }

                    return true;
                }
                
            }
            
            m_itemCount += count;
            
            return false;
        }

        /// <summary>
        /// Resets only the paid count; the free count set by SetFreeItemCount is left alone.
        /// </summary>
        public void ClearCount()
        {
            m_itemCount = 0;
        }

        public int GetFreeItemCount()
        {
            return m_freeItemCount;
        }

        /// <summary>
        /// Replaces the free count outright instead of adding to it; SetRequiredItems uses this to
        /// grant or clear free units.
        /// </summary>
        public void SetFreeItemCount(int to)
        {
            m_freeItemCount = to;
        }
        
        /// <summary>
        /// Returns null when no GameObject is assigned, or when the assigned prefab has no BaseItem
        /// component.
        /// </summary>
        public BaseItem GetBaseItem()
        {
            return ItemGameObject != null ? ItemGameObject.GetComponent<BaseItem>() : null;
        }
    }

    /// <summary>
    /// Active roster, built from AllRobbers. The index-based helpers below (SetCurrentRobberInfo,
    /// RemoveCurrentRobberInfo, IsRobberInfoIndexSetToInfo) index into this list.
    /// </summary>
    public List<RobberInfo> Robbers = null;
    /// <summary>
    /// Every known robber, with the leader always first, followed by the CSV rows in file order.
    /// </summary>
    public List<RobberInfo> AllRobbers = null;
    public GameObject InventoryGUI = null;
    /// <summary>
    /// Chosen robber per accomplice type; a second entry of the same type replaces the first.
    /// </summary>
    private Dictionary<RobberInfo.ACCOMPLICE_TYPE, RobberInfo> m_currentRobberInfo = null;
    /// <summary>
    /// The balance is not part of the JSON that SaveInventory writes.
    /// </summary>
    private int m_fatBucks = 0;
    /// <summary>
    /// Lets Update run SetupRobbers once. OnLevelWasLoaded calls SetupRobbers directly after that.
    /// </summary>
    private bool robbersSetup = false;

    public float QuickTimeDuration = 2.0f;
    public float SlowMoSlowDown = 0.5f;

    static InventoryManager m_instance = null;
    /// <summary>
    /// Returns null until the first instance has run Awake.
    /// </summary>
    public static InventoryManager Get(){return m_instance;}

    void Awake()
    {
        DontDestroyOnLoad(gameObject);

        // The first instance becomes the singleton; a later one removes its whole GameObject, which
        // the DontDestroyOnLoad call above would otherwise keep alive.
        if (!m_instance)
        {
            m_instance = this;
        }

        else
        {
            if (m_instance != this)
            {
                Destroy(gameObject);
                return;
            }
        }

        // Only the surviving instance reaches this point, so the roster is built once and the
        // delegates are registered once.
        Reset();
        
        // Reset has already filled AllRobbers, which LoadInventory searches by name when
        // SaveManager calls it with data under "AllRobberInfo".
        SaveManager.AddSaveLoadDelegate("AllRobberInfo", SaveInventory, LoadInventory);
        Store.SetSaveLoadDelegates();
    }

    // Update is called once per frame
    void Update ()
    {
        if (!robbersSetup)
            SetupRobbers();
        
        // Forwards the per-frame tick to each active robber only; locked robbers in AllRobbers are
        // not ticked.
        for (int a = 0; a < Robbers.Count; ++a)
        {
            Robbers[a].Update();
        }
    }

    /// <summary>
    /// Creates a new dictionary, which drops every choice, and then re-reads the CSV, which
    /// discards unlock state and slot contents. Because the dictionary is empty,
    /// GiveRobberInformation hands nothing to scene robbers here and only triggers the store's item
    /// counts.
    /// </summary>
    public void Reset()
    {
        m_currentRobberInfo = new Dictionary<RobberInfo.ACCOMPLICE_TYPE, RobberInfo>();
        ParseRobberInformation();
        GiveRobberInformation();
    }

    /// <summary>
    /// Destroys the icons without writing item counts back to the Store, unlike LevelSuccess.
    /// </summary>
    public void LevelFailed()
    {
        InventoryGUIManager.Get().DestoryAllIcons();
    }

    // Clear all of the item counts that were used.
    public void LevelSuccess()
    {
        InventoryGUIManager.Get().DestoryAllIcons();

        // Before we got rid of these, we should save off the data.
        foreach (KeyValuePair<RobberInfo.ACCOMPLICE_TYPE, RobberInfo> info in m_currentRobberInfo)
        {
            RobberInfo currInfo = info.Value;

            int maxSlots = currInfo.GetTotalItems();

            for (int i = 0; i < maxSlots; ++i)
            {
                string itemName = currInfo.GetItemName(i);
                // Writes one count per slot, for each chosen robber, under the name returned for
                // that slot.
                Store.SetItemCount(itemName, currInfo.GetItemCount(i));
            }
        }
    }

    // When loaded from another scene
    void OnLevelWasLoaded(int level)
    {
        // Clears the choices so that SetupRobbers can rebuild them for the robbers in the newly
        // loaded scene.
        if (m_instance.m_currentRobberInfo != null)
            m_instance.m_currentRobberInfo.Clear();
        
        SetupRobbers();
    }

    /// <summary>
    /// First records which active robbers were already chosen. It then chooses every entry in turn,
    /// so the last entry of each type wins, and pushes the choices to the scene. Finally it drops
    /// the types of entries after index 0 that were not chosen before and are not accomplices.
    /// Index 0 is skipped because the leader heads Robbers. The drop runs after
    /// GiveRobberInformation, so it changes only the dictionary and not the calls already made.
    /// </summary>
    public void SetupRobbers()
    {
        bool[] currentRobberSetupCheck = new bool[m_instance.Robbers.Count];

        for (int a = 0; a < m_instance.Robbers.Count; ++a)
        {
            currentRobberSetupCheck[a] = m_instance.IsRobberInfoSet(m_instance.Robbers[a]);
            m_instance.SetCurrentRobberInfo(a);
        }

        InventoryGUIManager.Get().DestoryAllIcons();
        m_instance.GiveRobberInformation();

        for (int a = 1; a < m_instance.Robbers.Count; ++a)
        {
            if ((currentRobberSetupCheck[a] == false) && (m_instance.Robbers[a].IsAccomplice == false))
            {
                m_instance.RemoveCurrentRobberInfo(m_instance.Robbers[a].GetAccomType()); // Fool Proofed.
            }
        }

        robbersSetup = true;
    }

    public JSONNode SaveInventory()
    {
        // Writes one JSON object per active robber; robbers that are only in AllRobbers are not
        // saved.
        JSONNode result = new JSONArray();

        for (int a = 0; a < Robbers.Count; ++a)
        {
            JSONNode robberNode = new JSONClass();

            RobberInfo robber = Robbers[a];

            robberNode["name"] = robber.GetNameText();
            robberNode["isUnlocked"].AsBool = robber.IsUnlocked();
            
            // Save arrest record information.
            robberNode["RemainingArrestTime"].AsFloat = robber.IsArrested ? robber.RobberBailInformation.RemainingArrestTime : -1f;
            // The key is written only when a timestamp exists, which matches the null check on the
            // key in LoadInventory.
            if (robber.RobberBailInformation.TimeOfArrest != null && robber.RobberBailInformation.TimeOfArrest != string.Empty)
                robberNode["TimeOfArrest"] = robber.RobberBailInformation.TimeOfArrest;

            // Save their items.
            JSONNode arr = new JSONArray();
            int totalItemSlots = robber.GetTotalItems();
            for (int b = 0; b < totalItemSlots; ++b)
            {
                // LoadInventory reads "EMPTY" and "LOCKED" as slot states and treats any other
                // string as an item resource name.
                arr[-1] = robber.GetItemName(b); // Adds to a list
            }
            robberNode["itemSlots"] = arr;
            robberNode["ArrestDuration"].AsFloat = robber.RobberBailInformation.ArrestDuration;
            robberNode["BailAmount"].AsInt = robber.RobberBailInformation.BailAmount;
            robberNode["TimesCaught"].AsInt = robber.RobberBailInformation.TimesCaught;

            // Save the arrest record.
            JSONNode arrestRecordObj = new JSONClass();
            // Flattens the arrest record into a JSON object of string keys to ints; LoadInventory
            // hands that object's text to SetArrestRecordFromString.
            foreach (string rec in robber.RobberBailInformation.ArrestRecord.Keys)
                arrestRecordObj[rec].AsInt = robber.RobberBailInformation.ArrestRecord[rec];
            robberNode["ArrestRecord"] = arrestRecordObj;

            result[-1] = robberNode;
        }

        return result;
    }

    /// <summary>
    /// Finds each saved entry in AllRobbers by exact name and skips names it cannot find. The saved
    /// flags, arrest data and slots are then applied to the match. Unlocks are only ever added and
    /// never undone. Robbers is rebuilt at the end, and CheckBailTime then shortens the arrest
    /// times by the real time that has passed.
    /// </summary>
    public void LoadInventory(JSONNode node)
    {
        Debug.Log("Loading " + node.ToString());
        
        JSONArray robbersList = node.AsArray;
        for (int a = 0; a < robbersList.Count; ++a)
        {
            JSONNode robberObject = robbersList[a].AsObject;

            string name = (string) robberObject["name"];
            RobberInfo robber = null;
            for (int b = 0; b < AllRobbers.Count; ++b)
            {
                if (AllRobbers[b].GetNameText() == name)
                {
                    robber = AllRobbers[b];
                    break;
                }
            }

            if (robber == null)
                continue;

            if (robberObject["isUnlocked"].AsBool)
                robber.Unlock();

            // Load Arrest Time
            float in_arrestTime = robberObject["RemainingArrestTime"].AsFloat;
            // Zero and the -1 marker both leave the robber un-arrested.
            if (in_arrestTime > 0f) robber.Arrest(in_arrestTime);

            if (robberObject["TimeOfArrest"] != null)
                robber.RobberBailInformation.TimeOfArrest = (string)robberObject["TimeOfArrest"];

            // Load Items //
            {
                // Replaces the default slots completely, so the number of slots follows the save
                // rather than GetMaxItemSlots.
                robber.m_items.Clear();

                JSONArray arr = robberObject["itemSlots"].AsArray;
                for (int b = 0; b < arr.Count; ++b)
                {
                    RobberInfo.ItemSlot itemSlot = new RobberInfo.ItemSlot();
                    string itemName = arr[b];
                    if (itemName == "EMPTY")
                    {
                        itemSlot.m_slotState = RobberInfo.ItemSlot.SLOT_STATE.EMPTY;
                    }
                    else if (itemName == "LOCKED")
                    {
                        itemSlot.m_slotState = RobberInfo.ItemSlot.SLOT_STATE.LOCKED;
                    }
                    else
                    {
                        // The new item starts with zero paid and free counts. A missing resource
                        // makes Resources.Load return null, which leaves GetBaseItem returning
                        // null for this slot.
                        InventoryManager.InventoryItem invItem = new InventoryManager.InventoryItem();
                        invItem.ItemGameObject = (GameObject)Resources.Load("Prefabs/Items/" + itemName, typeof(GameObject));
                        invItem.ItemTexture = (Texture2D)Resources.Load("Textures/ItemIcons/Items_Icon_Large_" + itemName, typeof(Texture2D));

                        itemSlot.m_item = invItem;
                        itemSlot.m_slotState = RobberInfo.ItemSlot.SLOT_STATE.FILLED;
                    }

                    robber.m_items.Add(itemSlot);
                }
            }

            // Load Arrest Time
            robber.RobberBailInformation.ArrestDuration = robberObject["ArrestDuration"].AsInt;
            robber.RobberBailInformation.BailAmount = robberObject["BailAmount"].AsInt;
            robber.RobberBailInformation.TimesCaught = robberObject["TimesCaught"].AsInt;
            robber.RobberBailInformation.SetArrestRecordFromString( robberObject["ArrestRecord"].ToString() );
        }

        // Unlike ParseRobberInformation, only unlocked robbers are kept, in AllRobbers order; the
        // leader was unlocked when built, so it stays first.
        Robbers.Clear();
        for(int a = 0; a < AllRobbers.Count; ++a)
        {
            if(AllRobbers[a].IsUnlocked())
            {
                Robbers.Add(AllRobbers[a]);
            }
        }

        CheckBailTime();
    }

    /// <summary>
    /// Asks the Store for item counts only when a Store instance exists. It then gives each active
    /// GameObject tagged "ROBBER" the chosen info for its robberType. Robbers whose type has no
    /// choice, or that have no Robber component, are left untouched.
    /// </summary>
    public void GiveRobberInformation()
    {
        if (Store.Get())
        {
            Store.Get().GiveItemCount();
        }


        GameObject[] robbersList = GameObject.FindGameObjectsWithTag("ROBBER");

        foreach (GameObject robberO in robbersList)
        {
            Robber robberClass = robberO.GetComponent<Robber>();

            if (robberClass != null)
            {
                if (m_currentRobberInfo.ContainsKey(robberClass.robberType))
                {
                    robberClass.SetAccompliceInfo(m_currentRobberInfo[robberClass.robberType]);
                }
            }
        }
    }

    /// <summary>
    /// Matches either the exact name or the name with "_NAME" added, so "LEADER" matches
    /// "LEADER_NAME". Returns true only when a locked robber was actually unlocked; an already
    /// unlocked match makes the loop carry on, and the method returns false if nothing else
    /// matches.
    /// </summary>
    public bool UnlockAccomplice(string name)
    {
        foreach(RobberInfo _robber in AllRobbers)
        {
            if (_robber.GetNameText() == name || _robber.GetNameText() == name + "_NAME")
            {
                if (!_robber.IsUnlocked())
                {
                    _robber.Unlock();
                    if (!Robbers.Contains(_robber))
                    {
                        Robbers.Add(_robber);
                    }
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds one paid unit to the first filled slot whose item's Name matches. If no slot matches,
    /// nothing happens and nothing is reported.
    /// </summary>
    public void AddItem(RobberInfo info, string itemName)
    {
        for(int i=0;i<info.m_items.Count;i++)
        {
            if(info.m_items[i].m_slotState != RobberInfo.ItemSlot.SLOT_STATE.FILLED)
                continue;

            if(info.m_items[i].m_item.GetBaseItem().Name == itemName)
            {
                info.m_items[i].m_item.AddCount(1);
                return;
            }
        }
    }

    public int GetFatBucks()
    {
        return m_fatBucks;
    }

    public bool HasEnoughFatBucks(int amount)
    {
        // Negative amounts always pass.
        return amount <= m_fatBucks;
    }
    
    /// <summary>
    /// Adds without any bound and logs an add event when analytics is present. The event array
    /// keeps fixed positions: unused fields 3 to 7 are empty strings, and field 8 is LevelManager's
    /// two-digit index, for example scene 7 gives "07".
    /// </summary>
    public void GiveFatBucks(int amount)
    {
        m_fatBucks += amount;
        
        // Don't mess up my DB!
        if (AdManager.Apmetrix != null)
        {
            AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[] { EventEnums.FATBUCKS_EVENT.FATBUCKS_ADD.ToString(),                // 0. Event Name
                                                          Application.loadedLevelName,                                       // 1. Mission Name
                                                          "#" + amount.ToString(),                                           // 2. Amount of Fatbucks given
                                                          string.Empty,                                                      // 3. 
                                                          string.Empty,                                                      // 4.
                                                          string.Empty,                                                      // 5.
                                                          string.Empty,                                                      // 6.
                                                          string.Empty,                                                      // 7.
                                                          LevelManager.GetLoadedLevelIndex(),                                // 8. Level of Content (Level 1,2...)                                                                                                             
                                                          StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),                  // 9. Mission name in string (translatable)
                                                          SystemInfo.deviceUniqueIdentifier });                              // 10. Device ID
        }

    }


    /// <summary>
    /// For example, with a balance of 5, taking 7 returns false and leaves the balance unchanged. A
    /// negative amount passes the check and raises the balance.
    /// </summary>
    public bool TakeFatBucks(int amount)
    {
        // You cannot take fat bucks if you don't have enough.
        if ((m_fatBucks - amount) < 0)
            return false;

        m_fatBucks -= amount;
        
        // Don't mess up my DB!
        if (AdManager.Apmetrix != null)
        {
            AdManager.Apmetrix.logEvent(EventType.CUSTOM, new string[] { EventEnums.FATBUCKS_EVENT.FATBUCKS_REMOVE.ToString(),                // 0. Event Name
                                                          Application.loadedLevelName,                                       // 1. Mission Name
                                                          "#" + amount.ToString(),                                           // 2. Amount of Fatbucks given
                                                          string.Empty,                                                      // 3. 
                                                          string.Empty,                                                      // 4.
                                                          string.Empty,                                                      // 5.
                                                          string.Empty,                                                      // 6.
                                                          string.Empty,                                                      // 7.
                                                          LevelManager.GetLoadedLevelIndex(),                                // 8. Level of Content (Level 1,2...)                                                                                                             
                                                          StringTranslator.GetString(MissionManager.Get().GetJobName(Application.loadedLevelName)),                  // 9. Mission name in string (translatable)
                                                          SystemInfo.deviceUniqueIdentifier });                              // 10. Device ID
        }



        return true;
    }

    /// <summary>
    /// Removing exactly the balance always succeeds and leaves zero; a remove event is logged even
    /// when the balance was already 0.
    /// </summary>
    public void ResetFatBucks()
    {
        TakeFatBucks(GetFatBucks());
    }

    /// <summary>
    /// Adds or replaces the entry for the info's type, keeping one choice per type.
    /// </summary>
    public void SetCurrentRobberInfo(RobberInfo info)
    {
        RobberInfo.ACCOMPLICE_TYPE robberType = info.GetAccomType();

        if (!m_currentRobberInfo.ContainsKey(robberType))
        {
            m_currentRobberInfo.Add(robberType, info);
            return;
        }

        m_currentRobberInfo[robberType] = info;
    }

    public void SetCurrentRobberInfo(int index)
    {
        RobberInfo info = Robbers[index];
        SetCurrentRobberInfo(info);
    }

    /// <summary>
    /// Removes the entry only when this exact info is the current choice, so another robber of the
    /// same type stays chosen.
    /// </summary>
    public void RemoveCurrentRobberInfo(RobberInfo removeInfo)
    {
        RobberInfo.ACCOMPLICE_TYPE robberType = removeInfo.GetAccomType();
        if (!IsRobberInfoSet(removeInfo))
            return;

        RemoveCurrentRobberInfo(robberType);
    }

    public void RemoveCurrentRobberInfo(int index)
    {
        RobberInfo info = Robbers[index];
        RemoveCurrentRobberInfo(info);
    }

    /// <summary>
    /// True only when the stored entry for the type is this info, not merely one that shares its
    /// type.
    /// </summary>
    public bool IsRobberInfoSet(RobberInfo compareInfo)
    {
        RobberInfo.ACCOMPLICE_TYPE robberType = compareInfo.GetAccomType();
        
        if (!m_currentRobberInfo.ContainsKey(robberType))
            return false;

        if (m_currentRobberInfo[robberType] != compareInfo)
            return false;

        return true;
    }

    public bool IsRobberInfoIndexSetToInfo(int index)
    {
        RobberInfo info = Robbers[index];
        return IsRobberInfoSet(info);
    }

    /// <summary>
    /// Removes whatever is stored for the type, without checking which robber it is.
    /// </summary>
    void RemoveCurrentRobberInfo(RobberInfo.ACCOMPLICE_TYPE robberType)
    {
        if (!m_currentRobberInfo.ContainsKey(robberType))
            return;

        m_currentRobberInfo.Remove(robberType);
    }

    /// <summary>
    /// Exact-name search of AllRobbers; unlike UnlockAccomplice it has no "_NAME" fallback, and it
    /// returns null when nothing matches.
    /// </summary>
    public Texture2D GetRobberTexture(string name)
    {
        for(int i=0;i<AllRobbers.Count;i++)
        {
            if(AllRobbers[i].GetNameText() == name)
                return AllRobbers[i].GetTexture();
        }

        return null;
    }

    public RobberInfo GetRobberInfo(string name)
    {
        for(int i=0;i<AllRobbers.Count;i++)
        {
            if(AllRobbers[i].GetNameText() == name)
                return AllRobbers[i];
        }

        return null;
    }

    /// <summary>
    /// Returns the first robber of the type in AllRobbers order; LEADER resolves to the built-in
    /// leader.
    /// </summary>
    public RobberInfo GetRobberInfo(RobberInfo.ACCOMPLICE_TYPE robberType)
    {
        for (int i = 0; i < AllRobbers.Count; i++)
        {
            if (AllRobbers[i].GetAccomType() == robberType)
                return AllRobbers[i];
        }

        return null;
    }

    /// <summary>
    /// Clears the existing lists in place instead of replacing them, so any references to them stay
    /// valid. The leader is built in code: unlocked, free, with GetMaxItemSlots default slots. Each
    /// CSV row supplies Name, Bio, Type and Cost. Robbers then gets every robber that is unlocked
    /// or not an accomplice.
    /// </summary>
    void ParseRobberInformation()
    {
        // Get Max item slot sizes
        int maxItemSlots = RobberInfo.GetMaxItemSlots();

        if (Robbers == null)                    Robbers = new List<RobberInfo>();
        if (AllRobbers == null)                 AllRobbers = new List<RobberInfo>();
        AllRobbers.Clear();
        Robbers.Clear();

        // Read file
        List<Dictionary<string,string>> robberData = CSVReader.ReadCSVFile("TextAssets/AccompliceInfo");

        RobberInfo leaderRobberInfo             = new RobberInfo();
        leaderRobberInfo.m_accompliceType       = RobberInfo.ACCOMPLICE_TYPE.LEADER;
        leaderRobberInfo.m_bioText              = "LEADER_BIO";
        leaderRobberInfo.m_nameText             = "LEADER_NAME";
        leaderRobberInfo.m_cost                 = 0;
        leaderRobberInfo.m_levelUnlock          = 0;
        leaderRobberInfo.m_items                = new List<RobberInfo.ItemSlot>();
        leaderRobberInfo.m_textureName          = "icon_player";
        leaderRobberInfo.Unlock();

        for(int i=0;i<maxItemSlots;++i)
        {
            RobberInfo.ItemSlot itemSlot = new RobberInfo.ItemSlot();
            leaderRobberInfo.m_items.Add(itemSlot);
        }

        AllRobbers.Add(leaderRobberInfo);
        
        for(int i=0;i<robberData.Count;i++)
        {
            RobberInfo robberInfo = new RobberInfo();

            robberInfo.m_nameText       = robberData[i]["Name"];
            robberInfo.m_bioText        = robberData[i]["Bio"];
            string type                 = robberData[i]["Type"];
        
            // An unrecognised Type leaves the default accomplice type. Infiltrator and Climbing
            // rows get no texture name.
            if(type == "Hacker")
            {
                robberInfo.m_accompliceType = RobberInfo.ACCOMPLICE_TYPE.HACKER;
                robberInfo.m_textureName    = "icon_player_hacker";
            }

            else if(type == "WheelMan")
            {
                robberInfo.m_accompliceType = RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN;
                robberInfo.m_textureName    = "icon_player_driver";
            }

            else if(type == "Demolition")
            {
                robberInfo.m_accompliceType = RobberInfo.ACCOMPLICE_TYPE.DEMOLITION;
                robberInfo.m_textureName    = "icon_player_demolisher";
            }

            else if(type == "Infiltrator")
            {
                robberInfo.m_accompliceType = RobberInfo.ACCOMPLICE_TYPE.INFILTRATOR;
            }

            else if(type == "Climbing")
            {
                robberInfo.m_accompliceType = RobberInfo.ACCOMPLICE_TYPE.CLIMBING;
            }
            // int.Parse throws when the Cost cell is not a whole number, which stops the parse
            // partway through.
            robberInfo.m_cost           = int.Parse(robberData[i]["Cost"]);
            robberInfo.m_items          = new List<RobberInfo.ItemSlot>();

            for(int a=0;a<maxItemSlots;++a)
            {
                RobberInfo.ItemSlot itemSlot = new RobberInfo.ItemSlot();
                robberInfo.m_items.Add(itemSlot);
            }

            AllRobbers.Add(robberInfo);
        }

        for(int a=0;a<AllRobbers.Count;a++)
        {
            if(AllRobbers[a].IsUnlocked() || !AllRobbers[a].IsAccomplice)
            {
                Robbers.Add(AllRobbers[a]);
            }
        }
    }

    /// <summary>
    /// Checks only the first active robber of the type; it returns false when no active robber has
    /// that type, even if a locked one is arrested.
    /// </summary>
    public bool IsRobberOnJail(RobberInfo.ACCOMPLICE_TYPE robberType)
    {
        foreach(var robber in Robbers)
        {
            if (robber.m_accompliceType == robberType)
                return robber.IsArrested;
        }
        return false;
    }
    
    // Set exception for the player.
    public void SetRequiredItems(string to)
    {
        string[] requirements = to.Split(';'); // Pack: 1
        
        Dictionary<string, int> itemCounts = new Dictionary<string, int>();
        
        for (int i = 0; i < requirements.Length; ++i)
        {
            if (string.IsNullOrEmpty(requirements[i]))
                continue;

            string[] requirementInfo = requirements[i].Split(':'); // EMPTY:2
            itemCounts.Add(requirementInfo[0], int.Parse(requirementInfo[1]));
        }

        foreach (RobberInfo info in AllRobbers)
        {
            if (info.m_items == null)                               continue;
            
            foreach (RobberInfo.ItemSlot itemSlot in info.m_items)
            {
                if (itemSlot.m_item == null || itemSlot.m_item.GetBaseItem() == null || itemCounts.ContainsKey(itemSlot.m_item.GetBaseItem().name) == false)
                {
                    if (itemSlot.m_item != null)
                        itemSlot.m_item.SetFreeItemCount(0);

                    continue;
                }

                itemSlot.m_item.SetFreeItemCount(itemCounts[itemSlot.m_item.GetBaseItem().name]);
            }
        }
    }

    // Check the time if it's still 
    public void CheckBailTime()
    {
        for (int i = 0; i < AllRobbers.Count; ++i)
        {
            string timeStr = AllRobbers[i].RobberBailInformation.TimeOfArrest;

            if (timeStr != null && timeStr != string.Empty)
            {
                string[] dates = timeStr.Split(',');

                int year    = int.Parse(dates[0]);
                int month   = int.Parse(dates[1]);
                int day     = int.Parse(dates[2]);

                int hour    = int.Parse(dates[3]);
                int minute  = int.Parse(dates[4]);
                int second  = int.Parse(dates[5]);

                // The DateTime constructor throws when a field is out of range, and int.Parse
                // throws on a malformed field.
                System.DateTime arrestTime  = new System.DateTime(year, month, day, hour, minute, second);
                System.DateTime currentTime = System.DateTime.Now.ToUniversalTime();

                System.TimeSpan diff = currentTime - arrestTime;


                float currentArrestTime = AllRobbers[i].RobberBailInformation.ArrestDuration - (float)diff.TotalSeconds;

                AllRobbers[i].RobberBailInformation.RemainingArrestTime = Mathf.Min(AllRobbers[i].RobberBailInformation.RemainingArrestTime, currentArrestTime);
            }
        }
    }
}
