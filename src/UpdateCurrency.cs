/*
 * Shows an integer on a UILabel, either set at once or counted by an iTween tween that calls
 * SetImmediate on each update.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class UpdateCurrency : MonoBehaviour {
	
	int currVal = 0;
	Hashtable iTweenHT = new Hashtable();
	
	public void SetImmediate(int newVal) {
		currVal = newVal;
		UILabel label = GetComponent<UILabel>();
		if(label) {
			label.text = newVal.ToString("N0", CultureInfo.InvariantCulture);
		}
	}
	
	public void SetCountTo(int newVal, float duration) {
		iTweenHT.Clear();
		// The tween starts from the last displayed value.
		iTweenHT.Add("from", currVal);
		iTweenHT.Add("to", newVal);
		iTweenHT.Add("time", duration);
		iTweenHT.Add("easetype", iTween.EaseType.easeOutCubic);
		iTweenHT.Add("onUpdate", "SetImmediate");
		
		iTween.ValueTo(gameObject, iTweenHT);
	}
	
}
