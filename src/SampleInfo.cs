using UnityEngine;

/// <summary>
/// Draws immediate-mode GUI each OnGUI call; the button opens the iTween site in a browser when
/// clicked.
/// </summary>
public class SampleInfo : MonoBehaviour {

	void OnGUI(){
		GUILayout.Label("iTween can spin, shake, punch, move, handle audio, fade color and transparency \nand much more with each task needing only one line of code.");
		//you can also access iTween from other languages such as JavaScript and Boo:  
		//http://itween.pixelplacement.com/documentation.php
		GUILayout.BeginHorizontal();
			GUILayout.Label("iTween works with C#, JavaScript and Boo. For full documentation and examples visit:" );
			// GUILayout.Button returns true only on the frame it is clicked.
			if(GUILayout.Button("http://itween.pixelplacement.com")){
				Application.OpenURL("http://itween.pixelplacement.com");
			}
		GUILayout.EndHorizontal();
	}
}
