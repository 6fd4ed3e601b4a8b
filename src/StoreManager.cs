/*
 * Runs the in-game store. It chooses which purchase IDs to offer, lays them out in powerup, level
 * and currency slots, and spends coins on powerups. It also keeps the player's owned items in
 * PrefManager.purchasedItems as comma-separated "id:count" pairs. Awake registers the singleton
 * and the static event handlers and builds AllStoreItems from the inspector catalog.
 * OnLevelStarted picks the offer list by build type, adds the three level packs and calls
 * PopulateStore. A web reply that reaches OnStoreCodeReceived replaces the list and rebuilds the
 * store, but only when enough of its entries match known IDs.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;


public class StoreManager : MonoBehaviour
{   
    public enum itemTypeEnum
    {
        powerup, level, currency
    }
    
    /// <summary>
    /// Offer lists are comma-separated purchase IDs. Only IDs that match an entry in storeItems are
    /// shown; PopulateStore skips the rest.
    /// </summary>
    public static string DefaultStoreItems = "invincible1,hat_fairywings,hat_PartyHat,hat_crown,levelpackcharlie,levelpackharvey,levelpack1,levelpack2,levelpack3,realcurrency1,realcurrency2,realcurrency3,tapjoy";
    public static string DefaultStoreItems_LimitedTrialVersion = "invincible1,hat_PartyHat,fullversionupsell";
    /// <summary>
    /// Price in cents: 299 shows as "$2.99". LookupFullGameCost can replace it with a value from 0
    /// to 1000.
    /// </summary>
    public static int fullGameCost = 299;
    private static string _AppleIAPReceiptValidation = string.Empty;

    /// <summary>
    /// Hours that must pass between store-list requests in LookupAvailItemsFromWeb.
    /// </summary>
    private static double s_DeltaStoreTimeCheck = 4;

    [System.Serializable]
    public class StoreItem
    {
        public string itemName;
        public string description;
        public string displaySprite;
        public int cost;
        public itemTypeEnum type;
        public GameObject prefab;
        /// <summary>
        /// Units added to the inventory per purchase. A count of 0 marks a one-time item: its slot
        /// hides after buying, and PopulateStore leaves it out once it is owned.
        /// </summary>
        public int count;
        public string purchaseID;
        public bool LiteVersionOnly;

        
    }

    /// <summary>
    /// The current offer list. It starts as the default and is replaced by OnLevelStarted or by an
    /// accepted web reply.
    /// </summary>
    private string availableItems = DefaultStoreItems;
    /// <summary>
    /// Every catalog purchase ID except the upsell and offer-wall entries, joined by commas.
    /// ValidateNewItems checks web replies against it.
    /// </summary>
    private string AllStoreItems = string.Empty;
    private string potzWebStore = "http://www.games.example/zombie/potzstore.php";
    private string potzFullCost = "http://www.games.example/zombie/potzfullcost.php";


    public static string paidUpsellVersionURL = "http://www.games.example/zombie/upsell.php";
    public static string paidUpsellVersionNookURL = "http://www.barnesandnoble.com/w/plight-of-the-zombie/1111864515?ean=2940043906670";

    public static event System.Action<string> reportLevelPackPurchaseSuccess;
    public static event System.Action<string> itemPurchaseSuccess;
    
    public static string FullVersionUpsellID
    {
        get
        {
            return "fullversionupsell";
        }
    }

    public static string PurchaseIDAllLevels
    {
        get
        {
            return "levelpackall";
        }
    }

    /// <summary>
    /// Returns the StoreManager whose Awake ran most recently, or null if none has run yet.
    /// </summary>
    public static StoreManager getInstance()
    {
        return _instance;
    }
    
    private void OnReportLevelPackPurchaseSuccess(string levelPurchaseID, bool notifyUser)
    {
        // Listeners always get the event; notifyUser only decides whether the OK popup also
        // appears.
        if (reportLevelPackPurchaseSuccess != null)
        {
            reportLevelPackPurchaseSuccess(levelPurchaseID);
        }

        if (notifyUser)
        {
            SceneManager.getSceneManager().popupDialog.Show("BUTTON_OK", null, "KEY_LEVELPACK_PURCHASED", null, null, null);
        }
    }

    private void OnItemPurchaseSuccess(string purchaseItemID)
    {
        if (itemPurchaseSuccess != null)
        {
            itemPurchaseSuccess(purchaseItemID);
        }
    }
    
    /// <summary>
    /// Catalog set in the inspector. Lookups by purchase ID search it in order and take the first
    /// match.
    /// </summary>
    public StoreItem[] storeItems; 
        
    /// <summary>
    /// Slot that shows the upsell item. It is kept so LookupFullGameCost can rewrite the price when
    /// its reply arrives after the store is built.
    /// </summary>
    private StoreItemDisplayHelper _fullGameCostSlot;
    public AudioClip purchaseSuccess;
    public AudioClip purchaseFail;
    public AudioClip normalClick;
    public UILabel displayCoins;
    private static StoreManager _instance;
    private static bool storeInitialized;
    /// <summary>
    /// Coins credited before the store's level setup has run. OnLevelStarted adds them to
    /// playerCoins once and then resets this to 0.
    /// </summary>
    private static int preLoadedCoins;  
    public ZombieDressUp zombieDressStore;
    public GameObject buttonEarnBrains;
    public GameObject groupBrainsCounter;
    private SceneManager _sceneManager;
    private AdNetworkPluginManager _adNetworks;
    
    public GameObject powerupSlotsHeader;
    public StoreItemDisplayHelper[] powerupSlots;

    public GameObject levelSlotsHeader;
    public StoreItemDisplayHelper[] levelSlots;

    public GameObject currencySlotsHeader;
    public UILabel currencySlotsHeaderLabel;
    public StoreItemDisplayHelper[] currencySlots;
    
    public GameObject scrollablePanel;

    private bool enableInAppPurchase = false;


    void Awake ()
    {              
        // The subscribed events are static, so OnDestroy must remove these handlers to keep a
        // destroyed instance from being called.
        _instance = this;
        SceneManager.LevelStarted += OnLevelStarted;
        
        ReadDataFromWeb.DataReceived += OnStoreCodeReceived;
        
        //Generate list of all available store items
        AllStoreItems = string.Empty;
        // Example: catalog IDs invincible1, fullversionupsell, tapjoy and levelpack1 give
        // "invincible1,levelpack1". The loop leaves a trailing comma, which the trim removes.
        foreach (StoreItem item in storeItems)
        {
            if (item.purchaseID != FullVersionUpsellID && !item.purchaseID.Contains("tapjoy"))
            {
                AllStoreItems += item.purchaseID + ",";
            }
        }
        AllStoreItems = AllStoreItems.TrimEnd(',');
    }

    void Start ()
    {
        _sceneManager = SceneManager.getSceneManager();
        
    }

    void OnDestroy()
    {
        SceneManager.LevelStarted -= OnLevelStarted;
        ReadDataFromWeb.DataReceived -= OnStoreCodeReceived;
        
    }
    
    void OnLevelStarted (System.Object obj, System.EventArgs args)
    {
        _sceneManager = SceneManager.getSceneManager();
        _adNetworks = AdNetworkPluginManager.getInstance();

        // The earn-brains button appears only when an ad network is enabled.
        buttonEarnBrains.SetActiveRecursively(AdNetworkPluginManager.CheckAdNetworkEnabled());

        //Load available store items
        if (Globals.isLimitedBuild)
        {
            // Limited builds show the short trial list, reuse the currency header for the upsell,
            // and fetch the full-version price.
            currencySlotsHeaderLabel.text = "KEY_UPSELL_HEADER";
            availableItems = DefaultStoreItems_LimitedTrialVersion;
            StartCoroutine("LookupFullGameCost");
        }
        else if (!Globals.isNookBuild && !Globals.isRetailBuild)
        {
            //Look Up Item List From Web
            if (_sceneManager.prefManager.storeOfferItems.Length > 0)
            {
                // The list saved from the last accepted web reply is used right away; a newer
                // reply may replace it later through OnStoreCodeReceived.
                availableItems = _sceneManager.prefManager.storeOfferItems;
            }

            LookupAvailItemsFromWeb();
        }
        else
        {
            // Builds with isNookBuild or isRetailBuild set offer every catalog item, apart from
            // the upsell and offer-wall entries.
            availableItems = AllStoreItems;
        }
   
                    
        // Limited builds skip this step, so their trial list stays exactly as set.
        if (!Globals.isLimitedBuild)
        {
            EnableFreeLevelPacks();
        }   
        storeInitialized = true;
        
        if (preLoadedCoins > 0)
        {
            _sceneManager.prefManager.playerCoins += preLoadedCoins;
            preLoadedCoins = 0;
        }
        
        UpdateCoinDisplay();
        PopulateStore();

                
        // gotoStore opens the store by sending OnClick to the store button. The flag is then
        // cleared so the next level start does not open the store again.
        if (_sceneManager.prefManager.gotoStore)
        {
            GameObject storeBtn = GameObject.Find("Store_Btn_bgrd");
            if (storeBtn != null)
            {
                storeBtn.SendMessage("OnClick");
            }
        }
        _sceneManager.prefManager.gotoStore = false;
    }
    
    void UpdateCoinDisplay()
    {
        displayCoins.text = _sceneManager.prefManager.playerCoins.ToString();
    }
    
    void OnApplicationPause (bool bPause)
    {
        // Preferences are written when the app goes to the background, so coin and purchase
        // changes made since the last write are saved.
        if (bPause && PrefManager.getInstance() != null)
        {
            PrefManager.getInstance().WritePrefs();
        }
    }
    
    /// <summary>
    /// Receives the clicked button; the slot's StoreItemDisplayHelper is expected on the button's
    /// grandparent. Only powerups are bought here. Currency and level items just play a click, and
    /// the offer-wall item opens the offer wall.
    /// </summary>
    void BuyStoreItem (GameObject obj)
    {   
        GameObject hitObj = obj.transform.parent.parent.gameObject;
        StoreItemDisplayHelper slot = hitObj.GetComponent<StoreItemDisplayHelper>();
        StoreItem item = slot.currentItem;
        
        if (slot != null)
        {
            if (slot.currentItem.purchaseID.CompareTo("tapjoy") == 0)
            {
                _sceneManager.PlayAudioClip(normalClick, Vector3.zero, 1);
                ShowOfferwall();
                return;
            }
            
            // Currency and level items always take this branch whatever the balance. A powerup
            // takes it only when it is free or affordable; for example, 150 coins against a cost
            // of 200 goes to the failure branch.
            if (item.cost == 0 || item.type == StoreManager.itemTypeEnum.currency || item.type == StoreManager.itemTypeEnum.level || item.cost <= _sceneManager.prefManager.playerCoins)
            {   
                switch (item.type)
                {                       
                    case StoreManager.itemTypeEnum.currency:
                        _sceneManager.PlayAudioClip(normalClick, Vector3.zero, 1);
                    break;
                    
                    case StoreManager.itemTypeEnum.powerup:                        
                        
                        // The check above guarantees cost <= playerCoins, so the balance stays at
                        // zero or more.
                        _sceneManager.prefManager.playerCoins -= item.cost;
                        AddToInventory(item.purchaseID, item.count, _sceneManager.prefManager);
                                                

                        zombieDressStore.RefreshAvailableItems();
                        
                        // A one-time item's slot hides and the table is laid out again. The
                        // invulnerability item instead refreshes its owned-count badge.
                        if (item.count == 0)
                        {
                            slot.gameObject.SetActiveRecursively(false);
                            GetComponentInChildren<UITable>().Reposition();
                        }
                        else if (item.purchaseID.CompareTo(InventoryManager.invulnerableID) == 0)
                        {
                            int count = CheckPlayerOwnsCount(InventoryManager.invulnerableID, _sceneManager.prefManager);
                            slot.counterRoot.SetActiveRecursively(count > 0);
                            slot.counter.text = count.ToString();
                                                   
                        }
                        ReportPurchase(item);
                        _sceneManager.PlayAudioClip(purchaseSuccess, Vector3.zero, 1);
                    break;
                   
                    case StoreManager.itemTypeEnum.level:
                        _sceneManager.PlayAudioClip(normalClick, Vector3.zero, 1);
                    break;
                }                            
            }
            else
            {   
                _sceneManager.PlayAudioClip(purchaseFail, Vector3.zero, 1);
                
                // Only non-limited builds explain a failed powerup purchase. Outside BFG builds
                // the popup gets this object and "_ScrollToCurrencyLabel" so it can lead to the
                // currency offers.
                if (item.type == StoreManager.itemTypeEnum.powerup && !Globals.isLimitedBuild)
                {
                    if (Globals.isBFGBuild)
                    {
                        _sceneManager.popupDialog.Show("BUTTON_OK", null, "KEY_NEEDMOREFUNDS_BFG", gameObject, null, null);
                    }
                    else
                    {
                        _sceneManager.popupDialog.Show("BUTTON_OK", "BUTTON_CANCEL", "KEY_NEEDMOREFUNDS_INFOONLY", gameObject, "_ScrollToCurrencyLabel", null);
                    }
                  
                }
            }
            
            
            UpdateCoinDisplay();
            
            
        }
        
    }

    void OkToBrainBucks()
    {
        ShowOfferwall();
    }

    void ReportPurchase (StoreItem item)
    {
        // The saved won, lost and play-time counters read 0 when unset. After the analytics event
        // is sent, itemPurchaseSuccess is raised.
        Dictionary<string, string> properties = new Dictionary<string, string>();
        int totalPlayTime = SaveData.GetInt("TotalLevelTime", 0, false); 
        int numberOfLost = SaveData.GetInt("LevelsLost", 0, false);
        int numberWon = SaveData.GetInt("LevelsWon", 0, false);
        properties.Add("Item Name", Language.Get(item.itemName));
        properties.Add("Coin Cost", item.cost.ToString());
        properties.Add("Levels Won", numberWon.ToString());
        properties.Add("Levels Lost", numberOfLost.ToString());
        properties.Add("Total Play Time", totalPlayTime.ToString());
        FlurryManager.ReportEvent("Purchased Item", properties);

        OnItemPurchaseSuccess(item.purchaseID);
    }

    /// <summary>
    /// Example: with "invincible1:2,hat_crown:1", adding 3 to invincible1 gives
    /// "invincible1:5,hat_crown:1", and adding -9 gives "invincible1:0,hat_crown:1" because counts
    /// are clamped at 0. An id not yet present is appended with countDelta. The other entries keep
    /// their order.
    /// </summary>
    public static void AddToInventory(string purchaseItem, int countDelta, PrefManager prefs)
    {         
        if (prefs.purchasedItems.Length == 0)
        {
            prefs.purchasedItems = purchaseItem + ":" + countDelta.ToString();
        }
        else
        {   
            if (!prefs.purchasedItems.Contains(purchaseItem + ":"))
            {
                prefs.purchasedItems += ("," + purchaseItem + ":" + countDelta.ToString());
            }
            else
            {   
                string[] vals = prefs.purchasedItems.Split(',');
                string result = string.Empty;
                int newCount;
                
                foreach (string val in vals)
                {
                    string compareVal = val;
                    if (val.Contains(purchaseItem + ":"))
                    {
                        // The count is everything after the first colon of the entry.
                        int index = val.IndexOf(":");                        
                        string countVal = val.Remove(0, index+1);
                        newCount = countDelta + int.Parse(countVal);
                        
                        if (newCount < 0)
                        {
                            newCount = 0;
                        }
                        
                        compareVal = purchaseItem + ":" + newCount.ToString();
                    }
                    
                    if (result.Length > 0)
                    {
                        result += "," + compareVal;
                    }
                    else
                    {
                        result = compareVal;
                    }
                }
                
                prefs.purchasedItems = result;
            }
        }
    }
    
    /// <summary>
    /// An item counts as owned when the id followed by a colon appears in purchasedItems, so an
    /// entry whose count fell to 0 still counts. Returns false when there is no scene manager or no
    /// preferences.
    /// </summary>
    public bool CheckPlayerOwns(string purchaseID)
    {
        PrefManager prefs = (_sceneManager != null) ? _sceneManager.prefManager : null;
        if (prefs == null || prefs.purchasedItems == null || prefs.purchasedItems.Length == 0)
        {
            return false;
        }
        
        return prefs.purchasedItems.Contains(purchaseID + ":");
    }
    
    public bool CheckPlayerOwnsLevelPack(string levelPurchaseID)
    {
        if (levelPurchaseID == null)
        {
            return false;
        }
        
        PrefManager prefs = _sceneManager.prefManager;
        
        if (prefs == null || prefs.purchasedItems == null || prefs.purchasedItems.Length == 0)
        {
            return false;
        }
        
        // Owning levelpackall counts as owning every pack.
        return (prefs.purchasedItems.Contains(levelPurchaseID + ":")
            || prefs.purchasedItems.Contains(PurchaseIDAllLevels + ":"));
    }

    public int CheckLevelPackCost(string levelPurchaseID)
    {
        // Returns the cost in cents from the catalog. Null, empty and unknown ids return 0, the
        // same value a free pack has.
        if (levelPurchaseID == null || levelPurchaseID.Length == 0)
        {
            return 0;
        }

        foreach (StoreItem item in storeItems)
        {
            if (item.purchaseID == levelPurchaseID)
            {
                return item.cost;
            }
        }

        return 0;
    }
    
    public static bool CheckPlayerOwnsItem(string purchaseID)
    {
        // Returns false until some StoreManager has run Awake.
        if (_instance == null)
        {
            return false;
        }
        
        return _instance.CheckPlayerOwns(purchaseID);
    }
    
    public static int CheckPlayerOwnsCount(string purchaseID, PrefManager prefs)
    {
        // Reads the digits after "id:" up to the next comma, or to the end for the last entry.
        // Example: in "a:2,b:7", "b" yields "7" because no comma follows, and "a" yields "2,b:7"
        // cut at index 1 to "2".
        if (prefs.purchasedItems.Length == 0) 
        {
            return 0;
        }
        
        string countString = purchaseID + ":";
        if (!prefs.purchasedItems.Contains(countString))
        {
            return 0;
        }
        
        int idx = prefs.purchasedItems.IndexOf(countString) + countString.Length;
        string result = prefs.purchasedItems.Substring(idx);
        int endIdx = result.IndexOf(",");
        
        if (endIdx > 0)
        {
            result = result.Substring(0, endIdx);
        }
        
        return int.Parse(result);            
    }
    
    void LookupAvailItemsFromWeb()
    {
        // Asks the server for the offer list only when more than s_DeltaStoreTimeCheck hours have
        // passed since the saved request time, or when availableItems is empty. The reply arrives
        // through the DataReceived handler subscribed in Awake.
        bool defaultsUsed = availableItems.Length == 0;
                
        DateTime now = DateTime.Now;
        // A year back from February 29 is February 28, a date that exists.
        DateTime yearAgo = now.AddYears(-1);
        
        // When nothing is saved, the defaults give a time one year ago at the current hour and
        // minute, so the first run always sends a request.
        int lastDay = SaveData.GetInt("LastDayReadingStore", yearAgo.Day, false);
        int lastMonth = SaveData.GetInt("LastMonthReadingStore", yearAgo.Month, false);
        int lastYear = SaveData.GetInt("LastYearReadingStore", yearAgo.Year, false);
        int lastHour = SaveData.GetInt("LastHourReadingStore", now.Hour, false);
        int lastMinute = SaveData.GetInt("LastMinuteReadingStore", now.Minute, false);
        
        // Example: a request saved at 10:00 and a current time of 15:30 on the same day give about
        // 5.5 hours, which is above the 4-hour limit.
        DateTime lastServerReqTime = new DateTime(lastYear, lastMonth, lastDay, lastHour, lastMinute, 1);
        TimeSpan diff = now.Subtract(lastServerReqTime);

        // The time is recorded before the query is sent, so a failed request still waits the full
        // interval before another one.
        if (diff.TotalHours > s_DeltaStoreTimeCheck || availableItems.Length == 0)
        {
            //record server check time
            SaveData.SetInt("LastDayReadingStore", 			now.Day, 	false);
            SaveData.SetInt("LastMonthReadingStore", 		now.Month, 	false);
            SaveData.SetInt("LastYearReadingStore", 		now.Year, 	false);
            SaveData.SetInt("LastHourReadingStore", 		now.Hour, 	false);
            SaveData.SetInt("LastMinuteReadingStore", 		now.Minute, false);
            
            //Perform Web Look up
            ReadDataFromWeb dataScript = GetComponent<ReadDataFromWeb>();
            // An attached ReadDataFromWeb is reused; otherwise one is added to this object.
            if (dataScript == null)
            {
                dataScript = gameObject.AddComponent<ReadDataFromWeb>();
            }


            dataScript.SendQuery(potzWebStore + "?cachebreaker=" + UnityEngine.Random.Range(10000, 90000));
            
            Dictionary<string, string> properties = new Dictionary<string, string>();
            properties.Add("Hours since last update", diff.TotalHours.ToString());        
            FlurryManager.ReportEvent("Checked for new store items", properties);
        }
    }

    IEnumerator LookupFullGameCost()
    {
        // The reply is a plain integer in cents. For example, "499" shows as "$4.99" if the upsell
        // slot already exists; otherwise SetupSlot uses the new value when it builds the slot.
        WWW www = new WWW(potzFullCost + "?cachebreaker=" + UnityEngine.Random.Range(10000, 90000));
        yield return www;

        if (www.error == null)
        {
            int cost = int.Parse(www.text);

            // Values outside 0 to 1000 become 0, which SetupSlot shows as a bare "$".
            if (cost < 0 || cost > 1000)
            {
                cost = 0;
            }

            fullGameCost = cost;

            if (_fullGameCostSlot != null)
            {
                float dollarCost = ((float)fullGameCost) / 100;
                _fullGameCostSlot.cost.text = string.Format("${0:0.00}", dollarCost);
            }
        }
    }

    public void OnStoreCodeReceived(string data)
    {
        // A reply is accepted only when at least three of its entries occur in AllStoreItems. An
        // accepted reply becomes the offer list, is saved in preferences for the next start, and
        // rebuilds the store. Two known IDs plus one that appears nowhere count as 2, so that
        // reply is ignored.
        if (ValidateNewItems(data) >= 3)
        {
            availableItems = data;
            _sceneManager.prefManager.storeOfferItems = availableItems;

            EnableFreeLevelPacks();

            PopulateStore();
        }
    }

    public StoreItem LookupStoreItemFromID(string purchaseID)
    {
        // Returns null when no catalog item matches; PopulateStore treats that as an unknown ID
        // and skips it.
        foreach (StoreItem item in storeItems)
        {
            if (item.purchaseID.CompareTo(purchaseID) == 0)
            {
                return item;
            }
        }

        return null;
    }
        
    void AddItemToStore(StoreItem newItem)
    {
        if (newItem == null)
        {
            return;
        }
        
        // Currency items are never shown on the Windows or macOS standalone players.
        if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
        {
            if (newItem.type == itemTypeEnum.currency)
            {
                return;
            }
        }
        
        // Each item goes into the first empty slot of its group and turns on that group's header.
        // When every slot in the group is taken, the item is not shown.
        switch (newItem.type)
        {
            case itemTypeEnum.powerup:
                foreach (StoreItemDisplayHelper slot in powerupSlots)
                {
                    if (slot.currentItem == null)
                    {   
                        SetupSlot(slot, newItem);
                        
                        powerupSlotsHeader.SetActiveRecursively(true);
                        
                        // The invulnerability slot shows an owned-count badge only when the count
                        // is above zero.
                        if (newItem.purchaseID == InventoryManager.invulnerableID)
                        {
                            int count = CheckPlayerOwnsCount(InventoryManager.invulnerableID, _sceneManager.prefManager);
                            if (count > 0)
                            {
                                slot.counterRoot.SetActiveRecursively(true);
                                slot.counter.text = count.ToString();
                            }
                        }
                            
                        break;
                    }
                } 
           break;
           
           case itemTypeEnum.level:
                foreach (StoreItemDisplayHelper slot in levelSlots)
                {
                    if (slot.currentItem == null)
                    {
                        SetupSlot(slot, newItem);
                        
                        levelSlotsHeader.SetActiveRecursively(true);
                        
                        break;
                    }
                }
           break;
           
           case itemTypeEnum.currency:
                foreach (StoreItemDisplayHelper slot in currencySlots)
                {
                    if (slot.currentItem == null)
                    {
                        SetupSlot(slot, newItem);
                        
                        currencySlotsHeader.SetActiveRecursively(true);
                        
                        break;
                    }
                }
           break;
        }
    }
    
    void SetupSlot(StoreItemDisplayHelper slot, StoreItem newItem)
    {
        //Set new display values
        slot.title.text = newItem.itemName;
        slot.description.text = newItem.description;
        
        slot.icon.spriteName = newItem.displaySprite;
        
        slot.costicon.spriteName = "brain_buck_icon_store";
        slot.costicon.enabled = (newItem.type == itemTypeEnum.powerup);
        
        
        // The upsell slot is remembered here so a later price reply can update its label.
        if (newItem.purchaseID == FullVersionUpsellID)
        {
            _fullGameCostSlot = slot;

            if (fullGameCost > 0)
            {
                float dollarCost = ((float)fullGameCost) / 100;
                slot.cost.text = string.Format("${0:0.00}", dollarCost);
            }
            else
            {
                slot.cost.text = "$";
            }
        }
        else if (newItem.type == itemTypeEnum.level)
        {
            if (newItem.cost == 0)
            {
                slot.cost.text = "KEY_FREE";
            } 
            else
            {
                float dollarCost = ((float)newItem.cost) / 100.0f;
                slot.cost.text = string.Format("${0:0.00}", dollarCost);
            }
        } 
        else
        {
            slot.cost.text = (slot.costicon.enabled) ? newItem.cost.ToString() : "$" + newItem.cost.ToString();
        }
        
        // Every powerup except the invulnerability item gets the limited-time banner outside
        // retail builds.
        if (!Globals.isRetailBuild && newItem.type == itemTypeEnum.powerup && newItem.purchaseID != InventoryManager.invulnerableID)
        {
            slot.bannerSprite.enabled = true;
            slot.banner.text = "KEY_LIMITEDTIME";
            slot.banner.enabled = true;
        }
        
        // The label moves into the icon's place once; a slot set up again keeps it there.
        if (slot.costicon.enabled == false && !slot.costMoved)
        {
            Vector3 newCostPos = slot.cost.transform.localPosition;
            newCostPos.x -= 20;
            slot.cost.transform.localPosition = newCostPos;
            slot.costMoved = true;
        }
        
        // Setting currentItem marks the slot as taken for AddItemToStore, and BuyStoreItem reads
        // it later.
        slot.currentItem = newItem;
        slot.counterRoot.SetActiveRecursively(false);
        
        //Button Text
        if (newItem.cost == 0)
        {
            slot.buy.text = "KEY_FREE";
        }
        else
        {
            slot.buy.text = "KEY_BUY";
        }

        slot.icon.MakePixelPerfect();
        slot.costicon.MakePixelPerfect();

        slot.Show();
    }
    
    /// <summary>
    /// Clears and hides every slot and header, then adds items in the order of availableItems. It
    /// skips unknown IDs, one-time items already owned, currency when isNookBuild is set, and
    /// levelpackall itself. It also skips level packs when levelpackall is owned, when isNookBuild
    /// is set, or on retail builds off Android, and LiteVersionOnly items outside limited builds.
    /// </summary>
    void PopulateStore()
    {
        foreach (StoreItemDisplayHelper slot in powerupSlots)
        {
            slot.currentItem = null;
            slot.Hide();
        }
        
        foreach (StoreItemDisplayHelper slot in levelSlots)
        {
            slot.currentItem = null;
            slot.Hide();
        }
        
        foreach (StoreItemDisplayHelper slot in currencySlots)
        {
            slot.currentItem = null;
            slot.Hide();
        }
        
        powerupSlotsHeader.SetActiveRecursively(false);
        levelSlotsHeader.SetActiveRecursively(false);
        currencySlotsHeader.SetActiveRecursively(false);
                
        bool levelALL = CheckPlayerOwns(PurchaseIDAllLevels);
        
        string[] items = availableItems.Split(',');
        foreach (string item in items)
        {
            StoreItem storeItem = LookupStoreItemFromID(item);
            if (storeItem == null)
            {
                continue;
            }
            
            if (CheckPlayerOwns(item) && storeItem.count == 0)
            {
                continue;
            }
            
            if (storeItem.type == itemTypeEnum.currency && Globals.isNookBuild)
            {
                continue;
            }
            
            if (storeItem.type == itemTypeEnum.level && (levelALL || Globals.isNookBuild || (Globals.isRetailBuild && Application.platform != RuntimePlatform.Android)))
            {
                continue;
            }

            if (item.CompareTo(PurchaseIDAllLevels) == 0)
            {
                continue;
            }

            if (storeItem.LiteVersionOnly && !Globals.isLimitedBuild)
            {
                continue;
            }
            
            AddItemToStore(storeItem);
        }
        
        GetComponentInChildren<UITable>().Reposition();
    }
    
    //Used after a pack is purchased to remove it from list since they wont show ever again anyway
    public void RefreshAvailableLevelPacks()
    {
        // Counts the level slots that still show an unowned pack, and the header stays visible
        // only if that count is above zero. Owning levelpackall hides every level slot.
        float displayedLevelCount = 0;

        if (CheckPlayerOwns(PurchaseIDAllLevels))
        {
            foreach(StoreItemDisplayHelper slot in levelSlots) 
            {
                slot.gameObject.SetActiveRecursively(false);
            }
        }
        else
        {   
            foreach(StoreItemDisplayHelper slot in levelSlots) 
            {
                if (slot.currentItem != null)
                {
                    bool notOwned = (!CheckPlayerOwns(slot.currentItem.purchaseID));
                    if (notOwned)
                    {
                        displayedLevelCount++;
                    }
                    else
                    {
                        slot.gameObject.SetActiveRecursively(false);
                    }
                }
            }
        }

        levelSlotsHeader.SetActiveRecursively(displayedLevelCount > 0);
        
        GetComponentInChildren<UITable>().Reposition();
    }
    
    int ValidateNewItems(string newData)
    {
        // Each entry counts when AllStoreItems contains it as a substring.
        int countMatches = 0;
        
        string[] items = newData.Split(',');
        foreach (string item in items)
        {
            if(AllStoreItems.Contains(item))
            {
                countMatches++;
            }
        }
        
        return countMatches;
    }
    
    public void ShowFeaturedApp ()
    {
        // _adNetworks is assigned in OnLevelStarted, and both of these methods forward to it.
        _adNetworks.ShowFeaturedApp();
    }

    public void ShowOfferwall()
    {
        _adNetworks.ShowOfferwall();
    }

    void EnableFreeLevelPacks()
    {
        // Retail builds off Android leave the list unchanged.
        if (Globals.isRetailBuild && Application.platform != RuntimePlatform.Android)
        {
            return;
        }

        // Missing packs are prepended, so they come first. For example, "invincible1" becomes
        // "levelpack3,levelpackcharlie,levelpackharvey,invincible1".
        if (!availableItems.Contains("levelpackharvey"))
        {
            availableItems = "levelpackharvey," + availableItems;
        }
        
        if (!availableItems.Contains("levelpackcharlie"))
        {
            availableItems = "levelpackcharlie," + availableItems;
        }

        if (!availableItems.Contains("levelpack3"))
        {
            availableItems = "levelpack3," + availableItems;
        }
    }
    
    public void ScrollToLevelLabel(float delay)
    {
        // Invoke calls the method by name after delay seconds.
        Invoke("_ScrollToLevelLabel", delay);
    }
    
    void _ScrollToLevelLabel()
    {
        // The panel is reset, then moved by the negated header y minus 50. A header at local y
        // -400 gives a move of (0, 350, 0). Nothing moves while the header is inactive, e.g. when
        // no level pack was added.
        if (levelSlotsHeader.active)
        {
            Vector3 newPosition = Vector3.zero;
            newPosition.y = -levelSlotsHeader.transform.localPosition.y - 50;
            
            UIDraggablePanel pannel = scrollablePanel.GetComponent<UIDraggablePanel>();
            if (pannel != null)
            {
                pannel.ResetPosition();
                pannel.MoveRelative(newPosition);
            }
        }
    }
    
    public void ScrollToCurrencyLabel(float delay)
    {
        Invoke("_ScrollToCurrencyLabel", delay);
    }
    
    void _ScrollToCurrencyLabel()
    {
        // Uses the same offset rule as _ScrollToLevelLabel, applied to the currency header; it
        // does nothing when no currency item was added.
        if (currencySlotsHeader.active)
        {
            Vector3 newPosition = Vector3.zero;
            newPosition.y = -currencySlotsHeader.transform.localPosition.y - 50;
            
            UIDraggablePanel pannel = scrollablePanel.GetComponent<UIDraggablePanel>();
            if (pannel != null)
            {
                pannel.ResetPosition();
                pannel.MoveRelative(newPosition);
            }
        }
    }
    
    public void ScrollToPowerupsLabel(float delay)
    {
        Invoke("_ScrollToPowerupsLabel", delay);
    }
    
    void _ScrollToPowerupsLabel()
    {
        // Uses the same offset rule for the powerup header; it does nothing when no powerup was
        // added.
        if (powerupSlotsHeader.active)
        {
            Vector3 newPosition = Vector3.zero;
            newPosition.y = -powerupSlotsHeader.transform.localPosition.y - 50;
            
            UIDraggablePanel pannel = scrollablePanel.GetComponent<UIDraggablePanel>();
            if (pannel != null)
            {
                pannel.ResetPosition();
                pannel.MoveRelative(newPosition);
            }
        }
    }
}
