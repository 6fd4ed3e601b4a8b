/*
 * Shows one keypad digit; the first press plays a scale tween and sends keyToSend to rootTarget's
 * ButtonClick. Later presses are ignored until ResetButton, which the keypad broadcasts on clear
 * or a wrong code, restores the size and re-enables input.
 */
using UnityEngine;

public class KeylockButton : MonoBehaviour {
	public GameObject rootTarget;
	public UILabel label;
	public GameObject background;
	public int keyToSend;
	
	bool clicked = false;

	void Start () 
	{
		background.GetComponent<TweenScale>().enabled = false;
		label.text = keyToSend.ToString();
		clicked = false;
	}

	void OnPress ()
	{
		if (clicked == false)
		{
			background.GetComponent<TweenScale>().enabled = true;
			clicked = true;
			rootTarget.SendMessage ("ButtonClick", keyToSend);
		}
	}
	
	void ResetButton ()
	{
		background.GetComponent<UISprite>().transform.localScale = new Vector3 (80, 60, 1);
		background.GetComponent<TweenScale>().Reset ();
		background.GetComponent<TweenScale>().enabled = false;
		clicked = false;
	}
}
