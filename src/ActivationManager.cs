using UnityEngine;

public class ActivationManager : MonoBehaviour {

	/// <summary>
	/// Any index outside this array throws.
	/// </summary>
	public GameObject[] managedObjects;

	/// <summary>
	/// Activates the managed game object at the specified index.
	/// </summary>
	/// <param name="objectIndex">Integer indicating the index of the managed gameobject.</param>
	public void ActivateManagedObject(int objectIndex)
	{
		managedObjects[objectIndex].active = true;
	}

	/// <summary>
	/// Deactivates the managed game object at the specified index.
	/// </summary>
	/// <param name="objectIndex">Object index.</param>
	public void DeactivateManagedObject(int objectIndex)
	{
		managedObjects[objectIndex].active = false;
	}
	
	/// <summary>
	/// Recursively activates the managed object at the specified index.
	/// </summary>
	/// <param name="objectIndex">Object index.</param>
	public void RecursivelyActivateManagedObject(int objectIndex)
	{
		// Also sets the state of every child object, not just the root.
		managedObjects[objectIndex].SetActiveRecursively(true);
	}
	
	/// <summary>
	/// Recursively deactivates the managed object at the specified index.
	/// </summary>
	/// <param name="objectIndex">Object index.</param>
	public void RecursivelyDeactivateManagedObject(int objectIndex)
	{
		managedObjects[objectIndex].SetActiveRecursively(false);
	}
	
}
