/*
 * Spawns the player's whole stock of zombies at this entrance, lines them up behind it, and then
 * hands them a path. Deploy runs DelayedDeploy as a coroutine. That coroutine drains each
 * SceneManager availability counter to zero and parents every new zombie under the
 * ZombieContainer. It then refreshes the type counters and, one frame later, calls SetPath on the
 * batch.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EntranceArea : MonoBehaviour
{
	/// <summary>
	/// Points at the most recent deploy's zombies, because each DelayedDeploy replaces it with a
	/// fresh list.
	/// </summary>
	private List<GameObject> deployedZombies = new List<GameObject>();

	/// <summary>
	/// Each Deploy starts a new coroutine with its own list of deployed zombies, so overlapping
	/// deploys each give the path to their own batch.
	/// </summary>
	public void Deploy(Vector3[] newPath)
	{
		this.StartCoroutine(this.DelayedDeploy(newPath));
	}

	private IEnumerator DelayedDeploy(Vector3[] newPath)
	{
		SceneManager sm = SceneManager.getSceneManager();
		Vector3 spawnPos = base.transform.position;
		GameObject zContainer = GameObject.FindGameObjectWithTag("ZombieContainer");
		// The batch keeps this call's list even if a later Deploy reassigns deployedZombies before
		// the frame wait ends.
		List<GameObject> batch = this.deployedZombies = new List<GameObject>();
		// Types spawn in a fixed order: creepers, chunkers, hammers, lungers, lurkers, then
		// screamers. Each one sits 2.5 units farther back along -forward. For example, 2 creepers
		// and then 1 chunker stand 0, 2.5 and 5 units behind the entrance.
		while (sm.availableCreepers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().creeperPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableCreepers--;
		}
		while (sm.availableChunkers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().chunkerPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableChunkers--;
		}
		while (sm.availableHammers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().hammerPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableHammers--;
		}
		while (sm.availableLungers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().lungerPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableLungers--;
		}
		while (sm.availableLurkers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().lurkerPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableLurkers--;
		}
		while (sm.availableScreamers > 0)
		{
			GameObject newZombie = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().screamerPrefab, spawnPos, base.transform.rotation);
			newZombie.transform.parent = zContainer.transform;
			this.deployedZombies.Add(newZombie);
			spawnPos -= 2.5f * base.transform.forward;
			sm.availableScreamers--;
		}
		// Counters are refreshed after every availability count has reached zero, so they show the
		// emptied stock.
		GameObject[] counters = GameObject.FindGameObjectsWithTag("ZombieCounter");
		foreach (GameObject counter in counters)
		{
			counter.GetComponent<ZombieTypeCounter>().Refresh();
		}
		// Waiting one frame puts SetPath after Unity has run Start on the new zombies.
		yield return null;
		foreach (GameObject zombie in batch)
		{
			zombie.GetComponent<Zombie>().SetPath(newPath);
		}
		yield break;
	}
}
