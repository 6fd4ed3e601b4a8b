using UnityEngine;

/// <summary>
/// Demo: pingPong loop moves the object back and forth by 2 on x indefinitely.
/// </summary>
public class MoveSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//the object will move along the x axis back and forth to demonstrate the type of easing that is used
		iTween.MoveBy(gameObject, iTween.Hash("x", 2, "easeType", "easeInOutExpo", "loopType", "pingPong" , "delay", .1));
	}
	
}
