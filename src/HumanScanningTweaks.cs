/*
 * Serializable group of human scanning settings: switch, delay range, turn limit.
 */
using System;

[Serializable]
public class HumanScanningTweaks
{
	public bool enableHumanScanning;
	public float minDelayBetweenScans;
	public float maxDelayBetweenScans;
	public float maxTurnFromAnchor;
}
