/*
 * Zombie variant whose Awake loads lungerTweaks as its tweakables.
 */
using UnityEngine;

public class Lunger : Zombie
{
	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().lungerTweaks;
	}
}
