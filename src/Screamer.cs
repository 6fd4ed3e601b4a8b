using UnityEngine;

public class Screamer : Zombie
{
	public GameObject[] cryFXObjects;

	public GameObject screamFXObject;

	public GameObject visionCone;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().screamerTweaks;
		// The vision cone covers a half circle with the same radius used to alert humans.
		this.visionCone.GetComponent<DynamicVisionCone>().radius = TweakableData.getTweakableData().screamerRadius;
		this.visionCone.GetComponent<DynamicVisionCone>().firingArc = 180f;
	}

	public override void Start()
	{
		base.Start();
		this.screamFXObject.active = false;
		this.visionCone.active = false;
		GameObject[] array = this.cryFXObjects;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.active = false;
		}
	}

	private void Update()
	{
		// The scream effect always faces the main camera.
		this.screamFXObject.transform.forward = -1f * Camera.main.transform.forward;
	}

	private void OnDrawGizmos()
	{
		if (this.isActivated)
		{
			Gizmos.color = Color.cyan;
			Gizmos.DrawWireSphere(base.transform.position, TweakableData.getTweakableData().screamerRadius);
		}
	}

	public override void Tapped()
	{
		base.Tapped();
		// Each tap toggles screaming on or off.
		this.isActivated = !this.isActivated;
		this.screamFXObject.active = this.isActivated;
		this.visionCone.active = this.isActivated;
		GameObject[] array = this.cryFXObjects;
		for (int i = 0; i < array.Length; i++)
		{
			GameObject gameObject = array[i];
			gameObject.active = this.isActivated;
		}
		if (this.isActivated)
		{
			GameObject gameObject2 = GameObject.FindGameObjectWithTag("HumanContainer");
			foreach (Transform transform in gameObject2.transform)
			{
				// Only humans within screamerRadius on the ground plane are alerted when screaming
				// starts.
				if (VectorXZ.Distance(transform.position, base.transform.position) < TweakableData.getTweakableData().screamerRadius)
				{
					transform.SendMessage("ZombieEnteredAwareness", base.gameObject);
				}
			}
		}
		else
		{
			GameObject gameObject3 = GameObject.FindGameObjectWithTag("HumanContainer");
			// Stopping tells every object under the human container, not only those within range.
			gameObject3.BroadcastMessage("ZombieExitedAwareness", base.gameObject);
		}
	}
}
