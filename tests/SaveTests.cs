/*
 * Checks that progress survives restarts. It covers what PrefManager, PlayerPrefsX and SaveData
 * write to the encrypted save file and how defaults, older saves and a quit during loading are
 * handled. It also checks how achievements are granted per user and stored, and how the string
 * table picks and saves its language. QuitAndRelaunch and Relaunch restart the game over the same
 * saved files, so assertions made after them read what was persisted rather than what was still in
 * memory.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>Jobs 13, 18 and 19: saved progress, achievements, localized strings.</summary>
public class SaveTests : GameTest
{
    /// <summary>
    /// Set by the populate callback each time a level is built, so they always point at the newest
    /// level's actors.
    /// </summary>
    private GameObject _zombie, _human;

    [Fact]
    public void DefaultsAreWrittenOnFirstLaunchAndProgressIsReadBackOnTheNext()
    {
        LoadLevel(null);
        // The key must not appear in the raw file; only after decrypting and parsing the JSON can
        // its value be read.
        string save = File.ReadAllText(SavedFile("save.bin"));
        Assert.DoesNotContain("defaultPrefsSet", save);
        Hashtable saved = EncryptedData.Decrypt(save).hashtableFromJson();
        Assert.Equal(1, saved.getInt("defaultPrefsSet"));
        // The stored store items differ from the default text, yet PlayerPrefsX with the flag true
        // reads back the default, so that value is held on disk in another form than its plain
        // text.
        Assert.NotEqual(StoreManager.DefaultStoreItems, saved.getString("storeOfferItems"));
        Assert.Equal(StoreManager.DefaultStoreItems, PlayerPrefsX.GetString("storeOfferItems", true));
        Assert.Equal(SceneManager.numLevels, PlayerPrefsX.GetBoolArray("levelComplete", true).Length);
        Assert.Equal(Globals.saveVersion, PlayerPrefsX.GetInt("prefsSaveVersion", true));
        Assert.NotNull(File.ReadAllText(SavedFile("config.ini")).hashtableFromJson());

        PrefManager prefs = PrefManager.getInstance();
        // Changed progress and a SaveData float must come back unchanged after a quit and
        // relaunch.
        prefs.playerCoins = 42;
        prefs.levelComplete[3] = true;
        prefs.purchasedItems = "invincible1:2";
        prefs.achievements = "default:eat20,";
        SaveData.SetFloat("volume", 0.5f);
        QuitAndRelaunch();
        LoadLevel(null);
        prefs = PrefManager.getInstance();
        Assert.Equal(42, prefs.playerCoins);
        Assert.True(prefs.levelComplete[3]);
        Assert.Equal("invincible1:2", prefs.purchasedItems);
        Assert.Equal(Globals.saveVersion, prefs.prefsSaveVersion);
        Assert.Equal(0.5f, SaveData.GetFloat("volume"));

        // Quitting while the progress is still being read keeps the saved progress.
        QuitAndRelaunch();
        // The level is loaded without LoadLevel's wait, and the loop stops as soon as PrefManager
        // has filled retailBrainsCollected. The next quit therefore happens while progress is
        // still being read, and the achievements saved earlier must survive it.
        EngineHost.RegisterScene("Level01", () => Scenes.BuildLevel(prefabs, null));
        EngineHost.LoadScene("Level01");
        PrefManager loading = (PrefManager)Object.FindObjectOfType(typeof(PrefManager));
        Assert.True(EngineHost.StepUntil(() => loading.retailBrainsCollected != null, 20));
        QuitAndRelaunch();
        LoadLevel(null);
        Assert.Equal("default:eat20,", PrefManager.getInstance().achievements);
    }

    [Fact]
    public void ProgressIsWrittenWhenTheGameGoesToTheBackground()
    {
        Load(SceneManager.MainMenuName, () => MenuScene.Build(prefabs));
        PrefManager.getInstance().playerCoins = 77;
        // After the app is sent to the background and relaunched, the raw stored coin count must
        // read 77.
        EngineHost.PauseApplication(true);
        Relaunch();
        Assert.Equal(77, PlayerPrefsX.GetInt("playerCoins", true));
    }

    [Fact]
    public void AnOlderSaveWithFewerLevelsGrowsToTheLevelCount()
    {
        // Writes a save with three-level arrays. After relaunch the arrays must have numLevels
        // entries, keep the old values and pad with false or 0, while retailBrainsCollected, never
        // written here, is created at full length.
        PlayerPrefsX.SetBool("defaultPrefsSet", true);
        PlayerPrefsX.SetBoolArray("levelComplete", new[] { true, false, true }, true);
        PlayerPrefsX.SetIntArray("levelBrainsCollected", new[] { 3, 0, 2 }, true);
        PlayerPrefsX.SetString("purchasedItems", string.Empty, true);
        SaveData.SaveToDisk();
        Relaunch();
        LoadLevel(null);
        PrefManager prefs = PrefManager.getInstance();
        Assert.Equal(SceneManager.numLevels, prefs.levelComplete.Length);
        Assert.True(prefs.levelComplete[2]);
        Assert.False(prefs.levelComplete[29]);
        Assert.Equal(new[] { 3, 0, 2, 0 }, new[] { prefs.levelBrainsCollected[0], prefs.levelBrainsCollected[1], prefs.levelBrainsCollected[2], prefs.levelBrainsCollected[3] });
        Assert.Equal(SceneManager.numLevels, prefs.retailBrainsCollected.Length);
        Assert.Equal(string.Empty, prefs.purchasedItems);
    }

    [Fact]
    public void AchievementsAreEarnedOncePerUserAndKeptInTheSave()
    {
        var earned = new List<string>();
        // AchievementEarned is static, and each earned name is appended in order, so duplicates
        // would show.
        AchievementManager.AchievementEarned += earned.Add;
        System.Action<Level> populate = l =>
        {
            MenuScene.AchievementsOnce();
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0));
            _human = l.AddHuman(Human.WeaponType.Unarmed, new Vector3(6, 0, 0));
        };
        LoadLevel(populate);
        PrefManager prefs = PrefManager.getInstance();
        // Brains on the first ten levels let finishing this level also earn completedistrict1.
        for (int i = 0; i < 10; i++) prefs.levelBrainsCollected[i] = 2;
        // Three taps earn headbonker1, and only once.
        Tap(_zombie);
        Tap(_zombie);
        Tap(_zombie);
        Assert.Equal(new[] { "headbonker1" }, earned);

        // Eating the human ends the level, which pauses play. The saved string lists user:name
        // entries in the order earned, each ending with a comma.
        Scenes.Drag(_zombie, _human.transform.position);
        Assert.True(EngineHost.StepUntil(() => PauseMenu.isPaused, 300));
        Assert.Equal(new[] { "headbonker1", "humaneaten1", "completedistrict1" }, earned);
        Assert.Equal("default:headbonker1,default:humaneaten1,default:completedistrict1,", prefs.achievements);

        // Level, menu, level: the run holds one manager, which counts each event once.
        LoadMenu();
        StartScene("Level01");
        Tap(_zombie);
        Assert.Equal(3, SaveData.GetInt("TotalBonks"));
        Scenes.Drag(_zombie, _human.transform.position);
        Assert.True(EngineHost.StepUntil(() => PauseMenu.isPaused, 300));
        // One eaten human in each of the two level runs gives a TotalConverted of 2.
        Assert.Equal(2, SaveData.GetInt("TotalConverted"));

        // After a restart the default user already holds headbonker1, so a tap earns nothing.
        QuitAndRelaunch();
        earned.Clear();
        LoadLevel(populate);
        Tap(_zombie);
        Assert.Empty(earned);
        // A new user ID earns headbonker1 again; in its saved entry the space and the exclamation
        // mark are gone.
        AchievementManager.SetUserID("Ali ce!");
        try
        {
            Tap(_zombie);
            Tap(_zombie);
            Assert.Equal(new[] { "headbonker1" }, earned);
            Assert.EndsWith("Alice:headbonker1,", PrefManager.getInstance().achievements);
        }
        finally
        {
            // Restores the default ID even when an assertion fails, so the idle check below and
            // later tests run under the default user.
            AchievementManager.SetUserID("default");
        }
        // Three minutes of a level with no human eaten earns sitidle1.
        EngineHost.StepSeconds(181f);
        Assert.Equal(new[] { "headbonker1", "sitidle1" }, earned);
    }

    [Fact]
    public void TheStringTableComesFromResourcesAndKeepsTheChosenLanguage()
    {
        int changes = 0;
        // onLanguageChanged is static and counted from before the table loads.
        StringTable.onLanguageChanged += () => changes++;
        LoadLevel(null);
        StringTable table = StringTable.GetInstance();
        Assert.NotNull(table);
        Assert.Equal("en", table.currentLanguage);
        Assert.Equal(new[] { "en" }, table.availableLanguages);
        // An unknown key comes back unchanged from Get and is reported absent, and GetEntry
        // returns null for the long unknown key.
        Assert.Equal("District 1", Language.Get("DISTRICT_01"));
        Assert.Equal("Paused", StringTable.Get("PAUSE_HEADING"));
        Assert.Equal("NO_SUCH_KEY", Language.Get("NO_SUCH_KEY"));
        Assert.False(Language.KeyExists("NO_SUCH_KEY"));
        Assert.Null(Language.GetEntry("KEY_THAT_IS_LONGER_THAN_THIRTY_TWO_CHARACTERS"));
        // Creating and destroying a second StringTable must leave lookups through the first one
        // working.
        Object.Destroy(new GameObject("StringTable").AddComponent<StringTable>().gameObject);
        EngineHost.Step();
        Assert.Equal("District 1", Language.Get("DISTRICT_01"));

        // There is no fr in the table, so only the switch to en succeeds, and that choice is saved
        // under language.
        Assert.False(table.SetActiveLanguage("fr"));
        Assert.True(table.SetActiveLanguage("en"));
        Assert.Equal(2, changes);
        Assert.Equal("en", SaveData.GetString("language"));
        QuitAndRelaunch();
        // A saved language that does not exist is kept as the default language, while the current
        // one falls back to en.
        SaveData.SetString("language", "xx");
        LoadLevel(null);
        Assert.Equal("xx", StringTable.GetInstance().defaultLanguage);
        Assert.Equal("en", StringTable.GetInstance().currentLanguage);
    }
}
