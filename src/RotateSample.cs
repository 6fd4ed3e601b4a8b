using UnityEngine;

/// <summary>
/// Demo: pingPong loop rotates by a quarter turn on x repeatedly.
/// </summary>
public class RotateSample : MonoBehaviour {

	// Use this for initialization
	void Start () {
		//the object rotates back and forth to demonstrate the type of easing that is used
		iTween.RotateBy(gameObject, iTween.Hash("x", .25, "easeType", "easeInOutBack", "loopType", "pingPong" ,"delay",.4));
	}
	
}
