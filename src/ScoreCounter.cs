/*
 * Shows the scene manager's available money in the attached GUIText, hidden in both preplaced
 * deployment modes. ZombieSelectionButton calls Refresh after purchases.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour {

	// Use this for initialization
	void Start () {
		switch(TweakableData.getTweakableData().zombieDeployment){
			case TweakableData.ZombieDeploymentType.Preplaced: 
				this.GetComponent<GUIText>().enabled = false;
				break;
				
			case TweakableData.ZombieDeploymentType.AssignRolesToPreplaced:
				this.GetComponent<GUIText>().enabled = false;
				break;
				
			case TweakableData.ZombieDeploymentType.PurchaseAndDeploy:
				break;
			
			default:
				break;
		}
		
		// Runs even when the text is hidden.
		this.Refresh();
	}
	
	public void Refresh(){
		SceneManager sceneMgr = SceneManager.getSceneManager();
		
		GUIText text = this.GetComponent<GUIText>();
		
		text.text = sceneMgr.availableMoney.ToString();
	}
}
