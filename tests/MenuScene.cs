/*
 * Builds the main menu scene in code and returns a Menu holding the pieces the tests check. Build
 * first makes the camera, scene manager, inventory and achievement managers, ad and other service
 * managers and a PlayerInfo, then each menu part through its own helper. Order matters where parts
 * are wired together: the popup, dressing room and level page are made before the scene manager,
 * store and districts that point at them. Buttons come from Scenes.Button, given a target object
 * and the method name a click is meant to reach.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>The main menu scene's objects as the tests reach them.</summary>
public sealed class Menu
{
    /// <summary>
    /// Every field is set by Build; config comes through Options' out parameter, and powerupSlots
    /// is the store's own array.
    /// </summary>
    public SceneManager sceneManager;
    public PopupDialog popup;
    public StoreManager store;
    public StoreItemDisplayHelper[] powerupSlots;
    public ZombieDressUp dressing;
    public GameObject[] dressingModels, dressingSlots;
    public DistrictInfo[] districts;
    public LevelLoadManager levelPage;
    public DistrictLoadManager districtSelect;
    public GameObject storeRoot, options, config, moreGames;
}

/// <summary>Builds the main menu as its scene file holds it: managers, popup, district select and
/// level page, store, dressing room, options dialog and the more-games panel.</summary>
public static class MenuScene
{
    public static Menu Build(Prefabs prefabs)
    {
        var m = new Menu();
        Scenes.MainCamera();
        m.sceneManager = Scenes.SceneManagerObject(prefabs);
        Scenes.InventoryOnce(prefabs);
        // Calling this on every build keeps a menu rebuilt by StartScene from adding a second
        // achievement manager.
        AchievementsOnce();
        new GameObject("AdNetworks").AddComponent<AdNetworkPluginManager>();
        new GameObject("Flurry").AddComponent<FlurryManager>();
        PlayerInfo info = new GameObject("PlayerInfo").AddComponent<PlayerInfo>();
        info.DailyBonus = 10;
        info.CumulativeMultiplier = 0.5f;
        info.SecretLargeBonus = 100;
        info.DaysToLargeBonus = 4;
        m.popup = Popup();
        // The scene manager gets this popup, so menu messages such as the store's funds warning
        // appear in menu.popup.
        m.sceneManager.popupDialog = m.popup;
        // The dressing room is made before the store because Store puts it in zombieDressStore.
        m.dressing = DressingRoom(prefabs, m);
        m.store = Store(prefabs, m);
        // The level page is made before district select because each DistrictInfo keeps it as
        // levelSlots.
        m.levelPage = LevelPage();
        m.districtSelect = DistrictSelect(m);
        m.options = Options(out m.config);
        m.moreGames = MoreGames();
        return m;
    }

    /// <summary>The achievement manager keeps itself across loads, so only the first scene of a run makes it.</summary>
    public static void AchievementsOnce()
    {
        // FindObjectOfType also sees a manager kept from an earlier scene, and then no second one
        // is added.
        if (Object.FindObjectOfType(typeof(AchievementManager)) != null) return;
        new GameObject("Achievements").AddComponent<AchievementManager>();
    }

    private static PopupDialog Popup()
    {
        var go = new GameObject("PopupDialog");
        PopupDialog popup = go.AddComponent<PopupDialog>();
        // The popup's clips live on the PopupAnim child, not on the popup root.
        popup.animRoot = Scenes.Child(go, "PopupAnim", Vector3.zero);
        Scenes.Clips(popup.animRoot, 0.5f, "Popup_default", "Popup_in");
        popup.textLabel = Scenes.Widget<UILabel>(go, "PopupText");
        // OK and Cancel send OnClickedOk and OnClickedCancel to the popup root; their objects are
        // named PopupOk and PopupCancel.
        popup.okButton = Scenes.Button(go, "PopupOk", go, "OnClickedOk").gameObject;
        popup.okLabel = Scenes.Widget<UILabel>(popup.okButton, "OkLabel");
        popup.cancelButton = Scenes.Button(go, "PopupCancel", go, "OnClickedCancel").gameObject;
        popup.cancelLabel = Scenes.Widget<UILabel>(popup.cancelButton, "CancelLabel");
        return popup;
    }

    /// <summary>
    /// Derives description and sprite names from key and id: Item("hat_crown", "KEY_ITEM_CROWN",
    /// ...) gets description KEY_ITEM_CROWN_DESC and sprite hat_crown_icon.
    /// </summary>
    private static StoreManager.StoreItem Item(string id, string key, StoreManager.itemTypeEnum type, int cost, int count)
    {
        return new StoreManager.StoreItem
        {
            purchaseID = id, itemName = key, description = key + "_DESC", displaySprite = id + "_icon", type = type, cost = cost, count = count
        };
    }

    /// <summary>
    /// Builds one store row with every widget StoreItemDisplayHelper fills; its Buy child holds a
    /// label and a button that sends BuyStoreItem to the store root.
    /// </summary>
    private static StoreItemDisplayHelper Slot(GameObject table, string name, GameObject storeObject)
    {
        GameObject go = Scenes.Child(table, name, Vector3.zero);
        StoreItemDisplayHelper slot = go.AddComponent<StoreItemDisplayHelper>();
        slot.title = Scenes.Widget<UILabel>(go, "Title");
        // This y scale of 80 equals the 80-unit step MenuTests expects between visible powerup
        // rows.
        slot.title.transform.localScale = new Vector3(1, 80, 1);
        slot.description = Scenes.Widget<UILabel>(go, "Description");
        slot.icon = Scenes.Widget<UISprite>(go, "Icon");
        slot.cost = Scenes.Widget<UILabel>(go, "Cost");
        slot.costicon = Scenes.Widget<UISprite>(go, "CostIcon");
        slot.banner = Scenes.Widget<UILabel>(go, "Banner");
        slot.bannerSprite = Scenes.Widget<UISprite>(go, "BannerSprite");
        slot.counterRoot = Scenes.Child(go, "CounterRoot", Vector3.zero);
        slot.counter = Scenes.Widget<UILabel>(slot.counterRoot, "Counter");
        GameObject buy = Scenes.Child(go, "Buy", Vector3.zero);
        slot.buy = buy.AddComponent<UILabel>();
        Scenes.Button(buy, "BuyButton", storeObject, "BuyStoreItem");
        return slot;
    }

    private static StoreManager Store(Prefabs prefabs, Menu m)
    {
        m.storeRoot = new GameObject("StoreRoot");
        // Store_in is both the clip on the root and the animation the StoreButton's AnimateOnClick
        // plays on it.
        Scenes.Clips(m.storeRoot, 0.5f, "Store_in");
        AnimateOnClick open = Scenes.Widget<AnimateOnClick>(new GameObject("StoreButton"), "Store_Btn_bgrd");
        open.target = m.storeRoot;
        open.animation = "Store_in";
        StoreManager store = m.storeRoot.AddComponent<StoreManager>();
        // Three powerups for the three powerup rows, one level pack that district 3 names by
        // purchaseID, and two currency items; the last argument is the count, so buying
        // invincible1 records invincible1:1.
        store.storeItems = new[]
        {
            Item("invincible1", "KEY_ITEM_INVINCIBLE", StoreManager.itemTypeEnum.powerup, 100, 1),
            Item("hat_PartyHat", "KEY_ITEM_PARTYHAT", StoreManager.itemTypeEnum.powerup, 50, 0),
            Item("hat_crown", "KEY_ITEM_CROWN", StoreManager.itemTypeEnum.powerup, 80, 0),
            Item("levelpack1", "KEY_DOWNLOADFREELEVELPACK", StoreManager.itemTypeEnum.level, 99, 0),
            Item("realcurrency1", "KEY_BUY", StoreManager.itemTypeEnum.currency, 199, 500),
            Item("tapjoy", "KEY_FREE", StoreManager.itemTypeEnum.currency, 0, 0),
        };
        // The chained assignment gives all three store sounds the same clip.
        store.purchaseSuccess = store.purchaseFail = store.normalClick = prefabs.sound;
        store.displayCoins = Scenes.Widget<UILabel>(m.storeRoot, "Coins");
        store.buttonEarnBrains = Scenes.Child(m.storeRoot, "EarnBrains", Vector3.zero);
        store.groupBrainsCounter = Scenes.Child(m.storeRoot, "BrainsCounter", Vector3.zero);
        store.zombieDressStore = m.dressing;
        // The scroll panel starts at y 100; MenuTests computes the scroll target from this and the
        // powerup header's local y.
        store.scrollablePanel = Scenes.Child(m.storeRoot, "ScrollPanel", new Vector3(0, 100, 0));
        store.scrollablePanel.AddComponent<UIDraggablePanel>();
        // Rows sit under a UITable; MenuTests expects the space of a hidden row to close up.
        GameObject table = Scenes.Child(store.scrollablePanel, "Table", Vector3.zero);
        table.AddComponent<UITable>();
        store.powerupSlotsHeader = Scenes.Widget<UISprite>(table, "PowerupHeader").gameObject;
        store.powerupSlotsHeader.transform.localScale = new Vector3(1, 40, 1);
        store.powerupSlots = new[] { Slot(table, "Powerup1", m.storeRoot), Slot(table, "Powerup2", m.storeRoot), Slot(table, "Powerup3", m.storeRoot) };
        store.levelSlotsHeader = Scenes.Widget<UISprite>(table, "LevelHeader").gameObject;
        store.levelSlots = new[] { Slot(table, "LevelPack1", m.storeRoot) };
        store.currencySlotsHeader = Scenes.Widget<UISprite>(table, "CurrencyHeader").gameObject;
        store.currencySlotsHeaderLabel = store.currencySlotsHeader.AddComponent<UILabel>();
        store.currencySlots = new[] { Slot(table, "Currency1", m.storeRoot) };
        // Menu shares the same array, so tests reach the rows without going through the store.
        m.powerupSlots = store.powerupSlots;
        return store;
    }

    private static ZombieDressUp DressingRoom(Prefabs prefabs, Menu m)
    {
        var root = new GameObject("DressingRoom");
        ZombieDressUp dressing = root.AddComponent<ZombieDressUp>();
        dressing.leftArrow = Scenes.Button(root, "LeftArrow", root, "PreviousZombie").gameObject;
        dressing.rightArrow = Scenes.Button(root, "RightArrow", root, "NextZombie").gameObject;
        Scenes.Button(root, "Back", root, "BackOutOfDressingRoom");
        dressing.itemHeader = Scenes.Widget<UILabel>(root, "ItemHeader");
        dressing.itemDescription = Scenes.Widget<UILabel>(root, "ItemDescription");
        dressing.storeGrid = Scenes.Widget<UIGrid>(root, "Grid");
        // vanityItems is the hat list in prefab order; MenuTests treats slot 0 as no hat and slot
        // 2, like hats[2], as the crown.
        dressing.vanityItems = prefabs.hats.ToArray();
        m.dressingSlots = new GameObject[4];
        // Four slots, each tagged DressingSlot and given Background, Checkbox, Highlight and
        // ItemSprite children for its DressingSlotHelper.
        for (int i = 0; i < 4; i++)
        {
            GameObject slot = Scenes.Child(dressing.storeGrid.gameObject, "DressingSlot" + i, Vector3.zero);
            slot.tag = "DressingSlot";
            DressingSlotHelper helper = slot.AddComponent<DressingSlotHelper>();
            helper.Background = Scenes.Child(slot, "Background", Vector3.zero);
            helper.Checkbox = Scenes.Child(slot, "Checkbox", Vector3.zero);
            helper.Highlight = Scenes.Child(slot, "Highlight", Vector3.zero);
            helper.ItemSprite = Scenes.Widget<UISprite>(slot, "ItemSprite").gameObject;
            m.dressingSlots[i] = slot;
        }
        // Two display models, creeper then chunker; zombiesEnabled has one flag for each.
        m.dressingModels = new[] { Model(prefabs.creeper, "DressCreeper"), Model(prefabs.chunker, "DressChunker") };
        dressing.zombieModels = m.dressingModels;
        dressing.zombiesEnabled = new bool[2];
        return dressing;
    }

    private static GameObject Model(GameObject prefab, string name)
    {
        // Display models are placed at z = -30 and untagged, so they do not keep the prefab's tag.
        var model = (GameObject)Object.Instantiate(prefab, new Vector3(0, 0, -30), Quaternion.identity);
        model.name = name;
        model.tag = "Untagged";
        return model;
    }

    private static LevelLoadManager LevelPage()
    {
        var go = new GameObject("LevelPage");
        LevelLoadManager page = go.AddComponent<LevelLoadManager>();
        page.header = Scenes.Widget<UILabel>(go, "PageHeader");
        page.brainsCounter = Scenes.Widget<UILabel>(go, "PageBrains");
        page.unlockText = Scenes.Child(go, "UnlockText", Vector3.zero);
        // One slot per level of a district, named slot1 upward, each with three brain icons and a
        // level-number label that the tests find by name.
        page.slots = new GameObject[SceneManager.levelsPerDistrict];
        for (int i = 0; i < page.slots.Length; i++)
        {
            GameObject slot = Scenes.Child(go, "slot" + (i + 1), Vector3.zero);
            slot.AddComponent<LevelSlotHelper>();
            foreach (string brain in new[] { "slot_brain01", "slot_brain02", "slot_brain03" }) Scenes.Child(slot, brain, Vector3.zero);
            Scenes.Widget<UILabel>(slot, "Text_LevelNumber");
            page.slots[i] = slot;
        }
        return page;
    }

    private static DistrictLoadManager DistrictSelect(Menu m)
    {
        var root = new GameObject("DistrictSelect");
        DistrictLoadManager select = root.AddComponent<DistrictLoadManager>();
        select.totalAllBrains = Scenes.Widget<UILabel>(root, "TotalBrains");
        select.BrainsCountTotalGroup = Scenes.Child(root, "TotalGroup", Vector3.zero);
        select.districtGrid = Scenes.Child(root, "DistrictGrid", Vector3.zero);
        // The Play button sits under a separate MainButtons object and sends SetupDistrictSelect
        // to this root.
        Scenes.Button(new GameObject("MainButtons"), "PlayButton_bgrd", root, "SetupDistrictSelect");
        m.districts = new DistrictInfo[3];
        // District numbers run 1 to 3 and are stored at index d - 1; only district 3 gets a
        // purchase id, levelpack1, matching the store's level pack.
        for (int d = 1; d <= 3; d++)
        {
            GameObject go = Scenes.Child(select.districtGrid, "District" + d, Vector3.zero);
            Scenes.Clips(go, 0.5f, "district_open", "district_unlock");
            DistrictInfo district = go.AddComponent<DistrictInfo>();
            district.District = d;
            district.levelSlots = m.levelPage;
            district.inAppPurchaseID = d == 3 ? "levelpack1" : string.Empty;
            district.brainCounter = Scenes.Widget<UILabel>(go, "Brains");
            district.districtLabel = Scenes.Widget<UILabel>(go, "Label");
            district.lockChains = Scenes.Widget<UISprite>(go, "Chains");
            district.lockIcon = Scenes.Widget<UISprite>(go, "Lock");
            district.downloadingLabel = Scenes.Widget<UILabel>(go, "Downloading");
            // Select sends SelectDistrict and, through AnimateOnClick with testConditional on,
            // plays district_open on the district; MenuTests expects no animation while the
            // district is locked.
            AnimateOnClick open = Scenes.Button(go, "Select", go, "SelectDistrict").gameObject.AddComponent<AnimateOnClick>();
            open.target = go;
            open.animation = "district_open";
            open.testConditional = true;
            open.conditionalTarget = go;
            m.districts[d - 1] = district;
        }
        // These are the same three district objects as m.districts, in the same order.
        select.slots = new[] { m.districts[0].gameObject, m.districts[1].gameObject, m.districts[2].gameObject };
        return select;
    }

    private static GameObject Options(out GameObject config)
    {
        var root = new GameObject("MainMenuOptions");
        Scenes.Clips(root, 0.5f, "Social_Open", "Social_Close");
        root.AddComponent<MainMenuOptions>().soundIcon = Scenes.Widget<UISprite>(root, "SoundIcon");
        // Button names drop Clicked from the method name: OptionsClicked gives OptionsButton,
        // while ToggleSoundVolume has no Clicked and gives ToggleSoundVolumeButton.
        foreach (string clicked in new[] { "OptionsClicked", "ToggleSoundVolume", "SocialClicked", "FacebookClicked", "TwitterClicked", "YouTubeClicked" })
        {
            Scenes.Button(root, clicked.Replace("Clicked", string.Empty) + "Button", root, clicked);
        }
        // The config dialog is handed back through out, so Build can store it in Menu.config next
        // to the options root.
        config = new GameObject("ConfigDialog");
        Scenes.Clips(config, 0.5f, "Config_in", "Config_out", "Config_default");
        ConfigDialog dialog = config.AddComponent<ConfigDialog>();
        // These clip names match the ones Clips added just above.
        dialog.animIn = "Config_in";
        dialog.animOut = "Config_out";
        dialog.animDefault = "Config_default";
        dialog.fullscreenCheckbox = Scenes.Widget<UISprite>(config, "FullscreenBox");
        dialog.sfxCheckbox = Scenes.Widget<UISprite>(config, "SfxBox");
        // The overlay background sits under its own ConfigOverlayRoot, outside the dialog.
        dialog.overlayBackground = Scenes.Widget<UISprite>(new GameObject("ConfigOverlayRoot"), "ConfigOverlay");
        dialog.fullscreenOn = "fullscreen_on";
        dialog.fullscreenOff = "fullscreen_off";
        dialog.sfxOn = "sfx_on";
        dialog.sfxOff = "sfx_off";
        Scenes.Button(config, "ConfigSound", config, "ToggleSound");
        Scenes.Button(config, "ConfigFullscreen", config, "ToggleFullscreen");
        Scenes.Button(config, "ConfigClose", config, "Hide");
        return root;
    }

    private static GameObject MoreGames()
    {
        var root = new GameObject("MoreGames");
        MoreLORVEVIKGames more = root.AddComponent<MoreLORVEVIKGames>();
        more.thumbDisplayObjects = new[] { Scenes.Child(root, "Thumb", Vector3.zero) };
        more.moreGamesCountLabel = Scenes.Widget<UILabel>(root, "Count");
        more.delayedLoad = 0.5f;
        var panels = new List<GameInfoPanel>();
        // Two info panels, each clickable and sending SingleGameInfoClicked to the root, each with
        // a fresh material for its icon texture.
        for (int i = 0; i < 2; i++)
        {
            GameInfoPanel panel = Scenes.Widget<GameInfoPanel>(root, "GameInfo" + i);
            panel.icon = Scenes.Widget<UITexture>(panel.gameObject, "Icon");
            panel.icon.material = Scenes.NewMaterial("icon");
            panel.title = Scenes.Widget<UILabel>(panel.gameObject, "Title");
            panel.description = Scenes.Widget<UILabel>(panel.gameObject, "Description");
            UIButtonMessage click = panel.gameObject.AddComponent<UIButtonMessage>();
            click.target = root;
            click.functionName = "SingleGameInfoClicked";
            panels.Add(panel);
        }
        more.gameInfoDisplay = panels.ToArray();
        Scenes.Button(root, "MoreGamesButton", root, "MoreGamesClicked");
        return root;
    }
}
