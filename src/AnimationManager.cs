using UnityEngine;

public class AnimationManager : MonoBehaviour 
{
    public TriggeredAnimation[] triggeredAnims;
    public AudioClip[] sounds;
    public GameObject objToHideOnLoad;
    public GameObject objToShowOnLoad;

    private SceneManager sceneMgr;
    private float desiredSpeed;

    /// <summary>
    /// Triggers the animation at the specified index..
    /// </summary>
    /// <param name="animIndex">Integer indicating which animation to play.</param>
    public void TriggerAnimation(int animIndex)
    {
        GameObject animHolder = triggeredAnims[animIndex].gameObject;
        // Rewinding first makes a retrigger restart the clip from the beginning.
        if (animHolder.animation.IsPlaying(triggeredAnims[animIndex].animationName)) animHolder.animation.Rewind(triggeredAnims[animIndex].animationName);
        animHolder.animation.Play(triggeredAnims[animIndex].animationName);
    }

    /// <summary>
    /// Sets the animation speed, altering the animation cycle speed.
    /// </summary>
    /// <param name="speed">Double float representing new animation speed. 0-1 means slow down, >1 means speed up.</param>
    public void SetAnimSpeed(float speed)
    {
        // Stored so UnpauseAnim can restore it. It is 0 until set, so unpausing before any
        // SetAnimSpeed call leaves animations stopped.
        desiredSpeed = speed;
        // Covers every state of every Animation on this object and its children.
        Animation[] anims = GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            foreach (AnimationState state in anim)
            {
                state.speed = speed;
            }
        }
    }

    /// <summary>
    /// A more legible call to SetAnimSpeed with 0. 
    /// </summary>
    public void PauseAnim()
    {
        // Leaves desiredSpeed untouched so UnpauseAnim returns to the earlier speed.
        Animation[] anims = GetComponentsInChildren<Animation>();
        foreach (Animation anim in anims)
        {
            foreach (AnimationState state in anim)
            {
                state.speed = 0;
            }
        }
    }

    /// <summary>
    /// A nicer way to call SetAnimSpeed to unpause the animation (assuming you've used SetAnimSpeed before).
    /// </summary>
    public void UnpauseAnim()
    {
        SetAnimSpeed(desiredSpeed);
    }

    private void Start()
    {
        sceneMgr = SceneManager.getSceneManager();
    }

    /// <summary>
    /// Plays the assigned sound at the specified index.
    /// </summary>
    /// <param name="soundIndex">Integer representing the index of the sound to play.</param>
    public void PlaySound(int soundIndex)
    {
        // Indices past the end are ignored, but a negative index throws.
        if (soundIndex >= sounds.Length)
            return;

        AudioClip sound = sounds[soundIndex];
        // sceneMgr is null before Start or when no scene manager exists. The static overload is
        // the fallback.
        if (sceneMgr == null)
            SceneManager.PlayAudioClip(sound, gameObject.transform.position, 1, 1);
        else
            sceneMgr.PlayAudioClip(sound, gameObject.transform.position, 1);
    }

    public void LoadMainMenu()
    {
        // Both objects must be assigned, and sceneMgr must exist, or this throws.
        objToHideOnLoad.SetActiveRecursively(false);
        objToShowOnLoad.SetActiveRecursively(true);
        sceneMgr.LoadMainMenu(0.25f);
    }

    public void LoadFirstLevel()
    {
        objToHideOnLoad.SetActiveRecursively(false);
        objToShowOnLoad.SetActiveRecursively(true);
        sceneMgr.LoadSpecificLevel(SceneManager.GetFirstLevel(), 0.25f);
    }
}
