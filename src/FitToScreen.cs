/*
 * Stretches the attached GUITexture over the whole screen at start.
 */
using UnityEngine;

public class FitToScreen : MonoBehaviour {

	// Use this for initialization
	void Start () {
		this.guiTexture.pixelInset = new Rect(-Screen.width / 2, -Screen.height / 2, Screen.width, Screen.height);
	}
}
