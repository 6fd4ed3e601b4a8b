/*
 * Runs a human that patrols or wanders until a zombie is targeted, then turns toward it and shoots
 * it. Start sets up the weapon settings, the awareness radius and the vision cone. Zombies
 * reported by the awareness trigger go into a list. The CheckTarget coroutine scans that list one
 * zombie per frame and picks the closest zombie it can see past walls, or an activated Screamer as
 * a fallback. While a target exists, Update turns the human toward it, patrol movement is switched
 * off, and AttemptToShoot fires once the shot delay has passed. Running out of ammo starts a timed
 * reload that pauses targeting until EndReload, and killed zombies are broadcast to every human so
 * each drops them from its list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Walker))]
[RequireComponent(typeof(PathFollower))]
[RequireComponent(typeof(Guard))]
public class Human : MonoBehaviour {
    /// <summary>
    /// Path this human loops along; SetPath sets it, and PathFollowerMoveComplete reads it again to
    /// restart the route.
    /// </summary>
    public Path patrolPath {
        get;
        set;
    }
    /// <summary>
    /// Declaration order matters: RTDHumanSpawner upgrades a weapon only while it compares below
    /// AutomaticRifle, so AutomaticRifle, SniperRifle, AutomaticShotgun and Unarmed are never
    /// upgraded there.
    /// </summary>
    public enum WeaponType {
        Pistol,
        Revolver,
        SemiAutomatic,
        Rifle,
        Shotgun,
        AutomaticRifle,
        SniperRifle,
        AutomaticShotgun,
        Unarmed
    };

    public WeaponType weapon;
    /// <summary>
    /// Settings for the current weapon, looked up in Start and again on every OnDrawGizmos call.
    /// </summary>
    public WeaponTweaks tweakables {
        get;
        private set;
    }

    /// <summary>
    /// Turn rate in radians per second, the unit Vector3.RotateTowards expects in Update.
    /// </summary>
    private float rotSpeed;
    /// <summary>
    /// Time.time of the last shot fired; CheckTarget waits until delayBetweenShots has passed since
    /// then.
    /// </summary>
    private float timeOfLastShot;
    /// <summary>
    /// On-screen ammo counter, created on the first shot and destroyed by Kill.
    /// </summary>
    private GameObject ammoCounter;
    public int ammoCount{
        get;
        set;
    }
    /// <summary>
    /// Held for the length of a reload; CheckTarget neither scans nor fires while it is set.
    /// </summary>
    private bool isReloading;

    public GameObject rigidBodyWeapon;
    public AudioClip soundAlert;
    public AudioClip soundReload1;
    public AudioClip soundReload2;
    public AudioClip soundReloaded;
    public AudioClip soundZombieKill;
    public AudioClip soundWeaponFire;
    public AudioClip soundEatenByZombie;
    public AudioClip[] soundAlertVariants;
    
    private GameObject animator;
    private GameObject target;
    private GameObject awarenessRadius;
    private GameObject visionCone;
    private Transform eyes;
    private SceneManager sceneMgr;
    /// <summary>
    /// Sound object for the reload clip, kept so Kill can stop it in the middle of a reload.
    /// </summary>
    private GameObject goReloadSFX;
    /// <summary>
    /// Zombies currently inside the awareness trigger, in arrival order; targets are chosen only
    /// from these.
    /// </summary>
    private List<GameObject> zombiesInRadius = new List<GameObject>();
    /// <summary>
    /// Zombies reported killed during the current firing pass; emptied right after they are
    /// broadcast.
    /// </summary>
    private List<GameObject> zombiesKilledThisFrame = new List<GameObject>();
    
    /// <summary>
    /// Removes this human when a zombie gets it. Stops any reload sound still playing, plays the
    /// eaten sound, drops the physics weapon prop and the kill effect at the eyes, removes the ammo
    /// counter, then destroys the object.
    /// </summary>
    public void Kill() {
        if (goReloadSFX != null) {
            goReloadSFX.GetComponent<AudioSource>().Stop();
        }
        sceneMgr.PlayAudioClip(soundEatenByZombie,
                               transform.position);
        if (rigidBodyWeapon) {
            Instantiate(rigidBodyWeapon,
                        transform.FindChild("eyes").position,
                        transform.rotation);
        }
        Instantiate(PrefabManager.getPrefabManager().killHumanEffectPrefab,
                    transform.FindChild("eyes").position,
                    transform.rotation);
        if (ammoCounter) {
            Destroy(ammoCounter);
        }
        Destroy(gameObject);
        gameObject.SetActive(false);
    }

    private void Start() {
        animator = GameObjectUtil.FindChildWithTag(gameObject, "AnimatedModel");

        // The weapon settings are read first because the ammo count, vision cone and awareness
        // radius below are all sized from them.
        tweakables = GetWeaponTweaks();
        ammoCount = tweakables.ammoCount;
        // With a settings count of 0 the count starts at -1 and each shot moves it to -2, -3 and
        // so on, so the != 0 test in AttemptToShoot keeps passing and no reload happens.
        if(ammoCount == 0) {
            //make ammo count infinite
            ammoCount = -1;
        }
        // humanTurnRateDPS is in degrees per second: 90 becomes about 1.57 radians per second,
        // roughly 0.026 radians per frame at 60 frames per second.
        rotSpeed = Mathf.Deg2Rad *
            TweakableData.getTweakableData().humanTurnRateDPS;
        eyes = transform.FindChild("eyes");

        // Unarmed humans skip this, so visionCone stays null for them; the reload code that hides
        // it is reached only by armed humans.
        if (weapon != WeaponType.Unarmed) {
            visionCone = transform.FindChild("visionCone").gameObject;
            visionCone.GetComponent<DynamicVisionCone>().radius =
                tweakables.awarenessRange;
            // The cone takes a half angle: a firingArc of 90 gives 45 degrees to each side of
            // forward.
            visionCone.GetComponent<DynamicVisionCone>().firingArc =
                tweakables.firingArc / 2f;
        }

        awarenessRadius = transform.FindChild("awarenessRadius").gameObject;
        // The scale is twice the awareness range on x and z, a diameter, with y left at 1.
        awarenessRadius.transform.localScale =
            new Vector3(2f * tweakables.awarenessRange, 1f,
                        2f * tweakables.awarenessRange);
        // Only the mesh renderer is turned off; the awarenessRadius object itself stays active.
        if (!TweakableData.getTweakableData().showAwarenessRadius) {
            awarenessRadius.GetComponent<MeshRenderer>().enabled = false;
        }

        // A Scanner is added only when scanning is enabled and none is attached yet, so a Scanner
        // already on the object is kept.
        if (TweakableData.getTweakableData().humanScanningTweaks.
                                         enableHumanScanning &&
                                            !GetComponent<Scanner>()) {
            gameObject.AddComponent<Scanner>();
        }

        // A patrol path takes priority, and a Wanderer is added only when there is none, so a path
        // given through SetPath before Start decides the behaviour.
        if (patrolPath) {
            GetComponent<PathFollower>().SetPath(patrolPath.nodes.ToArray(),
                                                 false);
        } else if (TweakableData.getTweakableData().wanderingTweaks.
                                                     enableHumanWandering) {
            gameObject.AddComponent<Wanderer>();
        }
            
        sceneMgr = SceneManager.getSceneManager();
    }

    /// <summary>
    /// Stores the path and hands its nodes to PathFollower at once; TowerBuilder overrides this to
    /// record its destination first.
    /// </summary>
    public virtual void SetPath(Path newPath) {
        patrolPath = newPath;
        GetComponent<PathFollower>().SetPath(patrolPath.nodes.ToArray(),
                                             false);
    }

    /// <summary>
    /// While a Guard with guard points is present, the patrol route is not restarted here.
    /// </summary>
    public virtual void PathFollowerMoveComplete() {
        if (GetComponent<Guard>().patrolSequence.Length > 0) {
            return;
        }
        // Otherwise the same nodes are handed back, so the human walks its route again from the
        // start each time it finishes.
        GetComponent<PathFollower>().SetPath(patrolPath.nodes.ToArray(), false);
    }

    private void Update() {
        if (PauseMenu.isPaused) {
            return;
        }

        // Only turns and never moves. The target's height is flattened to this human's so the
        // rotation stays level, and each frame's turn is capped at rotSpeed times the frame time.
        if (target != null) {
            Vector3 targetPos = target.transform.position;
            targetPos.y = transform.position.y;
            gameObject.transform.forward =
                Vector3.RotateTowards(gameObject.transform.forward,
                                      targetPos - transform.position,
                                      Time.deltaTime * rotSpeed, 0f);
        }
    }

    /// <summary>
    /// Maps each WeaponType to its settings block in TweakableData; only a value outside the
    /// declared members reaches the default branch.
    /// </summary>
    private WeaponTweaks GetWeaponTweaks() {
        switch (weapon) {
        case WeaponType.Pistol:
            return TweakableData.getTweakableData().pistolTweaks;
        case WeaponType.Revolver:
            return TweakableData.getTweakableData().revolverTweaks;
        case WeaponType.SemiAutomatic:
            return TweakableData.getTweakableData().semiAutomaticTweaks;
        case WeaponType.Rifle:
            return TweakableData.getTweakableData().rifleTweaks;
        case WeaponType.Shotgun:
            return TweakableData.getTweakableData().shotgunTweaks;
        case WeaponType.AutomaticRifle:
            return TweakableData.getTweakableData().automaticRifleTweaks;
        case WeaponType.SniperRifle:
            return TweakableData.getTweakableData().sniperRifleTweaks;
        case WeaponType.AutomaticShotgun:
            return TweakableData.getTweakableData().automaticShotgunTweaks;
        case WeaponType.Unarmed:
            return TweakableData.getTweakableData().unarmedTweaks;
        default:
            DevConsole.LogError("WeaponType not implemented");
            return null;
        }
    }

    private void OnDrawGizmos() {
        // The settings are looked up again because gizmos are drawn in the editor, where Start may
        // not have run.
        tweakables = GetWeaponTweaks();

        if (!TweakableData.getTweakableData().ignoreAwarenessRadius) {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireSphere(transform.position,
                                  tweakables.awarenessRange);
        }

        Gizmos.color = Color.red;
        // A copy of the rotation is turned by half the firing arc to one side, then back by the
        // full arc to the other. With a firingArc of 60, the two red rays sit at +30 and -30
        // degrees of yaw, each awarenessRange long.
        Quaternion right = new Quaternion(transform.rotation.x,
                                          transform.rotation.y,
                                          transform.rotation.z,
                                          transform.rotation.w);
        right.eulerAngles += new Vector3(0, tweakables.firingArc / 2, 0);
        Gizmos.DrawRay(transform.position,
                       tweakables.awarenessRange * (right * Vector3.forward));

        right.eulerAngles += new Vector3(0, -1 * tweakables.firingArc, 0);
        Gizmos.DrawRay(transform.position,
                       tweakables.awarenessRange * (right*Vector3.forward));
    }

    /// <summary>
    /// Called by HumanAwarenessRadius for any collider that enters the trigger.
    /// </summary>
    public void ZombieEnteredAwareness(GameObject zombie)
    {
        zombiesInRadius.Add(zombie);

        int length = soundAlertVariants.Length;

        // A random variant is played when any exist; soundAlert is used only when the array is
        // empty.
        if (length>0)
        {
            sceneMgr.PlayAudioClip(soundAlertVariants[Random.Range(0,length)],
                                   transform.position);
        }
        else {
            sceneMgr.PlayAudioClip(soundAlert,
                                   transform.position);
        }

        // Stopping by name before starting keeps a single CheckTarget loop running. A string-based
        // StopCoroutine only stops coroutines started by name, which is why both calls use the
        // string.
        StopCoroutine("CheckTarget");
        StartCoroutine("CheckTarget");
    }

    /// <summary>
    /// Also reached through the broadcast in CheckTarget whenever any human kills a zombie, so
    /// every human drops the dead zombie from its list.
    /// </summary>
    public void ZombieExitedAwareness(GameObject zombie) {
        if (target == zombie) {
            target = null;
        }
        zombiesInRadius.Remove(zombie);
        StopCoroutine("CheckTarget");
        // With the list empty, patrol behaviour comes back: Guard, Scanner when scanning is on,
        // and Walker only for objects tagged Human. Otherwise the loop restarts on the remaining
        // zombies.
        if (zombiesInRadius.Count == 0) {
            gameObject.GetComponent<Guard>().enabled = true;
            if (TweakableData.getTweakableData().humanScanningTweaks.
                                                enableHumanScanning) {
                gameObject.GetComponent<Scanner>().enabled = true;
            }
            if (CompareTag("Human")) {
                GetComponent<Walker>().enabled = true;
            }
        } else {
            StartCoroutine("CheckTarget");
        }
    }

    /// <summary>
    /// Runs until it is stopped by name. Each pass rescans the list and yields a frame after every
    /// zombie it checks, so a pass over five zombies spans five frames. It then sets the movement
    /// components, waits out the shot delay and fires.
    /// </summary>
    IEnumerator CheckTarget() {
        while (true) {
            // closestDist resets on each pass but target does not, so an earlier target stays
            // until a visible zombie replaces it or it is cleared below.
            float closestDist = Mathf.Infinity;
            GameObject activeScreamer = null;

            // During a pause or a reload the loop idles one frame at a time.
            if (PauseMenu.isPaused || isReloading) {
                yield return null;
                continue;
            }

            foreach (GameObject z in zombiesInRadius) {
                Vector3 zombiePos = z.transform.FindChild("eyes").position;
                Lurker l = z.GetComponent<Lurker>();
                if (l && l.IsActivated()) {
                    if (target == z) {
                        target = null;
                    }
                    continue;
                }
                Screamer s = z.GetComponent<Screamer>();
                // An activated Screamer ends the scan at once; it becomes the target only if no
                // visible zombie was found before it.
                if (s && s.IsActivated()) {
                    activeScreamer = z;
                    break;
                }
                // With ignoreAwarenessRadius set, zombies outside the firing arc are skipped. A
                // firingArc of 90 allows up to 45 degrees off forward, measured from the eyes.
                if (TweakableData.getTweakableData().ignoreAwarenessRadius &&
                    Vector3.Angle(transform.forward,
                    zombiePos - transform.FindChild("eyes").position) >
                    tweakables.firingArc / 2f) {
                    continue;
                }
                Debug.DrawLine(eyes.position, zombiePos);
                // The bit shift builds a mask holding only the wall layer. A wall between the eyes
                // blocks sight, and a blocked current target is cleared.
                if (Physics.Linecast(eyes.position,
                                     zombiePos,
                                     1 << LayerMask.NameToLayer("wall"))) {
                    if (target == z) {
                        target = null;
                    }
                } else {
                    float currDist = Vector3.Distance(zombiePos, eyes.position);
                    if (currDist < closestDist) {
                        closestDist = currDist;
                        target = z;
                    }
                }
                yield return null;
            }

            if(!target && activeScreamer)
            {
                target = activeScreamer;
            }

            // Target has been chosen.

            if (target) {
                // Having a target switches off patrol movement; the else branch turns it back on
                // when nothing is targeted.
                gameObject.GetComponent<Guard>().enabled = false;
                if (TweakableData.getTweakableData().humanScanningTweaks.
                                                    enableHumanScanning) {
                    GetComponent<Scanner>().enabled = false;
                }
                if (CompareTag("Human")) {
                    GetComponent<Walker>().enabled = false;
                }
                
                if(weapon == WeaponType.Unarmed)
                {
                    animator.animation.CrossFade("idle_scared");
                }
            } else {
                gameObject.GetComponent<Guard>().enabled = true;
                if (TweakableData.getTweakableData().humanScanningTweaks.
                                                    enableHumanScanning) {
                    GetComponent<Scanner>().enabled = true;
                }
                if (CompareTag("Human")) {
                    GetComponent<Walker>().enabled = true;
                }
                
                if(weapon == WeaponType.Unarmed)
                {
                    animator.animation.CrossFade("idle");
                }
            }

            // Can't shoot while the gun is still recovering.
            float timeSinceLastShot = Time.time - timeOfLastShot;
            // Example: with a delayBetweenShots of 1.5 and a shot 0.5 seconds ago, the wait is 1
            // second; otherwise only one frame passes.
            if (timeSinceLastShot < tweakables.delayBetweenShots) {
                yield return new WaitForSeconds(tweakables.delayBetweenShots -
                                                timeSinceLastShot);
            } else {
                yield return null;
            }

            if (PauseMenu.isPaused) {
                yield return null;
                continue;
            }

            if (target) {
                // In this mode every listed zombie gets its own AttemptToShoot, each with its own
                // range, wall, arc and ammo checks, and each shot costs a round.
                if (tweakables.shotHitsAllZombiesInArc) {
                    foreach (GameObject z in zombiesInRadius) {
                        AttemptToShoot(z);
                    }
                } else {
                    AttemptToShoot(target);
                }

                // Kills are sent to every human under the HumanContainer, this one included, after
                // the shooting loop. The handler removes entries from zombiesInRadius, the list
                // that loop walks over.
                foreach (GameObject z in zombiesKilledThisFrame) {
                    GameObject hContainer = 
                        GameObject.FindGameObjectWithTag("HumanContainer");
                    hContainer.BroadcastMessage("ZombieExitedAwareness",
                                                z);
                }
                zombiesKilledThisFrame.Clear();
            }
        }

    }

    /// <summary>
    /// Fires one shot at potentialTgt only when it is closer than the awareness range, no wall
    /// blocks the eyes, it lies within half the firing arc of forward, and ammo is nonzero.
    /// </summary>
    private void AttemptToShoot(GameObject potentialTgt) {
        if (weapon == WeaponType.Unarmed) {
            //No AI for unarmed civilians
            return;
        }

        Lurker l = potentialTgt.GetComponent<Lurker>();
        if (l && l.IsActivated()) {
            return;
        }

        if (Vector3.Distance(potentialTgt.transform.FindChild("eyes").position,
                             eyes.position) <
                GetWeaponTweaks().awarenessRange &&
            !Physics.Linecast(eyes.position,
                              potentialTgt.transform.FindChild("eyes").position,
                              1 << LayerMask.NameToLayer("wall")) &&
            Vector3.Angle(transform.forward,
                          potentialTgt.transform.position
                          - transform.position) < tweakables.firingArc / 2f &&
            ammoCount != 0) {
            if (animator)
            {
                animator.animation.CrossFade("fire");
                animator.animation.CrossFadeQueued("idle_alert");
            }
            sceneMgr.PlayAudioClip(soundWeaponFire,
                                   transform.position);
            // The counter is created on the first shot and sized to the full magazine.
            if (!ammoCounter) {
                ammoCounter = AmmoCounter.ShowAmmoCounter(this,
                                            tweakables.ammoCount);
            }
            ammoCounter.GetComponent<AmmoCounter>().Fire();
            bool killHit = false;
            ammoCount--;
            timeOfLastShot = Time.time;
            Damageable targDmgable = 
                    potentialTgt.GetComponent<Damageable>();
            // A true result from ApplyDamage counts as a kill and is queued for the broadcast in
            // CheckTarget.
            if (targDmgable.ApplyDamage(GetWeaponTweaks().damage)) {
                zombiesKilledThisFrame.Add(potentialTgt);
                killHit = true;
                sceneMgr.PlayAudioClip(soundZombieKill,
                                       transform.position);
                // Deaths are tracked only when an object named zombie_watcher exists in the scene.
                if (GameObject.Find("zombie_watcher") != null) {
                    zombieWatcher zW = 
                        GameObject.Find("zombie_watcher")
                        .GetComponent<zombieWatcher>();
                    StartCoroutine(zW.trackZombieDeaths(gameObject));
                }
            }
            // Only an exact 0 starts a reload, so unlimited counts below 0 never get here.
            // Example: a magazine of 6 reloads right after the sixth shot.
            if (ammoCount == 0) {
                if (animator)
                {
                    animator.animation.CrossFade("reload");
                    animator.animation.CrossFadeQueued("idle_alert");
                }
                
                GetComponent<Walker>().enabled = false;

                ammoCounter.GetComponent<AmmoCounter>().
                            Reload(tweakables.ammoCount);

                // Hiding the vision cone and setting isReloading pause targeting until EndReload
                // runs reloadTime seconds later.
                visionCone.SetActive(false);

                Invoke("EndReload", tweakables.reloadTime);
                isReloading = true;
                // The reload sound plays only when this shot did not kill, picked 50/50 between
                // two clips, and is kept so Kill can stop it.
                if (!killHit) {
                    goReloadSFX = sceneMgr.PlayAudioClip(Random.Range(0f, 1f)>0.5f ? soundReload1 : soundReload2,
                                                         transform.position);
                }
            }
        }
    }

    /// <summary>
    /// Undoes the reload state set in AttemptToShoot: refills the full magazine, shows the cone
    /// again and lets CheckTarget resume.
    /// </summary>
    private void EndReload() {
        sceneMgr.PlayAudioClip(soundReloaded,
                               transform.position);
        GetComponent<Walker>().enabled = true;
        ammoCount = tweakables.ammoCount;
        visionCone.SetActive(true);
        isReloading = false;
    }
}
