/*
 * A pickup that zombies collect, with an optional countdown shown by a spawned timer object
 * parented to it. Start creates the timer when brainTime is positive, Update counts _timeLeft down
 * while the game is not paused, and the timer object's disappearance is the expiry signal. On
 * expiry FadeOutAndDestroy hides the brain and sends BaitBrainExpired to the object found as
 * "SceneManager". A trigger contact with a "Zombie"-tagged collider sends BaitBrainAwarded
 * instead. The LevelStarted subscription is made in Awake and removed in OnDestroy.
 */
using UnityEngine;


public class BaitBrain : MonoBehaviour
{
    public GameObject prefabToSpawn;
    public GameObject spotShadow;
    public AudioClip soundOnPickup;
    public GameObject baitTimerPrefab;
    public float pitchDeltaPerBrain = .25f;
    private GameObject sceneManager;
    private GameObject pauseTimer;
    public float brainTime = 0.0f;
    private float _timeLeft;
    
    public float destroyTime = 1.0f;
    
    void Awake()
    {
        SceneManager.LevelStarted += OnLevelStarted;
    }
    
    void Start()
    {
        // Found by name; TimerExpired, FadeOutAndDestroy and OnTriggerEnter all use this reference
        // without a null check.
        sceneManager = GameObject.Find("SceneManager");
        
        if (brainTime > 0.0f) {
            // The timer spawns at the brain's position and is parented so it moves and is
            // destroyed with the brain.
            pauseTimer = (GameObject)Instantiate(baitTimerPrefab, gameObject.transform.position, Quaternion.identity);
            if (pauseTimer != null) {
                pauseTimer.transform.parent = gameObject.transform;
                
                AnimationManager anim = pauseTimer.GetComponent<AnimationManager>();
                if (anim == null) {
                    anim = pauseTimer.AddComponent<AnimationManager>();
                }
                // Playback speed is inversely proportional to brainTime: a brainTime of 4 seconds
                // gives a speed of 0.5.
                anim.SetAnimSpeed(2.0f / brainTime);

                // The countdown starts only when the timer object exists; otherwise the first
                // Update sees a null timer and expires the brain at once.
                _timeLeft = brainTime;
            }
        }
    }
    
    void OnDestroy() {
        SceneManager.LevelStarted -= OnLevelStarted;
    }
    
    /// <summary>
    /// Each level start restores the full countdown.
    /// </summary>
    private void OnLevelStarted(object obj, System.EventArgs args) {
        _timeLeft = brainTime;
    }
    
    void Update()
    {
        // Once the timer object is gone, the brain expires once and this script stops.
        if (pauseTimer == null && brainTime > 0.0f) {
            // Time out
            TimerExpired();
            // Disabling stops Update from calling TimerExpired again every frame, since pauseTimer
            // stays null.
            enabled = false;
        }
        else if (pauseTimer != null && !PauseMenu.isPaused) {
            // The countdown is frozen while PauseMenu.isPaused is set.
            _timeLeft -= Time.deltaTime;
            if (_timeLeft <= 0.0f) {
                Destroy(pauseTimer);
                // Destroying and clearing the timer here lets the first branch of Update handle
                // expiry on the next frame.
                pauseTimer = null;
            }
        }
    }
    
    /// <summary>
    /// Destroys the timer if it is still present, then fades out.
    /// </summary>
    public void TimerExpired()
    {
        if (pauseTimer != null) {
            Destroy(pauseTimer);
        }
        FadeOutAndDestroy();
    }
    
    /// <summary>
    /// Uses the length of a "die" clip from a child Animation as the destroy delay when one exists;
    /// otherwise destroyTime keeps its set value (1 second by default).
    /// </summary>
    public void FadeOutAndDestroy()
    {
        // Safty - turn off collider while destroying
        GetComponent<Collider>().enabled = false;

        Animation anim = GetComponentInChildren<Animation>();
        if (anim != null) {
            AnimationClip clip = anim.GetClip("die");
            if (clip != null) {
                anim.Play("die");
                destroyTime = clip.length;
            }
        }

        if (spotShadow != null) {
            spotShadow.active = false;
        }
        sceneManager.SendMessage("BaitBrainExpired", SendMessageOptions.DontRequireReceiver);
        Destroy(gameObject, destroyTime);
    }

    void OnTriggerEnter(Collider other) {
        if(other.gameObject.tag == "Zombie") {
            if (pauseTimer != null) {
                Destroy(pauseTimer);
            }
            // Pitch rises with the awarded count read before the messages below are sent: with a
            // delta of 0.25 and 2 awarded brains, pitch is 1.5.
            float pitch = 1.0f + (pitchDeltaPerBrain * sceneManager.GetComponent<SceneManager>().awardedBaitBrains);
            sceneManager.GetComponent<SceneManager>().PlayAudioClip(soundOnPickup, transform.position, pitch);
            other.gameObject.SendMessage("BaitBrainAwarded", SendMessageOptions.DontRequireReceiver);
            sceneManager.SendMessage("BaitBrainAwarded", SendMessageOptions.DontRequireReceiver);

            // Destroy takes effect at the end of the frame, so transform is still readable for the
            // spawn below.
            Destroy(gameObject);
            if (prefabToSpawn != null) {
                Instantiate(prefabToSpawn, transform.position, transform.rotation);
            }
       }
    }
}
