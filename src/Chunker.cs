/*
 * Zombie variant whose Awake loads chunkerTweaks as its tweakables.
 */
using UnityEngine;

public class Chunker : Zombie
{
	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().chunkerTweaks;
	}
}
