/*
 * Awards one-time achievements from gameplay events. Start subscribes handlers to static events on
 * SceneManager, StoreManager, zombieWatcher, Hammer and Zombie, and the handlers update running
 * totals in SaveData or per-level counters before calling CheckAndAddAchievement. Earned IDs are
 * appended to the PrefManager achievements string under the static user prefix from SetUserID, and
 * each award raises the static AchievementEarned event. OnLevelStarted must run before any award
 * can succeed, since it fetches the PrefManager and SceneManager; until then checks return false
 * and Update returns at once.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
    private SceneManager _sceneMgr;
    private PrefManager _prefMgr;

    /// <summary>
    /// When true, Update skips the idle-time check; OnLevelStarted sets it from whether sitidle1 is
    /// already held.
    /// </summary>
    private bool _bTimerAchievement;
    /// <summary>
    /// Counts conversions by any zombie in the current level; zeroed by OnLevelStarted and read by
    /// the charlie1 and sitidle1 checks.
    /// </summary>
    private int _currentLevelConvertedHumans;
    /// <summary>
    /// Zombie behind the previous conversion; OnLevelStarted does not clear it, so it carries
    /// across levels.
    /// </summary>
    private GameObject _lastZombieToConvert;

    private bool _AGSAndroidInit;
    public bool AmazonGameCircleEnabled = false;

    /// <summary>
    /// Prefix of every stored entry; static, so SetUserID can set it before any instance exists,
    /// and entries earned under one prefix don't count for another.
    /// </summary>
    private static string _userID = "default:";

    private static String[] _achievementIDs = new String[] {
        "charlie1",
        "completeallfree",
        "completedistrict1",
        "completedistrict2",
        "completedistrict3",
        "eat90",
        "eat20",
        "sitidle1",
        "harvey1",
        "headbonker1",
        "buystoreitem1",
        "buystoreitem2",
        "humaneaten500",
        "humaneaten1",
        "humaneaten3",
        "zombieconvert1",
        "humaneaten1free",
        "humaneaten3free",
        "headbonker1free",
        "eat20free",
        "completedistrict1free"
    };

    public static event Action<String> AchievementEarned;

    /// <summary>
    /// Invoking an event with no subscribers would throw, so the null check lets awards happen with
    /// no listeners.
    /// </summary>
    void OnAchievementEarned(String achievementID)
    {
        if (AchievementEarned != null) AchievementEarned(achievementID);
    }

    public static void SetUserID(string userID)
    {
        // Keeps only word characters, dots, at signs and hyphens, then adds the colon separator;
        // "Player One!" becomes "PlayerOne:".
        _userID = Regex.Replace(userID, @"[^\w\.@-]", "");
        _userID += ":";
    }

    /// <summary>
    /// Stored as "user:id," entries; the trailing comma stops "eat20" from matching inside
    /// "eat20free", and the leading one stops user "bob" from matching inside "xbob". Returns false
    /// before the first OnLevelStarted because _prefMgr is null.
    /// </summary>
    bool CheckAndAddAchievement(string achievement)
    {
        if (CheckAchievement(achievement))
        {
            // Appending only after the check means a repeated event cannot store a duplicate
            // entry.
            _prefMgr.achievements += _userID + achievement + ",";
            OnAchievementEarned(achievement);
            return true;
        }
        else
        {
            return false;
        }

    }

    bool CheckAchievement(string achievement)
    {
        // The prepended comma gives the first stored entry the same leading comma as the rest;
        // with achievements "default:eat20," and the default prefix, ",default:eat20," is found,
        // so eat20 counts as held and this returns false.
        return (_prefMgr != null && !("," + _prefMgr.achievements).Contains("," + _userID + achievement + ","));
    }

    void Start()
    {
        // Static events outlive scenes; the matching removals in OnDestroy keep a destroyed
        // manager from being called.
        SceneManager.LevelStarted += new System.EventHandler(OnLevelStarted);
        StoreManager.itemPurchaseSuccess += new Action<string>(OnItemPurchase);

        zombieWatcher.LevelWon += new Action<string, int, int>(OnLevelWon);
        zombieWatcher.LevelLost += new Action<string>(OnLevelLost);
        zombieWatcher.HumanDeath += new Action<GameObject>(OnHumanDeath);
        zombieWatcher.ZombieDeath += new Action<GameObject>(OnZombieDeath);

        Hammer.HarveyBreakObject += new Action<string>(OnHarveyBreakObject);
        Zombie.ZombieBonk += new Action<GameObject>(OnZombieBonk);

        // Keeps the manager across scene loads, so its subscriptions and level counters persist.
        DontDestroyOnLoad(this);
    }

    void OnDestroy()
    {
        // A new delegate for the same instance and method equals the one added in Start, so these
        // removals detach the original handlers.
        SceneManager.LevelStarted -= new System.EventHandler(OnLevelStarted);
        StoreManager.itemPurchaseSuccess -= new Action<string>(OnItemPurchase);

        zombieWatcher.LevelWon -= new Action<string, int, int>(OnLevelWon);
        zombieWatcher.LevelLost -= new Action<string>(OnLevelLost);
        zombieWatcher.HumanDeath -= new Action<GameObject>(OnHumanDeath);
        zombieWatcher.ZombieDeath -= new Action<GameObject>(OnZombieDeath);

        Hammer.HarveyBreakObject -= new Action<string>(OnHarveyBreakObject);
        Zombie.ZombieBonk -= new Action<GameObject>(OnZombieBonk);
    }

    void amazonGameServiceReadyEvent()
    {
        AmazonGameCircleEnabled = true;
    }

    void amazonGameServiceNotReadyEvent(string param)
    {
        AmazonGameCircleEnabled = false;
    }

    void OnLevelStarted(System.Object obj, EventArgs args)
    {
        // Both lookups repeat on each level start; the PrefManager reference is what lets
        // CheckAchievement return true at all.
        _sceneMgr = SceneManager.getSceneManager();
        _prefMgr = PrefManager.getInstance();

        _currentLevelConvertedHumans = 0;

        // The flag is true once sitidle1 is earned, and Update then returns at once.
        _bTimerAchievement = !CheckAchievement("sitidle1");
    }

    void OnHarveyBreakObject(string otherObject)
    {
        // The total is read before the increment, so harvey1 comes on the call where the stored
        // count was already over 100: stored 101, this break stores 102 and awards.
        int total = SaveData.GetInt("TotalHarveyBreaks", 0);
        SaveData.SetInt("TotalHarveyBreaks", total + 1);

        if (total > 100)
        {
            CheckAndAddAchievement("harvey1");
            return;
        }
            
    }

    void OnItemPurchase(string purchaseID)
    {
        if (purchaseID == InventoryManager.invulnerableID)
        {
            CheckAndAddAchievement("buystoreitem2");
        }
        else
        {
            CheckAndAddAchievement("buystoreitem1");
        }
    }

    void OnZombieBonk(GameObject zombieBonked)
    {
        int total = SaveData.GetInt("TotalBonks", 0);
        // The bonk total is saved, but the award does not depend on it: the first bonk earns it
        // and later calls find it held.
        SaveData.SetInt("TotalBonks", total + 1);

        if (CheckAndAddAchievement((Globals.isLimitedBuild ? "headbonker1free" : "headbonker1")))
            return;
    }

    void OnHumanDeath(GameObject zombieWhoTouchedHuman)
    {
        // Lifetime conversion total, this one included.
        int totalConverts = SaveData.GetInt("TotalConverted", 0) + 1;
        SaveData.SetInt("TotalConverted", totalConverts);

        _currentLevelConvertedHumans++;

        // The first conversion since startup only records the zombie; any later conversion by a
        // different zombie than the previous one tries zombieconvert1.
        if (_lastZombieToConvert == null)
            _lastZombieToConvert = zombieWhoTouchedHuman;
        else if( _lastZombieToConvert != zombieWhoTouchedHuman )
        {
            CheckAndAddAchievement("zombieconvert1");
        }

        // charlie1 needs the same zombie as the previous conversion, at least three conversions
        // this level by any zombies, and a Chunker on that zombie; success returns before the
        // lifetime awards. Conversions by A, A, A earn it on the third call if A has a Chunker; A,
        // B, A do not, since the third call's previous zombie is B.
        if (zombieWhoTouchedHuman == _lastZombieToConvert && _currentLevelConvertedHumans >= 3 && zombieWhoTouchedHuman.GetComponent<Chunker>() != null && CheckAndAddAchievement("charlie1"))
        {
            return;
        }
        
        // Remembered for the next conversion's comparison.
        _lastZombieToConvert = zombieWhoTouchedHuman;

        // Only the range the total sits in is tried: 1 or 2 tries humaneaten1, 3 to 499 tries
        // humaneaten3, 500 and up tries humaneaten500.
        if (totalConverts >= 500)
        {
            CheckAndAddAchievement("humaneaten500");
            return;
        }
        
        if (totalConverts >= 3)
        {
            CheckAndAddAchievement((Globals.isLimitedBuild ? "humaneaten3free" : "humaneaten3"));
            return;
        }

        CheckAndAddAchievement((Globals.isLimitedBuild ? "humaneaten1free" : "humaneaten1"));
    }
    void OnZombieDeath(GameObject humanWhoKilledZombie)
    {
    }

    void OnLevelWon(string levelName, int humansConverted, int brainsEarned)
    {
        int totalBrains = SaveData.GetInt("TotalBrains", 0) + brainsEarned;
        SaveData.SetInt("TotalBrains", totalBrains);

        // Only one is tried per win: a total jumping from 10 to 95 tries eat90 and not eat20.
        if (totalBrains >= 90)
        {
            CheckAndAddAchievement("eat90");
        }
        else if (totalBrains >= 20)
        {
            CheckAndAddAchievement((Globals.isLimitedBuild ? "eat20free" : "eat20"));
        }

        bool bStageComplete1 = true;
        bool bStageComplete2 = true;
        bool bStageComplete3 = true;
        int nStageBrains1 = 0;
        int nStageBrains2 = 0;
        int nStageBrains3 = 0;
        // Levels 0 to 9, 10 to 19 and 20 to 29 form three districts, each with its own completion
        // flag and brain sum. Both PrefManager arrays need at least 30 entries, and _prefMgr must
        // already be set by OnLevelStarted.
        for( int i=0; i < 30; i++ )
        {
            if( i < 10 )
            {
                bStageComplete1 = bStageComplete1 && _prefMgr.levelComplete[i];
                nStageBrains1 += _prefMgr.levelBrainsCollected[i];
            }
            else if( i < 20 )
            {
                bStageComplete2 = bStageComplete2 && _prefMgr.levelComplete[i];
                nStageBrains2 += _prefMgr.levelBrainsCollected[i];
            }
            else if (i < 30)
            {
                bStageComplete3 = bStageComplete3 && _prefMgr.levelComplete[i];
                nStageBrains3 += _prefMgr.levelBrainsCollected[i];
            }
        }

        // District awards go by summed brains, at least 20 in the district, not by completion of
        // its levels.
        if (nStageBrains1 >= 20 )
        {
            CheckAndAddAchievement(Globals.isLimitedBuild ? "completedistrict1free" : "completedistrict1");
        }

        if (nStageBrains2 >= 20 )
        {
            CheckAndAddAchievement("completedistrict2");
        }

        if (nStageBrains3 >= 20 )
        {
            CheckAndAddAchievement("completedistrict3");
        }

        // Tried in every build once all 30 levels are complete.
        if (bStageComplete1 && bStageComplete2 && bStageComplete3)
        {
            CheckAndAddAchievement("completeallfree");
            return;
        }
    }

    void OnLevelLost(string levelName)
    {

    }

    void Update()
    {
        // Skipped before the first level start and once the idle check is settled for this level.
        if (_sceneMgr == null || _bTimerAchievement)
            return;

        // Only a level time above 180 s with no humans converted awards it; the main menu is
        // excluded.
        if( _currentLevelConvertedHumans == 0 && _sceneMgr.GetLevelTime() > 180 && (PrefManager.currentLevel != SceneManager.MainMenuName) )
        {
            CheckAndAddAchievement("sitidle1");
            // Set even when the award was already held, so the check stops for the rest of the
            // level.
            _bTimerAchievement = true;
        }
    }

}
