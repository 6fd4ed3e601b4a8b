/*
 * Runs in each level scene. It makes sure a persistent zombie_apocalypse object exists, counts the
 * humans, and resets the shared counters. Death coroutines update those counters and raise static
 * events. When the last human dies it raises LevelWon and, after a delay, shows the won screen;
 * when no zombies remain it raises LevelLost and shows the lost screen. Start must run before
 * either coroutine because both use main_script and pauseMenu.
 */
using UnityEngine;
using System.Collections;

// 8-22-13:
//  Adding GameEvent (Actions) so I can listen for Game changes globally
public class zombieWatcher : MonoBehaviour 
{
	public GameObject zombie_apocalypse_prefab;
	private GameObject zombieApocalypse_temp;
	
	private int numHumans;
	private int _maxHumans;
	private zombieApocalypse main_script;

	//How long to wait before showing the level summary
	public float delayBeforeLevelSummary = 0f;	
	private levelSummary levelSummary_script;

	private GameObject pauseMenu;
	
	public GameObject level_summary_prefab;

	/* Game Events */
	public static event System.Action<string, int, int> LevelWon;
	public static event System.Action<string> LevelLost;
	public static event System.Action<GameObject> ZombieDeath;
	public static event System.Action<GameObject> HumanDeath;

	private void OnLevelWon()
	{
		// The null check skips raising the event when no listener has subscribed.
		if (LevelWon != null)
		{
			LevelWon(PrefManager.currentLevel, _maxHumans, SceneManager.getSceneManager().awardedBaitBrains);
		}
	}

	private void OnLevelLost()
	{
		if (LevelLost != null)
		{
			LevelLost(PrefManager.currentLevel);
		}
	}

	private void OnZombieDeath(GameObject attacker)
	{
		if (ZombieDeath != null)
		{
			ZombieDeath(attacker);
		}
	}

	private void OnHumanDeath(GameObject attacker)
	{
		if (HumanDeath != null)
		{
			HumanDeath(attacker);
		}
	}

	
	public void Start()
	{
		if(GameObject.Find ("zombie_apocalypse") == null)
		{
			zombieApocalypse_temp = (GameObject)Instantiate(zombie_apocalypse_prefab, Vector3.zero, Quaternion.identity);
			// The name must be set here because the Find just below and other scripts look this
			// object up by that exact name.
			zombieApocalypse_temp.name = "zombie_apocalypse";
		}
			
		pauseMenu = GameObject.Find ("Pause");
		
		numHumans = GameObject.FindGameObjectsWithTag("Human").Length;
		// _maxHumans keeps the starting human count, which is passed to LevelWon subscribers.
		_maxHumans = numHumans;
		main_script = GameObject.Find ("zombie_apocalypse").GetComponent<zombieApocalypse>();
		main_script.setStartingZombies();
	}

	/// <summary>
	/// This is an iterator, so its body runs only when started with StartCoroutine.
	/// </summary>
	public IEnumerator trackHumanDeaths(GameObject attacker)
	{
		main_script.setNumHumansDefeated();
		numHumans--;

		OnHumanDeath(attacker);
		
		if(numHumans <= 0)
		{
			OnLevelWon();

			yield return new WaitForSeconds(delayBeforeLevelSummary);
			pauseMenu.GetComponent<PauseMenu>().ShowWonGame();
		}
	}
	

	public IEnumerator trackZombieDeaths(GameObject attacker)
	{
		main_script.setNumZombiesLost();

		OnZombieDeath(attacker);
		
		// The remaining count comes from the shared counters, so losses from earlier in the level
		// are included.
		if(main_script.getNumZombiesRemaining() <= 0)
		{
			OnLevelLost();

			yield return new WaitForSeconds(delayBeforeLevelSummary);
			pauseMenu.GetComponent<PauseMenu>().ShowLostGame();
		}
	}
}
