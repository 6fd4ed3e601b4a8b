/*
 * Forwards every collider that enters or leaves this trigger to the Human component on the parent
 * object.
 */
using UnityEngine;

public class HumanAwarenessRadius : MonoBehaviour {

    private Human myHuman;

    void Start () {
        myHuman = transform.parent.GetComponent<Human>();
    }

    private void OnTriggerEnter (Collider other) {
        myHuman.ZombieEnteredAwareness(other.gameObject);
    }

    private void OnTriggerExit (Collider other) {
        myHuman.ZombieExitedAwareness(other.gameObject);
    }
}
