/*
 * Creeper zombie whose target depends on the global creeperHerding mode: the Herder found at
 * Awake, that Herder once it is activated, or that Herder's flag, and otherwise the base Zombie
 * search. Outside FollowClosestCreeper mode it also hides its zombieHandle child and runs
 * UpdateHordeCenter once a second.
 */
using UnityEngine;

public class Creeper : Zombie
{
	/// <summary>
	/// Stays null in FollowClosestCreeper mode or when the ZombieContainer holds no Herder.
	/// </summary>
	private GameObject herder;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().creeperTweaks;
		if (TweakableData.getTweakableData().creeperHerding != TweakableData.CreeperHerdingType.FollowClosestCreeper)
		{
			this.InvokeRepeating("UpdateHordeCenter", Random.value, 1f);
			base.transform.FindChild("zombieHandle").gameObject.active = false;
			GameObject zombieContainer = GameObject.FindGameObjectWithTag("ZombieContainer");
			foreach (Transform zombie in zombieContainer.transform)
			{
				if (zombie.GetComponent<Herder>())
				{
					this.herder = zombie.gameObject;
					break;
				}
			}
		}
	}

	public override void FindTarget()
	{
		// A missing herder, an inactive herder or an absent flag all fall through to
		// base.FindTarget, as does FollowClosestCreeper, which has no case here.
		switch (TweakableData.getTweakableData().creeperHerding)
		{
		case TweakableData.CreeperHerdingType.FollowHerder:
			if (this.herder)
			{
				this.target = this.herder;
				return;
			}
			break;
		case TweakableData.CreeperHerdingType.FollowActivatedHerder:
			if (this.herder && this.herder.GetComponent<Zombie>().IsActivated())
			{
				this.target = this.herder;
				return;
			}
			break;
		case TweakableData.CreeperHerdingType.FollowHerderFlag:
			if (this.herder)
			{
				GameObject flag = this.herder.GetComponent<Herder>().getFlag();
				if (flag)
				{
					this.target = flag;
					return;
				}
			}
			break;
		}
		base.FindTarget();
	}

	private void UpdateHordeCenter()
	{
		Vector3 hordeCenter = Vector3.zero;
		int hordeCount = 0;
		GameObject zombieContainer = GameObject.FindGameObjectWithTag("ZombieContainer");
		foreach (Transform zombie in zombieContainer.transform)
		{
			// Counts and sums the positions only of creepers that have not fed.
			if (zombie.GetComponent<Creeper>() && !zombie.GetComponent<Zombie>().HasFed())
			{
				hordeCount++;
				hordeCenter += zombie.position;
			}
		}
	}
}
