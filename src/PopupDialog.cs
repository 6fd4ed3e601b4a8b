/*
 * Shows a localized message box with up to two buttons and, when a button is clicked, sends an
 * optional message to a receiver object. Show stores the receiver and the two message names, fills
 * the labels, and positions the OK button. It then turns on only the buttons that have text and
 * plays the intro animation one frame later. A click sends the matching message before Hide plays
 * the default animation and clears the stored callback state.
 */
using UnityEngine;
using System.Collections;


public class PopupDialog : MonoBehaviour
{
	public GameObject	animRoot;
	public UILabel	textLabel;
	public UILabel	okLabel;
	public UILabel	cancelLabel;
	public GameObject	okButton;
	public GameObject	cancelButton;
	/// <summary>
	/// Set by Show and cleared by Hide; a click calls SendMessage on this object using the stored
	/// name.
	/// </summary>
	GameObject	_eventReceiver;
	string _eventOnOk;
	string _eventOnCancel;
	
	/// <summary>
	/// True from a Show that was given a receiver until the next click or Hide.
	/// </summary>
	public bool	hasReceiver()
	{
		return _eventReceiver != null;
	}
	void Start () {
		animRoot.GetComponent<Animation>().Play("Popup_default");
		
	}
	
	
	public void	Show( string keyOK, string keyCancel, string keyBody, 
					GameObject	eventReceiver = null, string eventOnOk = null, string eventOnCancel = null )
	{
		_eventReceiver = eventReceiver;
		_eventOnOk = eventOnOk;
		_eventOnCancel = eventOnCancel;
		
		// A null body key leaves the previous body text in place.
		if ( keyBody != null )
		{
			textLabel.text = Language.Get(keyBody);
		}
		
		if ( keyOK != null )
		{
			okLabel.text = Language.Get(keyOK);
		}
		else
		{	
			okLabel.text = string.Empty;
		}
		if ( keyCancel != null )
		{
			cancelLabel.text = Language.Get(keyCancel);
			// With a cancel button, OK moves to x = 61; without one, OK sits at x = 0.
			Vector3 tr = okButton.transform.localPosition;
			tr.x = 61.0f;
			okButton.transform.localPosition = tr;
		}
		else
		{
			Vector3 tr = okButton.transform.localPosition;
			tr.x = 0.0f;
			okButton.transform.localPosition = tr;
			cancelLabel.text = string.Empty;
		}
		// The whole tree is activated first, which turns both buttons on; the next two lines then
		// switch off any button without text.
		gameObject.SetActiveRecursively(true);	
		okButton.SetActiveRecursively(okLabel.text != string.Empty);		
		cancelButton.SetActiveRecursively(cancelLabel.text != string.Empty);		
		StartCoroutine( _Show() );
		
	}
	IEnumerator _Show()
	{
		// Resumes on the next frame, so Popup_in plays one frame after activation.
		yield return null;
		animRoot.GetComponent<Animation>().Play("Popup_in");
	}
	
	public void	Hide()
	{
		animRoot.GetComponent<Animation>().Play("Popup_default");
		_eventReceiver = null;
		_eventOnOk = null;
		_eventOnCancel = null;
	}
	
	public void	OnClickedOk()
	{
		// The message goes out before Hide, because Hide clears the receiver and names.
		if ( _eventReceiver != null && _eventOnOk != null )
		{
			_eventReceiver.SendMessage(_eventOnOk);
		}
		Hide();
	}
	
	public void	OnClickedCancel()
	{
		if ( _eventReceiver != null && _eventOnCancel != null )
		{
			_eventReceiver.SendMessage(_eventOnCancel);
		}
		Hide();
	}
	
	
}
