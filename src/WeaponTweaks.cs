/*
 * Serializable per-weapon tuning values; TweakableData holds one of these for each weapon field.
 */
using System;

[Serializable]
public class WeaponTweaks
{
    public float awarenessRange;
    public float firingArc;
    public int damage;
    public float delayBetweenShots;
    public float reloadTime;
    public int ammoCount;
    public bool shotHitsAllZombiesInArc;
}
