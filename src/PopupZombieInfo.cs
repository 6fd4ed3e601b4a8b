/*
 * Shows an info card for one of six zombie types, with a localized name and description and a 3D
 * model that appears after a delay. Show picks the model and text from the type string, resets the
 * body text scale, activates the dialog and starts its in-animation. It then schedules ShowZombie
 * by name for 0.75 seconds later. ShowZombie turns on the model camera and the chosen model. Hide
 * notifies the pause menu, cancels a pending ShowZombie, and switches off the camera, the models
 * under zombieRoot and the dialog. Start hides all models once and sets the header text.
 */
using UnityEngine;


public class PopupZombieInfo : MonoBehaviour
{
	public GameObject	ZombieObjectsCamera;
	public GameObject	DialogRoot;
	public GameObject	zombieRoot;
	public GameObject	zombieCreeper;
	public GameObject	zombieChunker;
	public GameObject	zombieScreamer;
	public GameObject	zombieHammer;
	public GameObject	zombieLurker;
	public GameObject	zombieLunger;
	
	public UILabel	headerLabel;
	public UILabel	zombieNameLabel;
	public UILabel	bodyTextLabel;
	
	public PauseMenu	pauseControl;
	
	string	_zombieType;
	/// <summary>
	/// The model ShowZombie turns on; it keeps its value between calls.
	/// </summary>
	GameObject _zombie;
	Vector3 _bodyTextScale;
	

	void Awake () {
		// The size every type but Hammer and Lurker shows. Awake runs when the card is first
		// activated, before its first Show.
		_bodyTextScale = bodyTextLabel.transform.localScale;
	}

	void Start () {
		HideAllZombies();
		headerLabel.text = Language.Get("KEY_ZOMBIEINFOHEADER");
	}
	
	public void Show( string zombieType )
	{
		_zombieType = zombieType;
		// The default scale is restored first, so Hammer's 24 or Lurker's 26 from an earlier call
		// does not carry over to another type.
		bodyTextLabel.transform.localScale = _bodyTextScale;
		// An unmatched type leaves _zombie and both labels' text as set by the previous call, so
		// that model shows again.
		switch( zombieType )
		{
		case "Creeper":	
			_zombie = zombieCreeper;
			zombieNameLabel.text = Language.Get("KEY_CRAIG");
			// Each description is four localized paragraphs joined by blank lines.
			bodyTextLabel.text = Language.Get("KEY_CRAIG_DESC_1") + "\n\n" + Language.Get("KEY_CRAIG_DESC_2") + "\n\n" + Language.Get("KEY_CRAIG_DESC_3") + "\n\n" + Language.Get("KEY_CRAIG_DESC_4");
			break;
		case "Chunker":	
			_zombie = zombieChunker;
			zombieNameLabel.text = Language.Get("KEY_CHARLIE");
			bodyTextLabel.text = Language.Get("KEY_CHARLIE_DESC_1") + "\n\n" + Language.Get("KEY_CHARLIE_DESC_2") + "\n\n" + Language.Get("KEY_CHARLIE_DESC_3") + "\n\n" + Language.Get("KEY_CHARLIE_DESC_4");
			break;
		case "Screamer":	
			_zombie = zombieScreamer;
			zombieNameLabel.text = Language.Get("KEY_SALLY");
			bodyTextLabel.text = Language.Get("KEY_SALLY_DESC_1") + "\n\n" + Language.Get("KEY_SALLY_DESC_2") + "\n\n" + Language.Get("KEY_SALLY_DESC_3") + "\n\n" + Language.Get("KEY_SALLY_DESC_4");
			break;
		case "Hammer":
			_zombie = zombieHammer;
			zombieNameLabel.text = Language.Get("KEY_HARVEY");
			bodyTextLabel.text = Language.Get("KEY_HARVEY_DESC_1") + "\n\n" + Language.Get("KEY_HARVEY_DESC_2") + "\n\n" + Language.Get("KEY_HARVEY_DESC_3") + "\n\n" + Language.Get("KEY_HARVEY_DESC_4");
			// Only Hammer and Lurker override the scale: 24 by 24 here and 26 by 26 for Lurker.
			bodyTextLabel.transform.localScale = new Vector3(24.0f,24.0f,1.0f);
			break;
		case "Lurker":	
			_zombie = zombieLurker;
			zombieNameLabel.text = Language.Get("KEY_LUCY");
			bodyTextLabel.text = Language.Get("KEY_LUCY_DESC_1") + "\n\n" + Language.Get("KEY_LUCY_DESC_2") + "\n\n" + Language.Get("KEY_LUCY_DESC_3") + "\n\n" + Language.Get("KEY_LUCY_DESC_4");
			bodyTextLabel.transform.localScale = new Vector3(26.0f,26.0f,1.0f);
			break;
		case "Lunger":	
			_zombie = zombieLunger;
			zombieNameLabel.text = Language.Get("KEY_LEROY");
			bodyTextLabel.text = Language.Get("KEY_LEROY_DESC_1") + "\n\n" + Language.Get("KEY_LEROY_DESC_2") + "\n\n" + Language.Get("KEY_LEROY_DESC_3") + "\n\n" + Language.Get("KEY_LEROY_DESC_4");
			break;
			
		}
		
		
		DialogRoot.SetActiveRecursively(true);	
		DialogRoot.GetComponent<Animation>().Play("popup_zombie_in");
		
		// Invoke finds the method by its name string, so ShowZombie must keep that name. Hide
		// cancels the call using the same string.
		Invoke("ShowZombie",0.75f);
		
	}
	void ShowZombie()
	{
		ZombieObjectsCamera.active = true;
		// Stays null until a call matches a type, in which case only the camera turns on.
		if ( _zombie != null )
		{
			_zombie.SetActiveRecursively(true);	
		}
	}
	void HideAllZombies()
	{
		ZombieObjectsCamera.active = false;
		// Deactivating the root turns off everything under it, whichever model was shown.
		zombieRoot.SetActiveRecursively(false);
	}
	public void	Hide()
	{
		// The pause menu is told first, before the card's objects are switched off.
		pauseControl.OnZombiePopupHide();
		
		// A card closed before its model appeared shows no model afterwards.
		CancelInvoke("ShowZombie");
		HideAllZombies();
		DialogRoot.SetActiveRecursively(false);
	}
	
	
}
