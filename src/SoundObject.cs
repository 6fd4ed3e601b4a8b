/*
 * Plays clips through the scene manager at full volume, either picked by index from the sounds
 * array or passed in directly, at a given point or at this object's position.
 */
using UnityEngine;

public class SoundObject : MonoBehaviour
{
    public AudioClip[] sounds;

    private SceneManager   sceneMgr;
	
	void Start()
	{
        sceneMgr = SceneManager.getSceneManager();
	}

    public void PlaySound( int soundIndex, Vector3 position)
    {
        // An out-of-range index or a missing scene manager plays nothing, and that includes any
        // call made before Start has run.
        if (soundIndex < 0 || soundIndex >= sounds.Length || sceneMgr == null)
            return;

        sceneMgr.PlayAudioClip(sounds[soundIndex], position, 1.0f);
    }

    public void PlaySound( AudioClip sound, Vector3 position)
    {
        if (sound == null || sceneMgr == null)
            return;

        sceneMgr.PlayAudioClip(sound, position, 1.0f);
    }

    public void PlaySound(int soundIndex)
    {
        PlaySound(soundIndex, transform.position);
    }

    public void PlaySound(AudioClip sound)
    {
        PlaySound(sound, transform.position);
    }
}
