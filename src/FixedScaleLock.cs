using UnityEngine;

public class FixedScaleLock : MonoBehaviour {
	public Vector3 fixedScale;

	// Use this for initialization
	void Start () {
		// An x of zero means no scale was set, so the lock turns itself off.
		if(Mathf.Approximately(fixedScale.x, 0)) {
			this.enabled = false;
			return;
		}
	}
	
	// Update is called once per frame
	void LateUpdate () {
		this.gameObject.transform.localScale = fixedScale;
	}
}
