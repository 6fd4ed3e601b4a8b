using UnityEngine;

public class Creeper : Zombie
{
	private GameObject herder;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().creeperTweaks;
		// Outside the follow-closest-creeper mode, the handle is hidden and the first Herder under
		// the zombie container becomes the herder.
		if (TweakableData.getTweakableData().creeperHerding != TweakableData.CreeperHerdingType.FollowClosestCreeper)
		{
			// The random start delay spreads the once-a-second horde updates of many creepers
			// across different frames.
			this.InvokeRepeating("UpdateHordeCenter", Random.value, 1f);
			base.transform.FindChild("zombieHandle").gameObject.active = false;
			GameObject gameObject = GameObject.FindGameObjectWithTag("ZombieContainer");
			foreach (Transform transform in gameObject.transform)
			{
				if (transform.GetComponent<Herder>())
				{
					this.herder = transform.gameObject;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Each herding mode tries its own target; when that target is missing or the herder is not
	/// activated, it falls back to the base search.
	/// </summary>
	public override void FindTarget()
	{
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
		Vector3 zero = Vector3.zero;
		int num = 0;
		GameObject gameObject = GameObject.FindGameObjectWithTag("ZombieContainer");
		foreach (Transform transform in gameObject.transform)
		{
			// Only creepers that have not fed count toward the horde center.
			if (transform.GetComponent<Creeper>() && !transform.GetComponent<Zombie>().HasFed())
			{
				num++;
				zero += transform.position;
			}
		}
	}
}
