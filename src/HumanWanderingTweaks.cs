/*
 * Serializable group of human wandering settings: switch, delay range, radius, anchoring flag.
 */
using System;

[Serializable]
public class HumanWanderingTweaks
{
	public bool enableHumanWandering;
	public float minDelayBetweenWanders;
	public float maxDelayBetweenWanders;
	public float wanderRadius;
	public bool anchorToStartPosition;
}
