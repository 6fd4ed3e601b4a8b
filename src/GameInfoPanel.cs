/*
 * Holds an icon, title, description and click link for one game.
 */
using UnityEngine;

public class GameInfoPanel : MonoBehaviour {
	public UITexture icon;
	public UILabel title;
	public UILabel description;	
	
	public string clickURL;
}
