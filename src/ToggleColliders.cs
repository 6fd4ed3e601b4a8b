using UnityEngine;
using System.Collections.Generic;

// Toggles all colliders in the specified root object (and its children). Call
// ToggleColliders.TurnOnCollision() and ToggleColliders.TurnOffCollision() to turn on and off
// all attached collsiion objects.
public class ToggleColliders : MonoBehaviour {

	// The root object containing collision objects to toggle, or none to affect the current object and its children.
    public GameObject rootObject;

	// Set true to turn the colliders on at start, false to leave them as they are
	public bool startActive;
	
	// Set true to turn the colliders off at start, false to leave them as they are
	public bool startInactive;
	
	// The colliders object found under the root object.
    public List<Collider> colliders = new List<Collider>();

	// Indicates that inactive objects should be toggled.
    public bool searchInactive = true;

	// Start is called once, at the beginning.
	void Start () {
		
		// Set the root object to this if it wasn't specified.
        if (rootObject == null)
            rootObject = this.gameObject;
		
		// Find all the colliders if not manually specified.
        if (colliders.Count == 0)
        {
            // The search includes the root itself. GetComponent collects only the first Collider
            // on each object.
            Transform[] transforms = rootObject.GetComponentsInChildren<Transform>(searchInactive);
            foreach (Transform tr in transforms)
            {
                Collider collider = tr.gameObject.GetComponent<Collider>();
                if (collider)
                {
                    colliders.Add(collider);
                }
            }
        }

		// Initial state.
        if (startActive)
        {
            // startActive wins when both flags are set; with neither set, colliders keep their
            // current state.
            TurnOnCollision();
        }
        else if (startInactive)
        {
            TurnOffCollision();
        }
       
    }

	// Turn off the attached colliders
    public void TurnOffCollision()
    {
        // Before Start this only affects a list filled by hand in the inspector.
        foreach (Collider collider in colliders)
        {
            collider.enabled = false;
        }
    }

	// Turn on the attached colliders
	public void TurnOnCollision()
    {
        foreach (Collider collider in colliders)
        {
            collider.enabled = true;
        }
    }

}
