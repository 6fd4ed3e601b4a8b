/*
 * Stores player progress in PlayerPrefsX. Start keeps the object across scene loads and runs
 * ReadPrefs. ReadPrefs reads one key per frame, or on the first run writes defaults through
 * SetDefaultPrefs. It then calls OnPrefsLoaded, which publishes the instance and raises
 * PrefsLoaded. Until that point, getInstance returns null and the progress arrays are unset.
 * WritePrefs saves every value. ResizeArray grows saved arrays without losing their contents.
 */
using UnityEngine;
using System.Collections;
using System;

public class PrefManager : MonoBehaviour
{
    public bool ReloadMusicTrack = false;
    public int continuousLevels = 0;
    public int retryAttempts = 0;

    public bool gotoStore = false;

	/// <summary>
	/// Skips the campaign screen.
	/// </summary>
	public bool gotoDistSelect = false;

    public string lastMusicTrack = string.Empty;

    public System.DateTime lastFeaturedAppTime = new System.DateTime();

    private static PrefManager _instance;


    /// <summary>
    /// This stays null until ReadPrefs finishes, and then has one entry per level index.
    /// </summary>
    public bool[] levelComplete { get; set; }

    public int[] levelBrainsCollected { get; set; }

    public int[] retailBrainsCollected { get; set; }

    public int playerCoins { get; set; }

    public string purchasedItems { get; set; }

    public string equippedItems { get; set; }

    public string storeOfferItems { get; set; }

    public string achievements { get; set; }

    public int prefsSaveVersion { get; set; }

    public static PrefManager getInstance()
    {
        return _instance;
    }

    public static event System.EventHandler PrefsLoaded;
    private void OnPrefsLoaded()
    {
        // This is the only place _instance is set, so getInstance returns null until loading has
        // finished. The null check on PrefsLoaded means that raising it with no listeners does not
        // throw.
        _instance = this;
        if (PrefsLoaded != null)
        {
            PrefsLoaded(this, new System.EventArgs());
        }

    }
    public static string currentLevel = string.Empty;

    void Start()
    {
        GameObject.DontDestroyOnLoad(this);

        StartCoroutine(ReadPrefs());
    }
    
    void OnApplicationQuit()
    {
        // Until the prefs are read, there is nothing loaded to write over the saved progress.
        if (_instance == this)
        {
            WritePrefs();
        }
    }

    /// <summary>
    /// Reads the prefs from PlayerPrefs and loads them into local variables.
    /// </summary>
    /// <returns></returns>
    private IEnumerator ReadPrefs()
    {
        // Waits one frame before reading.
        yield return null;
        // The defaultPrefsSet key is absent on the first run, which sends loading to
        // SetDefaultPrefs.
        if (!PlayerPrefsX.GetBool("defaultPrefsSet"))
        {
            yield return StartCoroutine(SetDefaultPrefs());
        }
        else
        {
            // A yield between reads spreads the loading over several frames.
            levelComplete = PlayerPrefsX.GetBoolArray("levelComplete", true);
            yield return null;
            levelBrainsCollected = PlayerPrefsX.GetIntArray("levelBrainsCollected", true);
            yield return null;
            playerCoins = PlayerPrefsX.GetInt("playerCoins", true);
            yield return null;
            purchasedItems = PlayerPrefsX.GetString("purchasedItems", true);
            yield return null;
            equippedItems = PlayerPrefsX.GetString("equippedItems", true);
            yield return null;
            storeOfferItems = PlayerPrefsX.GetString("storeOfferItems", true);
            yield return null;
            // When this key has no saved value, the read falls back to 0 with a length of
            // SceneManager.numLevels.
            retailBrainsCollected = PlayerPrefsX.GetIntArray("retailBrainsCollected", 0, SceneManager.numLevels, true);
            yield return null;
            achievements = PlayerPrefsX.GetString("achievements", string.Empty, true);
            yield return null;
            prefsSaveVersion = PlayerPrefsX.GetInt("prefsSaveVersion", 0, true);
            yield return null;
        }
        OnPrefsLoaded();
        
    }
    /// <summary>
    /// Sets the default prefs.
    /// </summary>
    /// <returns></returns>
    private IEnumerator SetDefaultPrefs()
    {
        // The marker key is set first. WritePrefs at the end then saves the default values under
        // every key.
        PlayerPrefsX.SetBool("defaultPrefsSet", true);
        yield return null;

        levelComplete = new bool[SceneManager.numLevels];
        levelBrainsCollected = new int[SceneManager.numLevels];
        retailBrainsCollected = new int[SceneManager.numLevels];
        playerCoins = 0;
        purchasedItems = string.Empty;
        equippedItems = string.Empty;
        storeOfferItems = StoreManager.DefaultStoreItems;
        achievements = string.Empty;
        prefsSaveVersion = Globals.saveVersion;
        WritePrefs();
    }

    /// <summary>
    /// Writes all the local vars into PlayerPrefs
    /// </summary>
    public void WritePrefs()
    {
        PlayerPrefsX.SetIntArray("levelBrainsCollected", levelBrainsCollected, true);
        PlayerPrefsX.SetIntArray("retailBrainsCollected", retailBrainsCollected, true);
        PlayerPrefsX.SetBoolArray("levelComplete", levelComplete, true);
        PlayerPrefsX.SetInt("playerCoins", playerCoins, true);
        PlayerPrefsX.SetString("purchasedItems", purchasedItems, true);
        PlayerPrefsX.SetString("equippedItems", equippedItems, true);
        PlayerPrefsX.SetString("storeOfferItems", storeOfferItems, true);
        PlayerPrefsX.SetString("achievements", achievements, true);
        // The version written is always Globals.saveVersion, not the loaded prefsSaveVersion.
        PlayerPrefsX.SetInt("prefsSaveVersion", Globals.saveVersion, true);

        // With this flag set, the data is saved through SaveData.SaveToDisk. Otherwise
        // PlayerPrefs.Save flushes it.
        if(Globals.isLORVOZABuild)
	    {
		    SaveData.SaveToDisk();
	    }
		else
		{
			PlayerPrefs.Save();
		}
    }

    public static bool[] ResizeArray(int size, bool[] array)
    {
        // The array is never shrunk, and it is returned unchanged when it is already long enough.
        // Growing {true, false, true} to size 5 gives {true, false, true, false, false}. The array
        // must not be null.
        if (size <= array.Length)
        {
            return array;
        }
        bool[] newArray = new bool[size];
        for (int i = 0; i < array.Length; ++i)
        {
            newArray[i] = array[i];
        }
        return newArray;
    }

    public static int[] ResizeArray(int size, int[] array)
    {
        if (size <= array.Length)
        {
            return array;
        }
        // New int slots start at 0.
        int[] newArray = new int[size];
        for (int i = 0; i < array.Length; ++i)
        {
            newArray[i] = array[i];
        }
        return newArray;
    }
}
