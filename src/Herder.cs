/*
 * Zombie variant that, in FollowHerderFlag mode, places a flag at its position each time it is
 * activated. Creeper reads that flag through getFlag.
 */
using UnityEngine;

public class Herder : Zombie
{
	/// <summary>
	/// Null until the first activation in FollowHerderFlag mode. After that, the same flag is moved
	/// instead of being created again.
	/// </summary>
	private GameObject herderFlag;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().herderTweaks;
	}

	public override void Activate()
	{
		base.Activate();
		if (TweakableData.getTweakableData().creeperHerding == TweakableData.CreeperHerdingType.FollowHerderFlag)
		{
			if (!this.herderFlag)
			{
				this.herderFlag = (GameObject)Object.Instantiate(PrefabManager.getPrefabManager().herderFlagPrefab, base.transform.position, base.transform.rotation);
			}
			else
			{
				this.herderFlag.transform.position = base.transform.position;
				this.herderFlag.transform.rotation = base.transform.rotation;
			}
		}
	}

	public GameObject getFlag()
	{
		return this.herderFlag;
	}
}
