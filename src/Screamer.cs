/*
 * Zombie variant toggled by tapping. When switched on, it shows its scream and cry effects and its
 * vision cone, and alerts every human within screamerRadius on the XZ plane. When switched off, it
 * hides them and tells the humans it has left their awareness.
 */
using UnityEngine;

public class Screamer : Zombie
{
	public GameObject[] cryFXObjects;

	public GameObject screamFXObject;

	public GameObject visionCone;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().screamerTweaks;
		// The cone uses the same screamerRadius as the alert check, with a 180-degree arc.
		this.visionCone.GetComponent<DynamicVisionCone>().radius = TweakableData.getTweakableData().screamerRadius;
		this.visionCone.GetComponent<DynamicVisionCone>().firingArc = 180f;
	}

	public override void Start()
	{
		base.Start();
		this.screamFXObject.active = false;
		this.visionCone.active = false;
		foreach (GameObject cryFX in this.cryFXObjects)
		{
			cryFX.active = false;
		}
	}

	private void Update()
	{
		// Turns the scream effect toward the camera every frame.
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
		this.isActivated = !this.isActivated;
		this.screamFXObject.active = this.isActivated;
		this.visionCone.active = this.isActivated;
		foreach (GameObject cryFX in this.cryFXObjects)
		{
			cryFX.active = this.isActivated;
		}
		if (this.isActivated)
		{
			GameObject humanContainer = GameObject.FindGameObjectWithTag("HumanContainer");
			foreach (Transform human in humanContainer.transform)
			{
				if (VectorXZ.Distance(human.position, base.transform.position) < TweakableData.getTweakableData().screamerRadius)
				{
					human.SendMessage("ZombieEnteredAwareness", base.gameObject);
				}
			}
		}
		else
		{
			GameObject humanContainer = GameObject.FindGameObjectWithTag("HumanContainer");
			// Only humans inside the radius got ZombieEnteredAwareness. Switching off, however,
			// broadcasts ZombieExitedAwareness to the container and all of its children regardless
			// of distance.
			humanContainer.BroadcastMessage("ZombieExitedAwareness", base.gameObject);
		}
	}
}
