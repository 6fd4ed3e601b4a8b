/*
 * Makes the required particle emitter emit a burst whenever Emit is called.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleEmitter))]
public class EmitOnEvent : MonoBehaviour {

	public void Emit()
	{
		GetComponent<ParticleEmitter>().Emit();
	}
}
