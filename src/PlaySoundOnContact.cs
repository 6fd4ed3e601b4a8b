/*
 * Plays a clip through the scene manager when this object is hit, entered as a trigger, or sent
 * ReportCollision, counting only colliders with the given tag. Sounds are spaced at least
 * DelayBetweenSounds apart, and PlayOnce limits them to one.
 */
using UnityEngine;

public class PlaySoundOnContact : MonoBehaviour {

	public bool PlayOnce = false;
	public AudioClip sound;
	public float DelayBetweenSounds = 0.0f;
	public string tagCollider;

	private float lastContactTime;
	private SceneManager sceneMgr;
	private bool HasPlayed = false;
	
	// Use this for initialization
	void Start () 
	{
		sceneMgr = SceneManager.getSceneManager();
		lastContactTime = Time.timeSinceLevelLoad;
	}
	
	void OnCollisionEnter (Collision collision) 
	{
		// An empty or null tag matches any collider.
		if (tagCollider == null || tagCollider.Length == 0 || collision.collider.tag == tagCollider)
		{
			InvokeSound();
		}
	}
	
	void OnTriggerEnter (Collider other)
	{
		if (tagCollider == null || tagCollider.Length == 0 || other.tag == tagCollider)
		{
			InvokeSound();
		}
	}
	
	void ReportCollision (object other)	// added for BaitHandler
	{
		GameObject otherGameObject = (GameObject)other;
		if (tagCollider == null || tagCollider.Length == 0 || otherGameObject.tag == tagCollider)
		{
			InvokeSound();
		}
	}
	
	void InvokeSound()
	{
		// Sometimes the collision happens while loading, awake, before Start, so we need to wait until Play.
		if (Time.timeSinceLevelLoad < 0.1f)
			return;

		// lastContactTime starts at the Start time, so with a delay of 0.5 the first sound plays
		// only from 0.5 seconds after Start. Calls inside the delay are dropped and do not reset
		// the timer.
		if (Time.timeSinceLevelLoad - lastContactTime >= DelayBetweenSounds)	
		{
			if (PlayOnce == true)
			{
				if (HasPlayed == true)
				{
					return;
				}
				HasPlayed = true;
			}
			
			sceneMgr.PlayAudioClip(sound, transform.position, 1.0f);
		
			lastContactTime = Time.timeSinceLevelLoad;
		}
	}
}
