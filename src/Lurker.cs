/*
 * Zombie variant that is invisible and activated while nearly still, and visible and inactive
 * while moving.
 */
using UnityEngine;

public class Lurker : Zombie
{
	/// <summary>
	/// Captured from the skin in Awake so that Update can switch back to it.
	/// </summary>
	private Material[] normalMaterials;

	public Material[] invisibleMaterials;

	private Vector3 prevPos;

	private void Awake()
	{
		this.tweakables = TweakableData.getTweakableData().lurkerTweaks;
		SkinnedMeshRenderer skin = base.GetComponentInChildren<SkinnedMeshRenderer>();
		this.normalMaterials = skin.materials;
		this.prevPos = base.transform.position;
	}

	private void Update()
	{
		if (PauseMenu.isPaused)
		{
			return;
		}
		SkinnedMeshRenderer skin = base.GetComponentInChildren<SkinnedMeshRenderer>();
		// Speed in units per second from the last frame's move. For example, 0.005 units in 0.02 s
		// gives 0.25, which is under 0.5, so the lurker goes invisible.
		float speed = Vector3.Distance(this.prevPos, base.transform.position) / Time.deltaTime;
		this.prevPos = base.transform.position;
		if (speed < 0.5f)
		{
			skin.materials = this.invisibleMaterials;
			this.isActivated = true;
		}
		else
		{
			skin.materials = this.normalMaterials;
			this.isActivated = false;
		}
		this.UpdatePauseFX();
	}
}
