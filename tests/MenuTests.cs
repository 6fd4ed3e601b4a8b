/*
 * Tests the main menu built by MenuScene, held in the menu field. Tests change prefs in
 * PrefManager, and StartScene on the main menu rebuilds it so the new values show. They then click
 * buttons found by name or held in Menu and assert on labels, slot state and saved values. Scene
 * changes are followed through EngineHost.StepUntil and the LevelsStarted counter, and scenes
 * reached later are made available with EngineHost.RegisterScene.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 14-17: district select, level page and loading, store, dressing room.</summary>
public class MenuTests : GameTest
{
    /// <summary>
    /// Store rows keep their button at Buy/BuyButton, as MenuScene.Slot makes it.
    /// </summary>
    private static void BuyButton(StoreItemDisplayHelper slot) { Click(slot.transform.Find("Buy/BuyButton").gameObject); }

    /// <summary>
    /// Spreads total brains over a district's 10 saved entries starting at index (district - 1) *
    /// 10: each gets total / 10, and the first total % 10 get one more. For 19 in district 1,
    /// entries 0 to 8 get 2 and entry 9 gets 1.
    /// </summary>
    private static void SetDistrictBrains(int district, int total)
    {
        int[] brains = PrefManager.getInstance().levelBrainsCollected;
        for (int i = 0; i < 10; i++) brains[(district - 1) * 10 + i] = total / 10 + (i < total % 10 ? 1 : 0);
    }

    [Fact]
    public void DistrictsUnlockWithTwentyBrainsInTheOneBefore()
    {
        // Fresh progress: the total reads 0/90 and only district 1 is without chains.
        LoadMenu();
        Click("PlayButton_bgrd");
        Assert.Equal("0/90", menu.districtSelect.totalAllBrains.text);
        Assert.Equal("DISTRICT_02", menu.districts[1].districtLabel.text);
        Assert.False(menu.districts[0].lockChains.enabled);
        Assert.True(menu.districts[1].lockChains.enabled);

        // With 19 brains in district 1, district 2 stays locked: Select shows the minimum-brains
        // popup and starts no animation.
        SetDistrictBrains(1, 19);
        StartScene(SceneManager.MainMenuName);
        Click(menu.districts[1].transform.Find("Select").gameObject);
        EngineHost.Step();
        Assert.True(menu.districts[1].Locked);
        Assert.Equal(Language.Get("KEY_DISTRICT_MINBRAINS"), menu.popup.textLabel.text);
        Assert.False(menu.districts[1].animation.isPlaying);

        // At 20 the total and district 1 counters read 20/90 and 20/30, district 2 opens onto the
        // District 2 level page, and district 3 stays chained.
        SetDistrictBrains(1, 20);
        StartScene(SceneManager.MainMenuName);
        Click("PlayButton_bgrd");
        Assert.Equal("20/90", menu.districtSelect.totalAllBrains.text);
        Assert.Equal("20/30", menu.districts[0].brainCounter.text);
        Assert.False(menu.districts[1].lockChains.enabled);
        Assert.True(menu.districts[2].lockChains.enabled);
        Click(menu.districts[1].transform.Find("Select").gameObject);
        EngineHost.Step();
        Assert.Equal("District 2", menu.levelPage.header.text);
        Assert.True(menu.districts[1].animation.IsPlaying("district_open"));
    }

    [Fact]
    public void ADistrictsLastLevelGoesBackToDistrictSelect()
    {
        LoadLevel(null, "Level10");
        EngineHost.RegisterScene(SceneManager.MainMenuName, () => menu = MenuScene.Build(prefabs));
        // Index 4 of the saved brains counts toward the total, so the menu reached after Next
        // shows 3/90.
        PrefManager.getInstance().levelBrainsCollected[4] = 3;
        PauseMenu.getInstance().ShowWonGame();
        Click("Pause_button_next");
        // Waiting for both the menu name and LevelsStarted == 2 ensures the menu build has run,
        // not only that the name changed.
        Assert.True(EngineHost.StepUntil(() => Application.loadedLevelName == SceneManager.MainMenuName && LevelsStarted == 2, 120));
        Assert.False(PrefManager.getInstance().gotoDistSelect);
        Assert.Equal(0, PrefManager.getInstance().continuousLevels);
        Assert.Equal("3/90", menu.districtSelect.totalAllBrains.text);
    }

    [Fact]
    public void TheLevelPageShowsProgressAndASlotClickLoadsItsLevel()
    {
        LoadMenu();
        EngineHost.RegisterScene("Level13", () => Scenes.BuildLevel(prefabs, null));
        PrefManager prefs = PrefManager.getInstance();
        // Unlocks district 2, then marks level index 12 complete with two brains; SetupStage(2)
        // shows it as slot index 2, labelled 2-3, targeting Level13, with two of three brain icons
        // on.
        SetDistrictBrains(1, 20);
        prefs.levelComplete[12] = true;
        prefs.levelBrainsCollected[12] = 2;
        menu.levelPage.SetupStage(2);

        Assert.Equal("District 2", menu.levelPage.header.text);
        Assert.Equal("2/30", menu.levelPage.brainsCounter.text);
        GameObject slot = menu.levelPage.slots[2];
        Assert.Equal("2-3", slot.transform.Find("Text_LevelNumber").GetComponent<UILabel>().text);
        Assert.Equal(new[] { true, true, false }, new[] { "slot_brain01", "slot_brain02", "slot_brain03" }.Select(b => slot.transform.Find(b).gameObject.activeSelf));
        Assert.Equal("Level13", slot.GetComponent<LevelSlotHelper>().targetScene);
        Assert.True(menu.levelPage.unlockText.activeSelf);

        Click(slot);
        // 0.7 s after the click the main menu is still loaded, so the level load comes later;
        // LevelsStarted reaching 2 shows Level13 started.
        EngineHost.StepSeconds(0.7f);
        Assert.Equal(SceneManager.MainMenuName, Application.loadedLevelName);
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 2, 60));
        Assert.Equal("Level13", PrefManager.currentLevel);

        // A LoadLevelOnClick made on the spot takes the game back to the main menu as the third
        // started scene.
        var button = new GameObject("LoadButton").AddComponent<LoadLevelOnClick>();
        button.targetScene = SceneManager.MainMenuName;
        Click(button.gameObject);
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 3, 60));
        Assert.Equal(SceneManager.MainMenuName, PrefManager.currentLevel);
    }

    [Fact]
    public void TheStoreSellsPowerUpsForCoins()
    {
        string bought = null;
        StoreManager.itemPurchaseSuccess += id => bought = id;
        LoadMenu();
        PrefManager prefs = PrefManager.getInstance();
        StoreItemDisplayHelper[] slots = menu.powerupSlots;
        Assert.Equal(new[] { "KEY_ITEM_INVINCIBLE", "KEY_ITEM_PARTYHAT", "KEY_ITEM_CROWN" }, slots.Select(s => s.title.text));
        Assert.Equal("100", slots[0].cost.text);
        Assert.False(menu.store.levelSlotsHeader.activeSelf);
        Assert.False(menu.store.currencySlotsHeader.activeSelf);
        Assert.False(menu.store.currencySlots[0].gameObject.activeSelf);

        // With no coins set, buying the 100-coin invincibility fires no success event and shows
        // the funds popup.
        BuyButton(slots[0]);
        Assert.Null(bought);
        Assert.Equal(Language.Get("KEY_NEEDMOREFUNDS_BFG"), menu.popup.textLabel.text);
        Click("PopupOk");

        // 150 coins less 100 leaves 50, shown on the store, and the row's counter shows the owned
        // count 1.
        prefs.playerCoins = 150;
        BuyButton(slots[0]);
        Assert.Equal("invincible1", bought);
        Assert.Equal(50, prefs.playerCoins);
        Assert.Equal("50", menu.store.displayCoins.text);
        Assert.Equal("invincible1:1", prefs.purchasedItems);
        Assert.True(slots[0].counterRoot.activeSelf);
        Assert.Equal("1", slots[0].counter.text);

        // The 50-coin party hat spends the rest; it is recorded with count 0 and its row hides, so
        // the crown row moves up by one 80-unit row.
        BuyButton(slots[1]);
        Assert.Equal(0, prefs.playerCoins);
        Assert.Equal("invincible1:1,hat_PartyHat:0", prefs.purchasedItems);
        Assert.False(slots[1].gameObject.activeSelf);
        Assert.Equal(slots[0].transform.localPosition.y - 80, slots[2].transform.localPosition.y);

        // From y 300, ScrollToPowerupsLabel(0.2f) moves the panel within 0.25 s to 100 minus the
        // header's local y minus 50.
        Transform panel = menu.store.scrollablePanel.transform;
        panel.localPosition = new Vector3(0, 300, 0);
        menu.store.ScrollToPowerupsLabel(0.2f);
        EngineHost.StepSeconds(0.25f);
        Assert.Equal(new Vector3(0, 100 - menu.store.powerupSlotsHeader.transform.localPosition.y - 50, 0), panel.localPosition);
    }

    [Fact]
    public void ADressingRoomHatIsSavedAndWornInTheNextLevel()
    {
        LoadMenu();
        PrefManager prefs = PrefManager.getInstance();
        GameObject creeperModel = menu.dressingModels[0];
        Assert.True(creeperModel.activeSelf);
        Assert.False(menu.dressingModels[1].activeSelf);
        Assert.False(menu.dressing.leftArrow.activeSelf);
        DressingSlotHelper noHatSlot = menu.dressingSlots[0].GetComponent<DressingSlotHelper>();
        DressingSlotHelper crownSlot = menu.dressingSlots[2].GetComponent<DressingSlotHelper>();
        Assert.True(noHatSlot.Highlight.activeSelf);
        Assert.False(menu.dressingSlots[1].GetComponent<DressingSlotHelper>().Highlight.activeSelf);
        Assert.Equal("hat_crown_off", crownSlot.ItemSprite.GetComponent<UISprite>().spriteName);

        // Clicking the unbought crown does not highlight it; after buying it for 80 coins its
        // sprite changes from hat_crown_off to hat_crown_on.
        Click(crownSlot.gameObject);
        Assert.False(crownSlot.Highlight.activeSelf);
        prefs.playerCoins = 80;
        BuyButton(menu.powerupSlots[2]);
        Assert.Equal("hat_crown_on", crownSlot.ItemSprite.GetComponent<UISprite>().spriteName);
        // The creeper offset is set on the prefab hat before equipping, so the attached clone's
        // local position must equal it.
        prefabs.hats[2].GetComponent<AttachObject>().offsets.Creeper.translate = new Vector3(0, 0.3f, 0);
        Click(crownSlot.gameObject);
        Assert.True(crownSlot.Highlight.activeSelf);
        Assert.False(noHatSlot.Highlight.activeSelf);
        Assert.Equal("Crown", menu.dressing.itemHeader.text);
        Assert.Equal("Creeper:hat_crown", prefs.equippedItems);
        Assert.Equal(new Vector3(0, 0.3f, 0), creeperModel.transform.Find("model/Bip01 Head/hat_crown(Clone)").localPosition);

        // Marking level index 10 complete makes the right arrow show after the rebuild; the test
        // then switches to the creeper model if another is shown.
        prefs.levelComplete[10] = true;
        StartScene(SceneManager.MainMenuName);
        Assert.True(menu.dressing.rightArrow.activeSelf);
        if (!menu.dressingModels[0].activeSelf) Click(menu.dressing.rightArrow);
        Assert.NotNull(menu.dressingModels[0].transform.Find("model/Bip01 Head/hat_crown(Clone)"));
        Assert.True(menu.dressingSlots[2].GetComponent<DressingSlotHelper>().Highlight.activeSelf);
        Click(menu.dressing.rightArrow);
        Assert.True(menu.dressingModels[1].activeSelf);
        Assert.False(menu.dressingModels[0].activeSelf);
        // Three Back clicks raise the saved DressingRoomCount to 3.
        for (int i = 0; i < 3; i++) Click("Back");
        Assert.Equal(3, SaveData.GetInt("DressingRoomCount"));

        GameObject creeper = null;
        LoadLevel(l => creeper = l.AddZombie(prefabs.creeper, Vector3.zero));
        AttachObject worn = creeper.transform.Find("model/Bip01 Head/hat_crown(Clone)").GetComponent<AttachObject>();

        // A hat set to detach is thrown off once.
        worn.Detach = true;
        // Velocity is read after one Step and must be unchanged after a second, by which time the
        // hat has no parent.
        EngineHost.Step();
        Vector3 thrown = worn.rigidbody.velocity;
        EngineHost.Step();
        Assert.Null(worn.transform.parent);
        Assert.Equal(thrown, worn.rigidbody.velocity);

        // A saved hat that no longer exists is skipped.
        prefs.equippedItems = "Creeper:hat_gone";
        // StartScene reruns the build callback, so creeper is the new zombie, and its head bone
        // must end with no children at all.
        StartScene("Level01");
        Assert.Equal(0, creeper.transform.Find("model/Bip01 Head").childCount);
        Assert.Equal("HUD_invincizombie_button_none", GameObject.Find("invulnerable_button").GetComponent<UISprite>().spriteName);
    }
}
