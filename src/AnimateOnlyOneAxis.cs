/*
 * Each frame, also in the editor, copies positionValue into the chosen axis of the local position
 * and keeps the other two, so an animation can drive that one axis.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateOnlyOneAxis : MonoBehaviour {

	public enum Axis { X, Y, Z }
	public Axis axis;
	
	public float positionValue;
	
	void Update() {
		switch (axis) {
			case Axis.X:
				transform.localPosition = new Vector3(positionValue, transform.localPosition.y, transform.localPosition.z);
			break;
			case Axis.Y:
				transform.localPosition = new Vector3(transform.localPosition.x, positionValue, transform.localPosition.z);
			break;
			case Axis.Z:
				transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, positionValue);
			break; 
		}
	}
}
