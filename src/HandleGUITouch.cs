/*
 * Polls the touch count each frame for the single-touch case.
 */
using UnityEngine;

public class HandleGUITouch : MonoBehaviour {

	void Update()
	{
		if ( Input.touchCount == 1 ) {
		}
	
	}
}
