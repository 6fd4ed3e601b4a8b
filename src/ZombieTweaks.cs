/*
 * Serializable tuning values for each zombie type: health, speeds and times for base, active and
 * cooldown states, and path length.
 */
using System;

[Serializable]
public class ZombieTweaks
{
    public int zombieHealth;
    public float zombieSpeed;
    public float zombieActiveSpeed;
    public float zombieActiveTime;
    public float zombieCooldownSpeed;
    public float zombieCooldownTime;
    public float zombiePathLength;
}
