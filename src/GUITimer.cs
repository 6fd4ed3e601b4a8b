/*
 * Draws a circular countdown in OnGUI. NewTimer spawns the prefab and calls StartTimer, which
 * records the start time, end time and screen position. Each frame a half-disc rotates with
 * elapsed time and switches texture at the midpoint, until the object destroys itself.
 */
using UnityEngine;

public class GUITimer : MonoBehaviour {
	public Texture2D background;
	public Texture2D fullRightHalf;
	public Texture2D emptyRightHalf;

	private float timeStarted;
	private float timeEnding;

	/// <summary>
	/// Pixel position with y measured up from the bottom; OnGUI subtracts it from Screen.height
	/// because GUI y grows downward.
	/// </summary>
	Vector2 screenPos;
	
	// Factory Method
	public static GameObject NewTimer(float duration, Vector2 position) {
		
		//create ghost object from prefab
		GameObject spawned = (GameObject)GameObject.Instantiate(PrefabManager.getPrefabManager().guiTimer, Vector3.zero, Quaternion.identity);
		
		
		//Modify it
		spawned.GetComponent<GUITimer>().StartTimer(duration, position);
		return spawned;
	}
	
	//Call StartTimer to start this timer
	public void StartTimer(float duration, Vector2 position) {
		this.timeStarted = Time.time;
		this.timeEnding = this.timeStarted + duration;

		this.screenPos = position;
	}
	
	void OnGUI()
	{
		//buh bye
		if (Time.time > this.timeEnding)
		{
			GameObject.Destroy (this.gameObject);
			return;
		}

		Rect bkgGuiRect;
		Vector2 pivotPoint;
		
		// Only 2 guis are actually rotated, so we need keep a reference that
		// isn't rotated.  Yeah, so not a fan of how this code came about, but meh.
		Matrix4x4 proMatrix = GUI.matrix;
		
		bkgGuiRect = new Rect(this.screenPos.x-0.5f*this.background.width,
		                      Screen.height - this.screenPos.y-0.5f*this.background.height,
		                      this.background.width,
		                      this.background.height);
		GUI.DrawTexture(bkgGuiRect, this.background);
		
		// Fraction of the duration elapsed, clamped to 0..1; for example, 3 s into a 10 s timer
		// gives 0.3.
		float newRotationPct = Mathf.InverseLerp(this.timeStarted, this.timeEnding,Time.time);
		
		bkgGuiRect = new Rect(this.screenPos.x-0.5f*this.fullRightHalf.width,
		                      Screen.height - this.screenPos.y - 3.0f-0.5f*this.fullRightHalf.width,
		                      this.fullRightHalf.width,
		                      this.fullRightHalf.height);
		if (newRotationPct < 0.5f)
		{
			pivotPoint = new Vector2 (bkgGuiRect.xMin + bkgGuiRect.width*0.5f, bkgGuiRect.yMin + bkgGuiRect.height*0.5f);
			
			// During the first half the angle sweeps 0 to 180 degrees; at 0.3 it is
			// Lerp(0,180,0.6) = 108.
			GUIUtility.RotateAroundPivot(Mathf.Lerp(0f, 180f, 2.0f * newRotationPct), pivotPoint);
			GUI.DrawTexture (bkgGuiRect, this.fullRightHalf);
		}
		else
		{
			pivotPoint = new Vector2 (bkgGuiRect.xMin + bkgGuiRect.width*0.5f, bkgGuiRect.yMin + bkgGuiRect.height*0.5f);
			
			// Remaps 0.5..1 back to 0..1 so the empty half sweeps another 180 degrees; at 0.75 the
			// angle is 90.
			GUIUtility.RotateAroundPivot(Mathf.Lerp(0f, 180f, 2.0f * newRotationPct - 1.0f), pivotPoint);
			GUI.DrawTexture (bkgGuiRect, this.emptyRightHalf);
		}
		
		// Restores the saved matrix so the rotation does not carry into later GUI drawing.
		GUI.matrix = proMatrix;
	}
}
