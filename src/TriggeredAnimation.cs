/*
 * Pairs an object with the clip name AnimationManager.TriggerAnimation plays on it.
 */
using UnityEngine;

[System.Serializable]
public class TriggeredAnimation
{
    public GameObject gameObject;
    public string animationName;
}
