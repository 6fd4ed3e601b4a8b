/*
 * Destroys the object it sits on whenever DestroyObject is called.
 */
using UnityEngine;

public class DestroyOnEvent : MonoBehaviour {

	public void DestroyObject()
	{
		Destroy(gameObject);
	}
}
