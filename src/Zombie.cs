/*
 * Base behaviour for a zombie character. Start copies per-type tuning from tweakables into the
 * required Damageable, Walker and PathFollower components, and Update steers the Walker toward a
 * chosen human whenever the PathFollower has no path. Player input arrives through Tapped and
 * SetPath. A tap either swaps this zombie for the type selected in the SceneManager or, as
 * TweakableData sets, runs the timed Activate, StartCooldown and FinishCooldown cycle or toggles a
 * timed pause with star effects. Touching a human kills it, and after moves end, overlapping idle
 * zombies are pushed apart.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(Damageable))]
[RequireComponent(typeof(Walker))]
[RequireComponent(typeof(PathFollower))]

public abstract class Zombie : MonoBehaviour
{
	/// <summary>
	/// True only between Activate and StartCooldown; reported through IsActivated.
	/// </summary>
	protected bool isActivated;
	/// <summary>
	/// Once set by eating a human under DeactivateZombie, Update stops steering and Tapped can no
	/// longer Activate.
	/// </summary>
	protected bool hasFed;
	/// <summary>
	/// Set by Release; while a planning phase is in use, Update and Unpause keep the zombie still
	/// until this is true.
	/// </summary>
	protected bool isReleased;

	protected bool isPaused;
	
	public ZombieTweaks tweakables { get; protected set; }
	
	/// <summary>
	/// False from Activate until FinishCooldown, so a tap cannot restart the cycle while it is
	/// active or cooling down.
	/// </summary>
	protected bool canActivate = true;
	
	/// <summary>
	/// Human to walk toward when there is no drawn path; cleared on touching any human, and
	/// refilled by FindTarget only while null.
	/// </summary>
	protected GameObject target;
	
	private zombieWatcher zombieWatcher_script;
	private GameObject zombieContainer;
	private SceneManager sceneMgr;
	/// <summary>
	/// Set by MoveAwayFromZombie so that WalkerMoveComplete knows the finished move was an overlap
	/// push and re-checks for overlaps.
	/// </summary>
	private bool movingFromOverlap;
	
	public AudioClip soundSpawn;
	public AudioClip soundBonk;
	public AudioClip soundEatBrains;
	public AudioClip soundEatBrains2;
	public AudioClip soundDamage;
	public AudioClip soundDamage2;
	public AudioClip soundDeath;
	public AudioClip soundPathStart;
	public AudioClip soundPathEnd;

	public GameObject prefabBonkFX;
	public GameObject prefabStarFX;
	public GameObject prefabStarDropFX;

	private GameObject bonkFX;
	private GameObject starFX;
	public Vector3 BonkStarFXoffset = new Vector3(0, 1, 0);

	/// <summary>
	/// The three star bones of starFX; each slot is nulled once its star has dropped, so it drops
	/// only once.
	/// </summary>
	private GameObject[] fxStars = new GameObject[3];

	/// <summary>
	/// Pause countdown length and time left; UpdatePauseFX compares their ratio to decide which
	/// star to drop.
	/// </summary>
	private float MaxPauseTime;
	private float RemainingPauseTime;
	
	/// <summary>
	/// Raised on every timed bonk pause with the bonked zombie; static, so listeners hear all
	/// zombies.
	/// </summary>
	public static event Action<GameObject> ZombieBonk;
	private void OnZombieBonk(GameObject bonked)
	{
		if (ZombieBonk != null) ZombieBonk(bonked);
	}

	/// <summary>
	/// Reads tweakables straight away, so it must be assigned before Start runs.
	/// </summary>
	public virtual void Start ()
	{
		Damageable damageScript = GetComponent("Damageable") as Damageable;
		damageScript.SetHealth(tweakables.zombieHealth);
		damageScript.SetHitEffect(PrefabManager.getPrefabManager().hitEffectPrefab);
 
		Walker walkerScript = GetComponent("Walker") as Walker;
		walkerScript.moveSpeed = tweakables.zombieSpeed; 
		
		PathFollower pathScript = GetComponent("PathFollower") as PathFollower;
		pathScript.maxPathLength = tweakables.zombiePathLength;
 
		if(TweakableData.getTweakableData().usePlanningPhase)
		{
			// force zombies to remain stationary during planning phase, if we're using a planning phase
			walkerScript.enabled = false;
		}
		
		if(TweakableData.getTweakableData().zombieIdleBehavior == TweakableData.ZombieIdleBehaviorType.Wander)
		{
			gameObject.AddComponent<Wanderer>();
		}
		
		// Zombies spawned later by this class are parented here, and CheckForZombieOverlap scans
		// its children.
		zombieContainer = GameObject.FindGameObjectWithTag("ZombieContainer");
		sceneMgr = SceneManager.getSceneManager();
	}
 
	public void OnDeath()
	{
		sceneMgr.PlayAudioClip(soundDeath, transform.position, 1);
 
		Instantiate(PrefabManager.getPrefabManager().killZombieEffectPrefab, transform.FindChild("eyes").position, transform.rotation);
	}
 
	public void OnDamage()
	{
		// Picks either damage clip with even odds; values above 0.5 choose soundDamage.
		sceneMgr.PlayAudioClip((UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) ? soundDamage : soundDamage2, transform.position, 1);
	}
 
	/// <summary>
	/// If the SceneManager holds a selected type other than Creeper, this zombie is replaced by one
	/// of that type at the same position; otherwise the tap follows the configured tap behaviour.
	/// </summary>
	public virtual void Tapped()
	{
		Zombie.ZombieType zom = SceneManager.getSceneManager().getZombieType();
		if(zom != Zombie.ZombieType.Creeper)
		{
			GameObject newZom = null;
			PrefabManager manager = PrefabManager.getPrefabManager();
			// Destroy takes effect at the end of the frame, so transform is still readable for the
			// spawns below.
			Destroy(gameObject);
	
			switch(zom)
			{
			case Zombie.ZombieType.Chunker:
				newZom = (GameObject)Instantiate(manager.chunkerPrefab, transform.position, transform.rotation);
				// Each swap uses up one of the available zombies of that type.
				sceneMgr.availableChunkers--;
				break;
			case Zombie.ZombieType.Hammer:
				newZom = (GameObject)Instantiate(manager.hammerPrefab, transform.position, transform.rotation);
				sceneMgr.availableHammers--;
				break;
			case Zombie.ZombieType.Lunger:
				newZom = (GameObject)Instantiate(manager.lungerPrefab, transform.position, transform.rotation);
				sceneMgr.availableLungers--;
				break;
			case Zombie.ZombieType.Lurker:
				newZom = (GameObject)Instantiate(manager.lurkerPrefab, transform.position, transform.rotation);
				sceneMgr.availableLurkers--;
				break;
			case Zombie.ZombieType.Screamer:
				newZom = (GameObject)Instantiate(manager.screamerPrefab, transform.position, transform.rotation);
				sceneMgr.availableScreamers--;
				break;
			}
			newZom.transform.parent = zombieContainer.transform;
			// Selection resets to Creeper, so the next tap on any zombie uses the normal tap
			// behaviour.
			sceneMgr.setZombieType(Zombie.ZombieType.Creeper);
			sceneMgr.PlayAudioClip(newZom.GetComponent<Zombie>().soundSpawn, newZom.transform.position, 1);
			
			// Every object tagged ZombieCounter redraws its count after the availability change.
			GameObject[] zCounters = GameObject.FindGameObjectsWithTag("ZombieCounter");
			foreach (GameObject zCounter in zCounters)
			{
				zCounter.GetComponent<ZombieTypeCounter>().Refresh();	
			}
			return;
		}
		
		switch(TweakableData.getTweakableData().zombieTapBehavior)
		{
		case TweakableData.ZombieTapBehaviorType.Activate:
			// Activates only if no cooldown is running and the zombie has not fed.
			if(canActivate) if(!hasFed) Activate();
			break;
		case TweakableData.ZombieTapBehaviorType.PausePath:
			if(isPaused) Unpause();
			else Pause();
			break;
		}
	}
 
	/// <summary>
	/// Called when a drawn path ends; hands control to the Wanderer if that idle mode is set, then
	/// clears any overlap at the stopping point.
	/// </summary>
	public void PathFollowerMoveComplete()
	{
		if(TweakableData.getTweakableData().zombieIdleBehavior == TweakableData.ZombieIdleBehaviorType.Wander)
		{
			GetComponent<Wanderer>().enabled = true;
		}
		
		sceneMgr.PlayAudioClip(soundPathEnd, transform.position, 1);

		CheckForZombieOverlap();
	}
	
	public void WanderComplete()
	{
		CheckForZombieOverlap();
	}
	
	/// <summary>
	/// Only moves started by MoveAwayFromZombie trigger a re-check, so one push can chain on
	/// through a crowd of idle zombies.
	/// </summary>
	public void WalkerMoveComplete()
	{
		if(movingFromOverlap)
		{
			movingFromOverlap = false;
			CheckForZombieOverlap();
		}
	}
	
	/// <summary>
	/// Only siblings with no path are pushed, so zombies still following a drawn path are left
	/// alone; overlap means centre distance is below the sum of the two capsule radii.
	/// </summary>
	private void CheckForZombieOverlap()
	{
		foreach(Transform child in zombieContainer.transform)
		{
			if(child != transform)
			{
				if(child.GetComponent<PathFollower>().hasPath == false)
				{
					float myDist = Vector3.Distance(transform.position, child.position);
					float minDist = GetComponent<CapsuleCollider>().radius + child.GetComponent<CapsuleCollider>().radius;
					if(myDist < minDist)
					{
						child.GetComponent<Zombie>().MoveAwayFromZombie(gameObject);
					}
				}
			}
		 }
	}
	
	/// <summary>
	/// Sets the destination on the line from the other zombie through this one, at the sum of both
	/// radii plus 0.1 from the other. For example, with radii 0.5 and 0.5, the other at the origin
	/// and this zombie at (0.3,0,0), the destination is (1.1,0,0).
	/// </summary>
	public void MoveAwayFromZombie(GameObject otherZombie)
	{
		Vector3 newDest;
		newDest = transform.position - otherZombie.transform.position;
		newDest.Normalize();
		newDest *= GetComponent<CapsuleCollider>().radius + otherZombie.GetComponent<CapsuleCollider>().radius + .1f;
		newDest += otherZombie.transform.position; 
		
		movingFromOverlap = true;
		GetComponent<Walker>().SetDestination(newDest);
	}
	
	/// <summary>
	/// Ignored if already paused or while the pause menu is open.
	/// </summary>
	public void Pause()
	{
		if(isPaused) return;
		if(PauseMenu.isPaused) return;
				
		isPaused = true;
		SendMessage("OnPause", SendMessageOptions.DontRequireReceiver);
		
		GetComponent<Walker>().enabled = false;
		// While the left button is held the zombie is paused without sound, effects or timer, so
		// it stays paused until Unpause is called.
		if(!Input.GetMouseButton(0))
		{
			sceneMgr.PlayAudioClip(soundBonk, transform.position, 1);
			if(bonkFX == null && prefabBonkFX != null)
			{
				bonkFX = (GameObject)Instantiate(prefabBonkFX, Vector3.zero, Quaternion.identity);
				AttachObject.MoveTo(bonkFX, gameObject, "Bip01 Head");
			}
			
			if( starFX == null && prefabStarFX != null)
			{
				starFX = (GameObject)Instantiate(prefabStarFX, Vector3.zero, Quaternion.identity);
				AttachObject.AttachTo(starFX, gameObject, null);
				starFX.transform.localPosition = BonkStarFXoffset;
				fxStars[0] = AttachObject.GetChild(starFX, "Bone01");
				fxStars[1] = AttachObject.GetChild(starFX, "Bone02");
				fxStars[2] = AttachObject.GetChild(starFX, "Bone03");
			}
			
			
			GetComponent<Walker>().Bonk();
			
			// Starts the countdown that UpdatePauseFX runs down to an automatic Unpause.
			MaxPauseTime = TweakableData.getTweakableData().zombiePauseLength;
			RemainingPauseTime = MaxPauseTime;
			
			OnZombieBonk(gameObject);
		}
	}
	
	public void Unpause()
	{
		// Reverses Pause by removing the bonk and star effects and clearing the timer.
		if(!isPaused) return;
		
		isPaused = false;		
		SendMessage("OnUnpause", SendMessageOptions.DontRequireReceiver);
		
		if(bonkFX != null)
		{
			Destroy(bonkFX);
			bonkFX = null;
		}
		
		// remove head-bonk animation
		if(starFX != null)
		{
			Destroy(starFX);
			starFX = null;
			fxStars[0] = null;
			fxStars[1] = null;
			fxStars[2] = null;
		}
		
		MaxPauseTime = 0;
		RemainingPauseTime = 0;
		
		// During a planning phase the walker stays off until Release.
		GetComponent<Walker>().enabled = !TweakableData.getTweakableData().usePlanningPhase || isReleased;
		CancelInvoke("Unpause");
		
		// The start sound plays only if a drawn path is waiting to resume.
		if(GetComponent<PathFollower>().hasPath)
		{
			sceneMgr.PlayAudioClip(soundPathStart, transform.position, 1);	
		}
	}
	
	/// <summary>
	/// Ends the planning phase for this zombie: with planning in use it may now walk, and its
	/// PathFollower is locked.
	/// </summary>
	public void Release()
	{
		isReleased = true;
		if(TweakableData.getTweakableData().usePlanningPhase)
		{
			GetComponent<Walker>().enabled = true;	
			GetComponent<PathFollower>().locked = true;
		}
	}
	
	public bool HasFed()
	{
		return hasFed;	
	}
	
	public bool IsActivated()
	{
		return isActivated;	
	}
	
 
	// Respond to being tapped
	public virtual void Activate ()
	{
		canActivate = false;
		
		isActivated = true;
		GetComponent<Walker>().moveSpeed = tweakables.zombieActiveSpeed;
		
		
		GetComponentInChildren<SkinnedMeshRenderer>().materials[0].color = Color.blue;
		GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = Color.blue;
	 
		Invoke("StartCooldown", tweakables.zombieActiveTime);
	}
	
	/// <summary>
	/// Second step: cooldown speed and yellow tint, then FinishCooldown after zombieCooldownTime
	/// seconds.
	/// </summary>
	public virtual void StartCooldown()
	{
		isActivated = false;
		GetComponent<Walker>().moveSpeed = tweakables.zombieCooldownSpeed;
		
 		GetComponentInChildren<SkinnedMeshRenderer>().materials[0].color = Color.yellow;
		GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = Color.yellow;
	
		Invoke("FinishCooldown", tweakables.zombieCooldownTime);
	}
	
	/// <summary>
	/// Last step: back to base speed and grey tint, and activatable again.
	/// </summary>
	public virtual void FinishCooldown()
	{
		canActivate = true;
 
		GetComponentInChildren<SkinnedMeshRenderer>().materials[0].color = Color.grey;
		GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = Color.grey;
		GetComponent<Walker>().moveSpeed = tweakables.zombieSpeed;
	}
	
	/// <summary>
	/// Returns early while the pause menu is open, after feeding, or before release in a planning
	/// phase, so UpdatePauseFX and its countdown also wait in those cases.
	/// </summary>
	public virtual void Update()
	{
		if(PauseMenu.isPaused) return;
		
		if(hasFed)
		{
			return;
		}
		
		
		if(TweakableData.getTweakableData().usePlanningPhase && !isReleased) return;
			
			
		if(GetComponent<PathFollower>().hasPath == false)
		{
			// With no drawn path, the zombie re-aims at its target each frame; otherwise it looks
			// for one, and in MoveStraightAhead mode it steps one unit forward.
			if(target) GetComponent<Walker>().SetDestination(target.transform.position);
			else
			{
				FindTarget();
				if(TweakableData.getTweakableData().zombieIdleBehavior == TweakableData.ZombieIdleBehaviorType.MoveStraightAhead)	
				{
					GetComponent<Walker>().SetDestination( transform.position + transform.forward );
				}
			}
		}
		
		UpdatePauseFX();
	}
	/// <summary>
	/// Drops one star per stage as the remaining share of the pause falls. For example, with a 3
	/// second pause, 1.8 seconds left gives 0.6, which is under 0.66667 and drops star 2; under
	/// 0.33333 drops star 1, and under 0.01 drops star 0.
	/// </summary>
	public void UpdatePauseFX()
	{
		if(starFX != null && isPaused)
		{
			int iLoseStar = -1;
			if(RemainingPauseTime/MaxPauseTime < 0.01f ) iLoseStar = 0;
			else if(RemainingPauseTime/MaxPauseTime < 0.33333f ) iLoseStar = 1;
			else if(RemainingPauseTime/MaxPauseTime < 0.66667f ) iLoseStar = 2;
			
			if(iLoseStar >= 0 && fxStars[iLoseStar] != null)
			{
				GameObject starDrop = (GameObject)Instantiate(prefabStarDropFX);
				AttachObject.MoveTo(starDrop, fxStars[iLoseStar], null);
				fxStars[iLoseStar].SetActiveRecursively( false );
				fxStars[iLoseStar] = null;
			}
		
			// Once the time left reaches zero the zombie unpauses itself.
			RemainingPauseTime -= Time.deltaTime;
			if(RemainingPauseTime <= 0 && isPaused)
			{
				Unpause();
			}
		}
  	}
	
	/// <summary>
	/// Scans the children of HumanContainer for the nearest human. It becomes the target only in
	/// AttackNearestHuman mode, or when there is no path and it lies within
	/// zombieFinalLungeDistance; otherwise target stays unchanged.
	/// </summary>
	public virtual void FindTarget()
	{
		float fNearestTargetDistance = float.PositiveInfinity;
		GameObject containerHumans = GameObject.FindGameObjectWithTag("HumanContainer");
		if(containerHumans == null) return;
		
		foreach(Transform potentialTarget in containerHumans.transform)
		{
			float fDist = Vector3.Distance(potentialTarget.position, transform.position);
			if(fDist < fNearestTargetDistance)
			{
				fNearestTargetDistance = fDist;
				if(TweakableData.getTweakableData().zombieIdleBehavior == TweakableData.ZombieIdleBehaviorType.AttackNearestHuman ||
				   (GetComponent<PathFollower>().hasPath == false && fDist < TweakableData.getTweakableData().zombieFinalLungeDistance))
				{
					target = potentialTarget.gameObject;
				}
			}
		}
	}
 
	// Check collisions with other characters			
	public virtual void OnControllerColliderHit(ControllerColliderHit collision)
	{
		// Set only for the DeactivateZombie result, and acted on after the human has been handled.
		bool stopZombie = false;
		Collider other = collision.collider;
		
		// we can assume that this zombie is moving
		if(LayerMask.LayerToName(other.gameObject.layer) == "human")
		{
			Transform humanTrans = other.transform;
			// Cleared before the active check, so touching even an unspawned human makes the
			// zombie look for a new target.
			target = null;
			// Don't eat unspawned humans
			if(!other.gameObject.active) return;
			// Kill them
			other.gameObject.GetComponent<Human>().Kill();
			
			if(GameObject.Find("zombie_watcher") != null) {
				zombieWatcher_script = GameObject.Find("zombie_watcher").GetComponent<zombieWatcher>();
				StartCoroutine(zombieWatcher_script.trackHumanDeaths(gameObject));
			}
			
			// Each human eaten adds 20 money, and the score display is refreshed.
			SceneManager.getSceneManager().availableMoney += 20;
			GameObject score = GameObject.FindGameObjectWithTag("ScoreCounter");
			if(score)
			{ 
				score.GetComponent<ScoreCounter>().Refresh();
			}
		
			
			GameObject newZom = null;
			switch (TweakableData.getTweakableData().eatHumanResult)
			{
				case TweakableData.EatHumanResultType.DeactivateZombie:
				 	stopZombie = true;
					break;
				case TweakableData.EatHumanResultType.SpawnCreeper:
					newZom = (GameObject)Instantiate(PrefabManager.getPrefabManager().creeperPrefab, humanTrans.position, humanTrans.rotation);
					sceneMgr.PlayAudioClip(newZom.GetComponent<Zombie>().soundSpawn, humanTrans.position, 1);
					break;
				case TweakableData.EatHumanResultType.SpawnSameZombieType:
					newZom = (GameObject)Instantiate(this.gameObject, humanTrans.position, humanTrans.rotation);
					// StartCooldown followed right away by FinishCooldown leaves the clone at base
					// speed with a grey tint and able to activate; StartCooldown also queues one
					// more FinishCooldown.
					newZom.GetComponent<Zombie>().StartCooldown();
					newZom.GetComponent<Zombie>().FinishCooldown();
					break;
			}
			
			if(newZom)
			{
				// Parented into the container so overlap checks and later swaps see the new
				// zombie.
				newZom.transform.parent = zombieContainer.transform;
				
				
				if(sceneMgr != null && sceneMgr.inventoryManager != null &&
				sceneMgr.inventoryManager.invulnerableTime > 0)
				{
					sceneMgr.inventoryManager.SpawnInvulnerability();
				}
			}
			
		}
		
		if(stopZombie)
		{
			// Freezes the zombie for good: path following and walking stop, it turns red, and
			// CancelInvoke drops any pending cooldown step.
			hasFed = true;
			GetComponent<PathFollower>().enabled = false;
			GetComponent<Walker>().enabled = false;
			GetComponentInChildren<SkinnedMeshRenderer>().materials[0].color = Color.red;
			GetComponentInChildren<SkinnedMeshRenderer>().materials[1].color = Color.red;
			
			CancelInvoke();
		}
	}
	
	public virtual void SetPath(Vector3[] newPath)
	{	
		GetComponent<PathFollower>().SetPath(newPath, true);
 	}
	
	public void BaitBrainAwarded()
	{
		// Picks either brain-eating clip with even odds.
		sceneMgr.PlayAudioClip((UnityEngine.Random.Range(0.0f, 1.0f) > 0.5f) ? soundEatBrains : soundEatBrains2, transform.position, 1);		
	}
	
	public enum ZombieType
	{
		Creeper,
		Chunker,
		Hammer,
		Herder,
		Lunger,
		Lurker,
		Screamer,
	}
}
