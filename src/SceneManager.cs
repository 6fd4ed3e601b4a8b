using UnityEngine;
using System.Collections;

/// <summary>
/// Level and session manager on each scene's "SceneManager" object: the level sequence, the saved
/// progress, level loads, the HUD brain icons, the level clock, the shared audio player and the
/// zombie type a tap upgrades to.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class SceneManager : MonoBehaviour
{
	public static string MainMenuName = "MainMenu";
	public static string EndGameCinematicName = "EndCinematic";
	public const int levelsPerDistrict = 10;

	/// <summary>
	/// Level scene names in play order: three districts of ten levels.
	/// </summary>
	public static string[] levelSequence = new string[]
	{
		"Level01", "Level02", "Level03", "Level04", "Level05", "Level06", "Level07", "Level08", "Level09", "Level10",
		"Level11", "Level12", "Level13", "Level14", "Level15", "Level16", "Level17", "Level18", "Level19", "Level20",
		"Level21", "Level22", "Level23", "Level24", "Level25", "Level26", "Level27", "Level28", "Level29", "Level30",
	};

	public static int numLevels { get { return levelSequence.Length; } }

	/// <summary>
	/// Raised once per scene, with this manager as sender, after every object has run Start and the
	/// saved progress is loaded.
	/// </summary>
	public static event System.EventHandler LevelStarted;

	private static SceneManager _instance;

	public PrefManager prefManager;
	public InventoryManager inventoryManager;
	public PopupDialog popupDialog;
	public GameObject tweakableDataManager;
	public GameObject prefabManager;
	public Path[] patrolPaths;
	public Path[] towerPaths;
	public GameObject[] brainIcons;

	public int availableMoney;
	public int availableCreepers;
	public int availableChunkers;
	public int availableHammers;
	public int availableLungers;
	public int availableLurkers;
	public int availableScreamers;
	public int awardedBaitBrains;

	private Zombie.ZombieType _zombieType = Zombie.ZombieType.Creeper;
	private float _levelTime;
	private bool _levelRunning;
	private bool _timersPaused;

	public static SceneManager getSceneManager()
	{
		return _instance;
	}

	public static string GetFirstLevel()
	{
		return levelSequence[0];
	}

	public static string GetLastLevel()
	{
		return levelSequence[numLevels - 1];
	}

	void Awake()
	{
		_instance = this;
		GetComponent<AudioSource>().volume = (SaveData.GetInt("soundenabled", 1, true) > 0) ? 1.0f : 0.0f;

		if (prefManager == null)
		{
			prefManager = (PrefManager)FindObjectOfType(typeof(PrefManager));
		}
		if (prefManager == null)
		{
			prefManager = new GameObject("PrefManager").AddComponent<PrefManager>();
		}
		if (inventoryManager == null)
		{
			inventoryManager = (InventoryManager)FindObjectOfType(typeof(InventoryManager));
		}
	}

	void Start()
	{
		StartCoroutine(StartLevel());
	}

	/// <summary>
	/// Waits a frame so every object has run Start, then for the saved progress, before raising
	/// LevelStarted.
	/// </summary>
	private IEnumerator StartLevel()
	{
		yield return null;
		while (PrefManager.getInstance() == null)
		{
			yield return null;
		}
		prefManager = PrefManager.getInstance();
		prefManager.levelComplete = PrefManager.ResizeArray(numLevels, prefManager.levelComplete);
		prefManager.levelBrainsCollected = PrefManager.ResizeArray(numLevels, prefManager.levelBrainsCollected);
		prefManager.retailBrainsCollected = PrefManager.ResizeArray(numLevels, prefManager.retailBrainsCollected);
		PrefManager.currentLevel = Application.loadedLevelName;

		_levelTime = 0.0f;
		_levelRunning = true;
		UpdateBrainIcons();

		if (LevelStarted != null)
		{
			LevelStarted(this, new System.EventArgs());
		}
	}

	void Update()
	{
		if (_levelRunning && !_timersPaused && !PauseMenu.isPaused)
		{
			_levelTime += Time.deltaTime;
		}
	}

	public Zombie.ZombieType getZombieType()
	{
		return _zombieType;
	}

	public void setZombieType(Zombie.ZombieType zombieType)
	{
		_zombieType = zombieType;
	}

	/// <summary>
	/// Seconds of unpaused play since the level started.
	/// </summary>
	public float GetLevelTime()
	{
		return _levelTime;
	}

	public void HideAndPauseTimers()
	{
		_timersPaused = true;
		foreach (AnimationManager timer in BaitBrainTimers())
		{
			timer.PauseAnim();
		}
	}

	public void ShowAndUnpauseTimers()
	{
		_timersPaused = false;
		foreach (AnimationManager timer in BaitBrainTimers())
		{
			timer.UnpauseAnim();
		}
	}

	private ArrayList BaitBrainTimers()
	{
		ArrayList timers = new ArrayList();
		foreach (BaitBrain brain in FindObjectsOfType(typeof(BaitBrain)))
		{
			timers.AddRange(brain.GetComponentsInChildren<AnimationManager>());
		}
		return timers;
	}

	/// <summary>
	/// Shows the first awardedBaitBrains HUD brain icons and hides the rest.
	/// </summary>
	public void UpdateBrainIcons()
	{
		for (int i = 0; i < brainIcons.Length; i++)
		{
			brainIcons[i].SetActiveRecursively(i < awardedBaitBrains);
		}
	}

	void BaitBrainAwarded()
	{
		awardedBaitBrains++;
		UpdateBrainIcons();
	}

	/// <summary>
	/// The HUD's invulnerability button: offers an owned item when none is running, else explains it.
	/// </summary>
	void InvulnerableButtonClicked()
	{
		PauseMenu pauseMenu = PauseMenu.getInstance();
		int owned = StoreManager.CheckPlayerOwnsCount(InventoryManager.invulnerableID, prefManager);
		if (owned > 0 && inventoryManager != null && inventoryManager.invulnerableTime <= 0.0f)
		{
			pauseMenu.SetupPopupForInvincizombie();
		}
		else
		{
			pauseMenu.SetupPopupForInfoAboutInvincizombie();
		}
		pauseMenu.ShowPopup();
	}

	void InvincizombiePopupOk()
	{
		if (inventoryManager != null)
		{
			inventoryManager.UseInvulnerability();
		}
		PauseMenu.getInstance().DismissPopup();
	}

	void InfoAboutInvincizombieComplete()
	{
		PauseMenu.getInstance().DismissPopup();
	}

	/// <summary>
	/// Opens the store at its level packs, as StoreManager does for gotoStore.
	/// </summary>
	void GoToLevelPurchase()
	{
		GameObject storeBtn = GameObject.Find("Store_Btn_bgrd");
		if (storeBtn != null)
		{
			storeBtn.SendMessage("OnClick");
		}
		if (StoreManager.getInstance() != null)
		{
			StoreManager.getInstance().ScrollToLevelLabel(0.5f);
		}
	}

	/// <summary>
	/// Plays the clip once at the position on a temporary object, at this manager's volume.
	/// </summary>
	public GameObject PlayAudioClip(AudioClip clip, Vector3 position, float pitch = 1.0f)
	{
		return PlayAudioClip(clip, position, GetComponent<AudioSource>().volume, pitch);
	}

	/// <summary>
	/// The temporary object is destroyed when the clip ends; a null clip plays nothing.
	/// </summary>
	public static GameObject PlayAudioClip(AudioClip clip, Vector3 position, float volume, float pitch)
	{
		if (clip == null)
		{
			return null;
		}
		GameObject go = new GameObject("One shot audio");
		go.transform.position = position;
		AudioSource source = go.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		Destroy(go, clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
		return go;
	}

	public static void ShowOfferwallDelayed(float delay)
	{
		AdNetworkPluginManager.ShowOfferwallDelayed(delay);
	}

	public void ShowSmallAds()
	{
		AdNetworkPluginManager.ShowAd(false, 0, 0);
	}

	public void HideAds()
	{
		AdNetworkPluginManager.HideAd();
	}

	private int CurrentLevelIndex()
	{
		return System.Array.IndexOf(levelSequence, PrefManager.currentLevel);
	}

	/// <summary>
	/// Brains won this run beyond the best saved for this level: the coins about to be paid.
	/// </summary>
	public int GetBrainCoinsPossible()
	{
		int index = CurrentLevelIndex();
		if (index < 0 || prefManager == null)
		{
			return 0;
		}
		return Mathf.Max(0, awardedBaitBrains - prefManager.levelBrainsCollected[index]);
	}

	/// <summary>
	/// Marks the level complete, keeps the better brain count, pays the extra brains as coins and
	/// writes the progress.
	/// </summary>
	public void SaveLevelProgress()
	{
		int index = CurrentLevelIndex();
		if (index < 0 || prefManager == null)
		{
			return;
		}
		int coins = GetBrainCoinsPossible();
		prefManager.levelComplete[index] = true;
		prefManager.levelBrainsCollected[index] = Mathf.Max(prefManager.levelBrainsCollected[index], awardedBaitBrains);
		prefManager.playerCoins += coins;
		SaveData.SetInt("LevelsWon", SaveData.GetInt("LevelsWon", 0, false) + 1, false);
		SaveData.SetInt("TotalLevelTime", SaveData.GetInt("TotalLevelTime", 0, false) + (int)_levelTime, false);
		prefManager.WritePrefs();
	}

	public void ReportLostLevel()
	{
		SaveData.SetInt("LevelsLost", SaveData.GetInt("LevelsLost", 0, false) + 1, false);
		SaveData.SetInt("TotalLevelTime", SaveData.GetInt("TotalLevelTime", 0, false) + (int)_levelTime, false);
	}

	/// <summary>
	/// The tenth level of its district.
	/// </summary>
	public bool IsLevelLastOfDistrict(string levelName)
	{
		int index = System.Array.IndexOf(levelSequence, levelName);
		return index >= 0 && index % levelsPerDistrict == levelsPerDistrict - 1;
	}

	public void LoadSpecificLevel(string levelName, float delay)
	{
		if (prefManager != null && levelName != Application.loadedLevelName)
		{
			prefManager.retryAttempts = 0;
		}
		StartCoroutine(LoadAfterDelay(levelName, delay));
	}

	public void LoadMainMenu(float delay)
	{
		if (prefManager != null)
		{
			prefManager.continuousLevels = 0;
		}
		LoadSpecificLevel(MainMenuName, delay);
	}

	public void LoadNextLevel(float delay)
	{
		int index = CurrentLevelIndex();
		if (prefManager != null)
		{
			prefManager.continuousLevels++;
		}
		LoadSpecificLevel(index >= 0 && index + 1 < numLevels ? levelSequence[index + 1] : MainMenuName, delay);
	}

	public void ReloadCurrentLevel(float delay)
	{
		if (prefManager != null)
		{
			prefManager.retryAttempts++;
		}
		StartCoroutine(LoadAfterDelay(Application.loadedLevelName, delay));
	}

	public void LoadEndGameCinematic()
	{
		LoadSpecificLevel(EndGameCinematicName, 0.5f);
	}

	private IEnumerator LoadAfterDelay(string levelName, float delay)
	{
		yield return new WaitForSeconds(delay);
		Application.LoadLevel(levelName);
	}
}
