using UnityEngine;
using System.Collections.Generic;

// Toggles all character controllers in the specified root object (and its children). Call
// ToggleCharacterControllers.TurnOnController() and ToggleCharacterControllers.TurnOffController() to turn on and off
// all attached collsiion objects.
public class ToggleCharacterControllers : MonoBehaviour {

	// The root object containing collision objects to toggle, or none to affect the current object and its children.
    public GameObject rootObject;

	// Set true to turn the controllers on at start, false to leave them as they are
	public bool startActive;
	
	// Set true to turn the controllers off at start, false to leave them as they are
	public bool startInactive;
	
	// The character controllers found under the root object.
    public List<CharacterController> controllers = new List<CharacterController>();

	// Indicates that inactive objects should be toggled.
    public bool searchInactive = true;

	// Start is called once, at the beginning.
	void Start () {
		
		// Set the root object to this if it wasn't specified.
        if (rootObject == null)
            rootObject = this.gameObject;

		// Find all the character controllers if not manually specified.
        if (controllers.Count == 0)
        {
            // The search includes the root itself. GetComponent collects only the first
            // CharacterController on each object.
            Transform[] transforms = rootObject.GetComponentsInChildren<Transform>(searchInactive);
            foreach (Transform tr in transforms)
            {
                CharacterController controller = tr.gameObject.GetComponent<CharacterController>();
                if (controller)
                {
                    controllers.Add(controller);
                }
            }
        }
		
		// Initial state.
        if (startActive)
        {
            // startActive wins when both flags are set; with neither set, controllers keep their
            // current state.
            TurnOnController();
        }
        else if (startInactive)
        {
            TurnOffController();
        }
       
    }

	// Turn off the attached character controllers
    public void TurnOffController()
    {
        // Before Start this only affects a list filled by hand in the inspector.
        foreach (CharacterController controller in controllers)
        {
            controller.enabled = false;
        }
    }

	// Turn on the attached character controllers
	public void TurnOnController()
    {
        foreach (CharacterController controller in controllers)
        {
            controller.enabled = true;
        }
    }

}
