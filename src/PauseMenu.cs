/*
 * Runs the in-game pause panel, a configurable yes/no popup, a zombie info popup, and the won and
 * lost end-of-level screens. Awake finds scene objects by name, hides every panel and sets the
 * static instance that isPaused reads. Each panel pauses the scene manager's timers and hides
 * otherObjsToHideOnPause when opened, and reverses both when closed. ShowWonGame and ShowLostGame
 * call Show first and then change what it set up. The popup needs one of the two Setup methods
 * called before ShowPopup, because ShowPopup reads the handler name they set.
 */
using UnityEngine;
using System.Collections;

public class PauseMenu : MonoBehaviour
{
	public GameObject closeMenuObj;
	public GameObject nextLevelObj;
	public SceneManager scnMgr;
	zombieApocalypse mainScript;
	public GameObject overlay;
	public GameObject[] brainIcons;
	public GameObject[] coinIcons = new GameObject[3];
	public GameObject[] coinAmountLabels = new GameObject[3];
	public GameObject coinsText;
	public GameObject[] otherObjsToHideOnPause;
	public GameObject popupRoot;
	public GameObject popupOkHandler;
	public GameObject popupOkRoot;
	public GameObject popupCancelRoot;
	public UILabel popupOkText;
	public UILabel popupCancelText;
	public UILabel popupBodyText;
	public GameObject zombieInfoRoot;
	public GameObject shieldDudSprite;


	private UILabel LevelName;
	private UILabel ScoreLabel;
	private GameObject highscoreBadge;
	private GameObject scoreObject;
	private UILabel headerText;
	
	private bool bVisible;
	
	/// <summary>
	/// Set in Awake, so it stays null until an instance has woken, and a later Awake replaces it.
	/// </summary>
	private static PauseMenu _instance = null;
	public static PauseMenu getInstance()
	{
		return _instance;
	}
	
	public static event System.EventHandler Paused;
	public static event System.EventHandler Unpaused;
	public static event System.EventHandler ZombiePopupDismissed;
	
	/// <summary>
	/// True while the pause panel is flagged visible or either popup root is active, and false when
	/// there is no instance; unlike IsVisible, it does not check whether this GameObject is active.
	/// </summary>
	public static bool isPaused {get { return _instance != null? (_instance.bVisible ||_instance.popupRoot.active || _instance.zombieInfoRoot.active) : false;}}

	void OnPaused()
	{
		// The null check skips raising the event when nothing has subscribed.
		if (Paused!=null)
        	Paused(this, new System.EventArgs());
	}
	
	void OnUnpaused()
	{
		if (Unpaused!=null)
        	Unpaused(this, new System.EventArgs());
	}

	void OnZombiePopupDismissed()
	{
		if (ZombiePopupDismissed!=null)
			ZombiePopupDismissed(this, new System.EventArgs());
	}
	// Use this for initialization
	void Awake()
	{
		_instance = this;
		// Fields left empty in the inspector fall back to lookups by scene object name.
		if (nextLevelObj == null)
			nextLevelObj = GameObject.Find("Pause_button_next");
		if (closeMenuObj == null)
			closeMenuObj = GameObject.Find("CloseMenuObj");
		if (scnMgr == null)
			scnMgr = SceneManager.getSceneManager();
		
		if (popupRoot == null)
			popupRoot = GameObject.Find("Popup");
		if (zombieInfoRoot == null)
			zombieInfoRoot = GameObject.Find("PopupZombieInfo");
		

		// These lookups have no fallback, so objects with these names must exist in the scene, or
		// GetComponent is called on null.
		LevelName = GameObject.Find("Pause_level_label").GetComponent<UILabel >();
		ScoreLabel = GameObject.Find("Pause_score_label").GetComponent<UILabel>();
		highscoreBadge = GameObject.Find("Pause_highscore_badge");
		scoreObject = GameObject.Find("Pause_score_items");
		headerText = GameObject.Find ("Pause_message_label").GetComponent<UILabel>();
		// Every panel starts hidden, and the coin loop below covers exactly the three slots the
		// arrays are created with.
		nextLevelObj.SetActiveRecursively(false);
		popupRoot.SetActiveRecursively(false);
		zombieInfoRoot.SetActiveRecursively(false);
		overlay.active = false;
		for (int coinIdx = 0; coinIdx < 3; coinIdx++)
		{
			coinIcons[coinIdx].active = false;
			coinAmountLabels[coinIdx].active = false;
			
		}
	}
	
	public bool IsVisible()
	{
		// bVisible alone is not enough, because the panel also counts as hidden while its
		// GameObject is inactive.
		return gameObject.active && bVisible == true;
	}
	
	public void ShowPopup()
	{
		scnMgr.HideAndPauseTimers ();
		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(false);
		}
		
		// Cancel is shown only when the OK handler is "InvincizombiePopupOk", as
		// SetupPopupForInvincizombie sets it; in every other case cancel is hidden and the shield
		// sprite is shown instead.
		bool hideCancel = (popupOkHandler.GetComponent<UIButtonMessage>().functionName != "InvincizombiePopupOk");
		popupRoot.SetActiveRecursively(true);
		popupCancelRoot.SetActiveRecursively(!hideCancel);
		shieldDudSprite.SetActiveRecursively(hideCancel);
		overlay.active = true;
		popupRoot.GetComponentInChildren<Animation>().Play ("Popup_in");
	}
	
	public void DismissPopup()
	{
		scnMgr.ShowAndUnpauseTimers();
		shieldDudSprite.SetActiveRecursively(false);
		
		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(true);
		}
		scnMgr.UpdateBrainIcons ();

		// Both steps are skipped when the popup root or its Animation is missing, but the timers,
		// the hidden objects and the overlay are still restored.
		if (popupRoot != null && popupRoot.GetComponentInChildren<Animation>() != null)
		{
			popupRoot.GetComponentInChildren<Animation>().Play ("Popup_default");  
			popupRoot.SetActiveRecursively(false);
		}
		
		overlay.active = false;
	}

	public void SetupPopupForInvincizombie()
	{
		popupBodyText.text = "KEY_INGAME_INVINCIZOMBIE";
		popupOkText.text = "KEY_YES";
		popupCancelText.text = "KEY_NOPE";
		// ShowPopup reads this name to decide whether cancel is shown, and the button sends it
		// when pressed.
		popupOkHandler.GetComponent<UIButtonMessage>().functionName = "InvincizombiePopupOk";
		Vector3 pos = popupOkRoot.transform.position;
		// With cancel shown, OK sits at x = 61; the info popup hides cancel and centres OK at x =
		// 0.
		pos.x = 61.0f;
		popupOkRoot.transform.position = pos;
	}

	public void SetupPopupForInfoAboutInvincizombie()
	{
		popupBodyText.text = "KEY_ABOUT_INVINCIZOMBIE";
		popupOkText.text = "KEY_OK";
		popupCancelText.text = "KEY_NOPE";
		popupOkHandler.GetComponent<UIButtonMessage>().functionName = "InfoAboutInvincizombieComplete";
		Vector3 pos = popupOkRoot.transform.position;
		pos.x = 0.0f;
		popupOkRoot.transform.position = pos;
	}

	public void ShowZombiePopup(string zombieName)
	{
		if (scnMgr == null)
		{
				scnMgr = SceneManager.getSceneManager();
		}

		scnMgr.HideAndPauseTimers();		
		
		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(false);
		}
		
		// PopupZombieInfo receives this instance as pauseControl before Show is called on it.
		zombieInfoRoot.active = true;
		zombieInfoRoot.GetComponent<PopupZombieInfo>().pauseControl = this;
		zombieInfoRoot.GetComponent<PopupZombieInfo>().Show(zombieName);
	}
	
	public void OnZombiePopupHide()
	{
		// Reverses ShowZombiePopup and raises ZombiePopupDismissed only after the timers and
		// hidden objects are restored.
		scnMgr.ShowAndUnpauseTimers();
		
		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(true);
		}
		scnMgr.UpdateBrainIcons ();
			
		zombieInfoRoot.active = false;

		OnZombiePopupDismissed();
	}
	
	public void Hide()
	{
		// The guard stops a second call from resuming timers or raising Unpaused twice.
		if (IsVisible() == false)
			return;
		
		scnMgr.HideAds();
		scnMgr.ShowAndUnpauseTimers();
		overlay.active = false;
		GetComponent<Animation>().Play ("Pause_default");
		bVisible = false;
		
		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(true);
		}
		scnMgr.UpdateBrainIcons ();

		OnUnpaused();
	}
	
	public void Show()
	{
		// The guard stops a second call from pausing timers again or raising Paused twice.
		if (IsVisible())
			return;
		
		scnMgr.ShowSmallAds();
		scnMgr.HideAndPauseTimers();
		overlay.active = true;
		GetComponent<Animation>().Play ("Pause_in");
		bVisible = true;
		// The won-game elements are reset here, so a plain pause shows none of them; ShowWonGame
		// turns them back on after calling Show.
		nextLevelObj.SetActiveRecursively(false);
		
		scoreObject.SetActiveRecursively(false);
		highscoreBadge.active = false;
		transform.FindChild("TotalBrainzRoot").gameObject.SetActiveRecursively(false);
		LevelName.text = PrefManager.currentLevel;
		
		headerText.text = "PAUSE_HEADING";

		for (int i = 0; i < otherObjsToHideOnPause.Length; ++i)
		{
			otherObjsToHideOnPause[i].SetActiveRecursively(false);
		}

		// Every brain icon is shrunk to zero scale, and then only the first awardedBaitBrains
		// icons get their size back. For example, a count of 2 restores icons 0 and 1, so the
		// count must not exceed brainIcons.Length.
		for (int i = 0; i < brainIcons.Length; ++i)
		{
			brainIcons[i].transform.localScale = Vector3.zero;
		}
		for (int i = 0; i < scnMgr.awardedBaitBrains; ++i)
		{
			brainIcons[i].GetComponent<UISprite>().MakePixelPerfect();
		}
		shieldDudSprite.SetActiveRecursively(false);

		OnPaused();
	}
	
	public void ShowWonGame()
	{
		if (scnMgr == null)
		{
			scnMgr = SceneManager.getSceneManager();
		}
		if (mainScript == null)
		{
			mainScript = GameObject.Find("zombie_apocalypse").GetComponent<zombieApocalypse>();
		}
		
		
		// Show runs first, and the lines below override the state it reset.
		Show ();
		closeMenuObj.SetActiveRecursively(false);
		// A beaten high score is saved for this level and shows the badge.
		highscoreBadge.active = mainScript.checkHighScore();
		if (highscoreBadge.active)
		{
			mainScript.saveHighScore(Application.loadedLevel);
		}
		transform.FindChild("TotalBrainzRoot").gameObject.SetActiveRecursively(true);
		nextLevelObj.SetActiveRecursively(true);
		
		string keyBase;
		// Zero brains reuses the one-brain key set; 2 brains gives "GAMEOVER_2BRAIN_".
		if (scnMgr.awardedBaitBrains == 0)
			keyBase = "GAMEOVER_1BRAIN_";
		else
			keyBase = "GAMEOVER_" + scnMgr.awardedBaitBrains.ToString() + "BRAIN_";
		
		// Random.Range(1, 11) picks 1 to 10, formatted as "01" to "10". The loop draws again until
		// Language.Get returns text, so at least one of those ten keys must have text.
		string text = keyBase + Random.Range (1, 11).ToString("00");
		while (Language.Get (text) == string.Empty)
			text = keyBase + Random.Range(1, 11).ToString ("00");
		
		headerText.text = text;

		//Show the new amount:
		if (scnMgr.prefManager != null)
		{
			// The counter is set to the balance read before SaveLevelProgress runs, and then
			// counts over two seconds to whatever playerCoins holds after it.
			coinsText.GetComponent<UpdateCurrency>().SetImmediate(scnMgr.prefManager.playerCoins);
		}
		//Count the amount that was earned this level:
		int remainingBrainCoins = scnMgr.GetBrainCoinsPossible();
		scnMgr.SaveLevelProgress();
		
		//Calculate the coin amounts for each button to show:
		if (scnMgr.prefManager != null)
		{
			coinsText.GetComponent<UpdateCurrency> ().SetCountTo(scnMgr.prefManager.playerCoins, 2.0f);
		}
		// Slots fill from index 2 downward. For example, with 2 remaining coins, slots 2 and 1 are
		// shown and slot 0 is hidden.
		for (int coinIdx = 0; coinIdx < 3; coinIdx++)
		{
			coinIcons[2-coinIdx].active = remainingBrainCoins > 0;
			coinAmountLabels[2-coinIdx].active = remainingBrainCoins > 0;
			remainingBrainCoins--;
		}


		scoreObject.SetActiveRecursively(true);		
		ScoreLabel.text = mainScript.getLevelScore().ToString();
		int numBrainsEarned = mainScript.getBrainsEarned ();

		// The icons are shrunk again because Show restored them, and the earned count goes to
		// DisplayBrains.
		for (int i = 0; i < brainIcons.Length; ++i)
		{
			brainIcons[i].transform.localScale = Vector3.zero;
		}
		
		StartCoroutine(DisplayBrains(scnMgr.awardedBaitBrains));
	}
	
	private IEnumerator DisplayBrains(int nBrainsEarned)
	{
		// After one second, the clip for 1, 2 or 3 brains plays, and any other count plays
		// nothing.
		yield return new WaitForSeconds(1.0f);
		switch (nBrainsEarned)
		{
			case 1:
				GetComponent<Animation>().Play ("Pause_1brain");
				break;
			case 2:
				GetComponent<Animation>().Play ("Pause_2brain");
				break;
			case 3:
				GetComponent<Animation>().Play ("Pause_3brain");
				break;
		}
	}
	
	public void ShowLostGame()
	{
		if (scnMgr == null)
		{
			scnMgr = SceneManager.getSceneManager();
		}
		if (mainScript == null)
		{
			mainScript = GameObject.Find("zombie_apocalypse").GetComponent<zombieApocalypse>();
		}
		
		Show ();
		scnMgr.ReportLostLevel();
		
		// Picks one of the keys GAMEOVER_LOSE_01 to GAMEOVER_LOSE_10.
		string text = "GAMEOVER_LOSE_" + Random.Range (1, 11).ToString("00");
		headerText.text = text;
		closeMenuObj.SetActiveRecursively(false);
		nextLevelObj.SetActiveRecursively(false);
	}
	
	public void Replay()
	{
		if (scnMgr == null)
		{
			scnMgr = SceneManager.getSceneManager();
		}
		
		// Hide runs first, so the timers resume and Unpaused fires before the reload.
		Hide ();
		scnMgr.ReloadCurrentLevel(0.5f);
	}
	
	public void NextLevel()
	{
		Hide ();
		// The last-level check comes before the district check, so the final level leads to the
		// cinematic rather than the menu.
		if (PrefManager.currentLevel == SceneManager.GetLastLevel())
		{
			// We've beat the game, so load the end triptych
			scnMgr.LoadEndGameCinematic();
		} else if (scnMgr.IsLevelLastOfDistrict(PrefManager.currentLevel))
		{
			//Head back to district selection since this was the last level of the district.	
			GotoMenu();
		} else {
			//Safe to advance to the next level.
			scnMgr.LoadNextLevel(0.5f);
		}
	}

	public void GotoMenu()
	{
		Hide ();
		// The district-select flag is set before the menu loads, and only when a prefManager
		// exists.
		if (scnMgr.prefManager!=null)
			scnMgr.prefManager.gotoDistSelect = true;

		scnMgr.LoadMainMenu(0.5f);
	}
}
