/*
 * Zombie variant that destroys objects on the HammerBreakable layer when it bumps into them. It
 * reports each one by name through HarveyBreakObject and spawns a break effect there.
 */
using System;
using UnityEngine;

public class Hammer : Zombie
{
	/// <summary>
	/// Static, so subscribers hear breaks from every Hammer and receive the broken object's name.
	/// </summary>
	public static event Action<string> HarveyBreakObject;

	private void OnHarveyBreakObject(string otherObject)
	{
		if (Hammer.HarveyBreakObject != null)
		{
			Hammer.HarveyBreakObject(otherObject);
		}
	}

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().hammerTweaks;
	}

	public override void OnControllerColliderHit(ControllerColliderHit collision)
	{
		Collider collider = collision.collider;
		if (LayerMask.LayerToName(collider.gameObject.layer) == "HammerBreakable")
		{
			collider.gameObject.SendMessage("ReportCollision", base.gameObject, SendMessageOptions.DontRequireReceiver);
			// Unity applies Destroy at the end of the frame, so the name and transform are still
			// readable below.
			UnityEngine.Object.Destroy(collider.gameObject);
			this.OnHarveyBreakObject(collider.gameObject.name);
			UnityEngine.Object.Instantiate(PrefabManager.getPrefabManager().destroyBreakableEffect, collider.transform.position, collider.transform.rotation);
		}
		base.OnControllerColliderHit(collision);
	}
}
