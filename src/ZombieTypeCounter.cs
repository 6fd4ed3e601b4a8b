/*
 * Shows how many zombies of one type the scene manager holds, in the attached GUIText. Start hides
 * it in Preplaced mode, and for Creepers in AssignRolesToPreplaced, then fills it once.
 * ZombieSelectionButton calls Refresh after purchases.
 */
using UnityEngine;

public class ZombieTypeCounter : MonoBehaviour {

	public Zombie.ZombieType zombieType;

	// Use this for initialization
	void Start () {
		switch(TweakableData.getTweakableData().zombieDeployment){
			case TweakableData.ZombieDeploymentType.Preplaced: 
				this.GetComponent<GUIText>().enabled = false;
				break;
				
			case TweakableData.ZombieDeploymentType.AssignRolesToPreplaced:
				if(this.zombieType == Zombie.ZombieType.Creeper){
					this.GetComponent<GUIText>().enabled = false;
				}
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
		
		// Each type maps to its own scene-manager counter; a type without a case leaves the text
		// unchanged.
		switch(this.zombieType){
			case Zombie.ZombieType.Creeper:
				text.text = sceneMgr.availableCreepers.ToString();
				break;
			case Zombie.ZombieType.Chunker:
				text.text = sceneMgr.availableChunkers.ToString();
				break;
			case Zombie.ZombieType.Hammer:
				text.text = sceneMgr.availableHammers.ToString();
				break;
			case Zombie.ZombieType.Lunger:
				text.text = sceneMgr.availableLungers.ToString();
				break;
			case Zombie.ZombieType.Lurker:
				text.text = sceneMgr.availableLurkers.ToString();
				break;
			case Zombie.ZombieType.Screamer:
				text.text = sceneMgr.availableScreamers.ToString();
				break;
		}
	}
}
