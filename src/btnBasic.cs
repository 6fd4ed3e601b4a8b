/*
 * Turns a GUITexture object into a clickable button. On each left-mouse release it acts only if
 * its texture is btn_textures[0] and the camera's GUILayer hit under the cursor is this object. It
 * then picks an action by the object's name: load the next or current level, open the main menu,
 * close a level summary, or show the pause menu. Other scripts move it on or off screen with
 * showBtn and hideBtn, and change its look through setBtnState.
 */
using UnityEngine;
using System.Collections.Generic; // I need this for dictionaries

public class btnBasic : MonoBehaviour
{
	private zombieApocalypse main_script;
	
	public string strMainMenu = "MainMenu";
	public string strLevelSelect = "03-LevelSelect";
	private string levelToLoad;
	GUILayer guiHit;
	
	
	//8/15/13  set up some button textures
	public Texture2D[] btn_textures;
	private static Dictionary<string, int> bg;

	//8/16/13  set up move transforms for button hiding/showing
	Vector3 showPosition = new Vector3(0.93f,0.05f,50f);
	/// <summary>
	/// An x of 100 puts the texture well past the right edge, while showPosition's 0.93 keeps it in
	/// view.
	/// </summary>
	Vector3 hidePosition = new Vector3(100f,0.05f,50f);
	

	void Awake()
	{
	}

	// Update is called once per frame
	void Update () {
	
		if(Input.GetMouseButtonUp(0))
		{
			// see what was hit
			guiHit = ((Camera.main.GetComponent(typeof(GUILayer))) as GUILayer);
			
			// The texture check means a button reacts only while it shows texture 0, so a paused
			// button set to texture 2 ignores clicks until setBtnState(0).
			if(guiTexture.texture == btn_textures[0] && guiHit.HitTest(Input.mousePosition) && 
				guiHit.HitTest(Input.mousePosition).name == this.gameObject.name)
			{

				switch (guiHit.HitTest(Input.mousePosition).name)
				{
				case "btn_next":
					
					// With level 3 loaded this tries level 4. If that level can't be streamed, the
					// level-select scene loads instead.
					int nextLevel = Application.loadedLevel + 1;
					
					if(Application.CanStreamedLevelBeLoaded(nextLevel))
					{
						Application.LoadLevel(nextLevel);
					}
					else
					{
						Application.LoadLevel(strLevelSelect);
					}
					
					break;
					
				case "btn_retry":

					// Counters are reset only when no levelSummary object is in the scene, and
					// this needs the persistent zombie_apocalypse object to be present.
					if(GameObject.Find ("levelSummary") == null)
					{
						main_script = GameObject.Find ("zombie_apocalypse").GetComponent<zombieApocalypse>();
						main_script.clearRecords();
					}


					Application.LoadLevel(Application.loadedLevel);
					break;
					
				case "btn_menu":
					Application.LoadLevel(strMainMenu);
					break;	
				
				case "btn_close":

					if(GameObject.Find ("levelSummary") != null)
					{
						levelSummary levelSummary_script = GameObject.Find ("levelSummary").GetComponent<levelSummary>();
						levelSummary_script.closeSummary();
					}

					break;	
				
				case "btn_pause":
	
					if(GameObject.Find ("levelSummary") == null)
					{
						zombieWatcher watcher_script = GameObject.Find ("zombie_watcher").GetComponent<zombieWatcher>();
						GameObject pausedMenu = GameObject.Find ("Pause");
						pausedMenu.GetComponent<PauseMenu>().Show();

						// Texture index 2 no longer matches btn_textures[0], so this button stops
						// reacting until its state is reset.
						guiTexture.texture = btn_textures[2];
					}
					
					break;	
				
				
				
				}
			}
		}

	}
	
	public void showBtn()
	{
		this.transform.position = showPosition;
	}
	
	public void hideBtn()
	{
		this.transform.position = hidePosition;
	}
	
	public void setBtnDestination(string level)
	{
		levelToLoad = level;
		
		Debug.Log("Set Destination: "+levelToLoad);
	}
	
	
	public void setBtnState(int textureID)
	{
		// textureID must be a valid index into btn_textures, which is filled in the Inspector.
		guiTexture.texture = btn_textures[textureID];
		
		Debug.Log("Set Button "+this.name+" Texture: "+btn_textures[textureID]);
	}
	
}
