/*
 * Keeps per-zombie-type hat choices and a timed invulnerability power-up across scene loads. On
 * each level start, reported through SceneManager.LevelStarted, it parses the saved equipped-hat
 * string into the six hat fields, attaches matching hat prefabs to every Zombie-tagged object, and
 * refreshes the HUD invulnerability button. UseInvulnerability spends one owned item, adds effects
 * to zombies and starts a countdown that Update runs down; when it ends, the effects are destroyed
 * and the button is refreshed.
 */
using UnityEngine;
using System.Collections.Generic;

public class InventoryManager : MonoBehaviour 
{
	public string creeperHat;	// what hat to put on his zombies
	public string chunkerHat;	// what hat to put on his zombies
	public string screamerHat;	// what hat to put on his zombies
	public string hammerHat;	// what hat to put on his zombies
	public string lurkerHat;	// what hat to put on his zombies
	public string lungerHat;	// what hat to put on his zombies

	public string[] inventory;
	public GameObject prefabInvulnerable;
	public float invulnerableTime = 0.0f;

	public static string invulnerableID = "invincible1";		// ITEM ID FOR UNLIMITED INVULNERABILITY = DO NOT CHANGE
	public static string adDisabledID = "disableAds1";			// ITEM ID FOR AD 

	SceneManager sceneMgr;
	GameObject invulnerableButton;
	List<GameObject> _invulnerableFXList = new List<GameObject>();

	public List<GameObject>prefabs;


	// Use this for initialization
	void Start () 
	{
		// Without this the manager would be destroyed on the next scene load, losing the hat
		// fields and missing later LevelStarted events.
		DontDestroyOnLoad(this);			// keep the inventory
		SceneManager.LevelStarted += OnLevelStart;
	}

	void OnDestroy()
	{
		// LevelStarted is static, so unsubscribing keeps it from calling into a destroyed
		// instance.
		SceneManager.LevelStarted -= OnLevelStart;
	}
	
	
	void OnLevelStart (object obj, System.EventArgs args) 					// level started
	{
		// Resetting the timer here means an active invulnerability never carries into the next
		// level.
		invulnerableTime = 0.0f;
		sceneMgr = (SceneManager)obj;
		
		// The expected format is comma-separated "Type:hat" pairs; for example
		// "Creeper:HatA,Lunger:HatB" sets creeperHat to "HatA" and lungerHat to "HatB". Types not
		// listed keep the values they already had, since the instance survives scene loads.
		string equippedString = sceneMgr.prefManager.equippedItems;
		
		string[] hats = equippedString.Split(',');
		// Split always returns at least one element, so an empty saved string yields one empty
		// entry; the second check skips parsing in that case.
		if (hats.Length > 0 && hats[0].Length > 0)
		{
			foreach (string hat in hats)
			{
				string[] vals = hat.Split (':');
				if (vals[0].Length > 0)
				{
					switch (vals[0])
					{
					case "Creeper":
						creeperHat = vals[1];
						break;
					case "Chunker":
						chunkerHat = vals[1];
						break;
					case "Screamer":
						screamerHat = vals[1];
						break;
					case "Hammer":
						hammerHat = vals[1];
						break;
					case "Lurker":
						lurkerHat = vals[1];
						break;
					case "Lunger":
						lungerHat = vals[1];
						break;
					}
				}
			}
		}
		
		// UI objects belong to the scene, so the button is looked up again on every level start.
		invulnerableButton = GameObject.Find("invulnerable_button");
		
		// The hat fields must be filled first, because SetupZombieHatsInScene reads them.
		SetupZombieHatsInScene();										// create hats based on saved querences
		UpdateInvulnerableButton();
	}

	
	/// <summary>
	/// The sprite starts as "none" and becomes "active" only when no invulnerability is running and
	/// the player owns at least one item.
	/// </summary>
	void UpdateInvulnerableButton()
	{
		if (invulnerableButton == null) 
			return;
		
		invulnerableButton.GetComponent<UISprite>().spriteName = "HUD_invincizombie_button_none";
		
		if (invulnerableButton != null && sceneMgr != null && invulnerableTime <= 0.0f)
		{
			int invulnCount = StoreManager.CheckPlayerOwnsCount(invulnerableID, sceneMgr.prefManager);
			if (invulnCount > 0)
				invulnerableButton.GetComponent<UISprite>().spriteName = "HUD_invincizombie_button_active";
		}
		
		invulnerableButton.transform.localScale = new Vector3(80, 80, 1);
	}
		
	
	
	/// <summary>
	/// Only the stored field changes; nothing is re-attached until SetupZombieHatsInScene runs
	/// again.
	/// </summary>
	public void SetZombieHatPreference(GameObject zombie, string hatName)								// save hat preference for specified type of zombie
	{
		string zType = ZombieDressUp.GetZombieType(zombie);
		switch (zType)
		{
		case "Creeper":
			creeperHat = hatName;
			break;
			
		case "Screamer":
			screamerHat = hatName;
			break;
			
		case "Hammer":
			hammerHat = hatName;
			break;
			
		case "Lurker":
			lurkerHat = hatName;
			break;
			
		case "Chunker":
			chunkerHat = hatName;
			break;
			
		case "Lunger":
			lungerHat = hatName;
			break;
			
		default:
			Debug.LogWarning ("Hat preference being requested for unknown Zombie type " + zombie.name);
			break;
			
		}
		
	}
	
	/// <summary>
	/// Zombies whose type matches none of the six cases get no hat.
	/// </summary>
	public void SetupZombieHatsInScene ()							// configure it
	{			
		GameObject[] zombieList;
		zombieList = GameObject.FindGameObjectsWithTag ("Zombie");
		
		foreach (GameObject zombie in zombieList)
		{
			string zType = ZombieDressUp.GetZombieType(zombie);
			switch (zType)
			{
			case "Creeper":
				LoadAndAttachHat (creeperHat, zombie);
				break;
				
			case "Screamer":
				LoadAndAttachHat (screamerHat, zombie);
				break;
				
			case "Hammer":
				LoadAndAttachHat (hammerHat, zombie);
				break;
				
			case "Lurker":
				LoadAndAttachHat (lurkerHat, zombie);
				break;
				
			case "Chunker":
				LoadAndAttachHat (chunkerHat, zombie);
				break;
				
			case "Lunger":
				LoadAndAttachHat (lungerHat, zombie);
				break;
				
			}
			
			
		}
		
	}
	
	
	/// <summary>
	/// A null or empty name means no hat, so nothing is spawned.
	/// </summary>
	void LoadAndAttachHat (string hatName, GameObject zombie)
	{
		if (hatName == null || hatName.Length == 0)
			return;
						

		GameObject obj = null;							// what to attach

		// The first prefab whose name equals hatName is used.
		foreach (GameObject prefab in prefabs)
		{
			if (prefab.name.CompareTo (hatName) == 0)
			{
				obj = prefab;
				break;
			}
		}		

		// A saved name that matches no prefab, such as a removed hat, puts nothing on.
		if (obj == null)
			return;
			
		// A copy is spawned so the prefab itself stays untouched, and its AttachObject component
		// places it on the zombie.
		obj = (GameObject)Instantiate (obj);
		AttachObject attach = obj.GetComponent<AttachObject>();
		attach.AttachTo (zombie);

	}
	
	
	
	/// <summary>
	/// Returns false and changes nothing if no level has started, one is already running, or none
	/// is owned.
	/// </summary>
	public bool UseInvulnerability() 
	{
		if (sceneMgr == null) return false;
		
		if (invulnerableTime > 0.0f) 
			return false;
		
		int invulnCount = StoreManager.CheckPlayerOwnsCount (invulnerableID, sceneMgr.prefManager);
		if (invulnCount <= 0)
			return false;
		
		StoreManager.AddToInventory (invulnerableID, -1, sceneMgr.prefManager);
		SpawnInvulnerability();
		// Counted down by Time.deltaTime, 3600 is an hour of play; it is set before the button
		// refresh so the button shows "none".
		invulnerableTime = 3600.0f;
		
		UpdateInvulnerableButton();
		
		Dictionary<string, string> flurryParams = new Dictionary<string, string>();
		flurryParams.Add ("Level", PrefManager.currentLevel);
		flurryParams.Add ("LevelTimeBeforeUse", ((int)sceneMgr.GetLevelTime()).ToString());
		flurryParams.Add ("BaitBrainsEarned", sceneMgr.awardedBaitBrains.ToString ());
		flurryParams.Add ("RetryAttempts", sceneMgr.prefManager.retryAttempts.ToString());
		flurryParams.Add ("ContinuousLevelsPlayed", sceneMgr.prefManager.continuousLevels.ToString());
		FlurryManager.ReportEvent ("Used Invulnerability", flurryParams);
		if (Application.isEditor) Debug.Log ("Used Invulnerability: time = " + ((int)sceneMgr.GetLevelTime()).ToString()
		                                     + " continuous = " + sceneMgr.prefManager.continuousLevels.ToString()
		                                     + " retries = " + sceneMgr.prefManager.retryAttempts.ToString());

		return true;
	}
	
	/// <summary>
	/// Only zombies parented under a ZombieContainer-tagged object get an effect, and the name set
	/// below lets a repeat call skip zombies that already carry one.
	/// </summary>
	public void SpawnInvulnerability()
	{
		GameObject[] zombies = GameObject.FindGameObjectsWithTag("Zombie");
		foreach (GameObject zombie in zombies)
		{
			if (zombie.transform.parent != null 
			    && zombie.transform.parent.CompareTag("ZombieContainer")
			    && zombie.transform.FindChild("FX_Invincizombie") == false)
			{
				GameObject zombieFX = (GameObject)Instantiate(prefabInvulnerable, Vector3.zero, Quaternion.identity);
				zombieFX.name = "FX_Invincizombie";
				zombieFX.transform.position = zombie.transform.position;
				AttachObject.AttachTo(zombieFX, zombie);
				_invulnerableFXList.Add (zombieFX);
			}
		}
	}
	
	void Update()
	{
		if (invulnerableTime > 0.0f)
		{
			invulnerableTime -= Time.deltaTime;
			if (invulnerableTime <= 0.0f)
			{
				invulnerableTime = 0.0f;
				foreach (GameObject fx in _invulnerableFXList)
				{
					// An effect may already be gone if its zombie was destroyed.
					if (fx != null)
					{
						// Destroy is deferred to the end of the frame, so unparenting first
						// removes the effect from the zombie's hierarchy at once.
						fx.transform.parent = null;
						Destroy (fx);
					}
				}
				UpdateInvulnerableButton();
			}
		}
	}
}
