/*
 * Button whose behaviour depends on the deployment mode in TweakableData. In PurchaseAndDeploy a
 * click spends money on one zombie of its type, flashes red or green, and refreshes every
 * ZombieCounter and the ScoreCounter. In AssignRolesToPreplaced it sets the scene's chosen type if
 * any of that type remain. Preplaced hides it, and clicks do nothing.
 */
using UnityEngine;

public class ZombieSelectionButton : MonoBehaviour {

	public Zombie.ZombieType zombieType;

	// Use this for initialization
	void Start () {
		switch(TweakableData.getTweakableData().zombieDeployment){
			case TweakableData.ZombieDeploymentType.Preplaced: 
				this.GetComponent<GUITexture>().enabled = false;
				break;
				
			case TweakableData.ZombieDeploymentType.AssignRolesToPreplaced:
				// Hidden because the role switch in OnMouseDown has no Creeper case.
				if(this.zombieType == Zombie.ZombieType.Creeper){
					this.GetComponent<GUITexture>().enabled = false;
				}
				break;
			default:
				break;
		}
	}
	
	/// <summary>
	/// Reads the mode on each click rather than caching it from Start.
	/// </summary>
	void OnMouseDown(){
		SceneManager sceneMgr = SceneManager.getSceneManager();
		
		switch(TweakableData.getTweakableData().zombieDeployment){
			
			case TweakableData.ZombieDeploymentType.PurchaseAndDeploy: 
				// Counts zombies already bought across all six types.
				int availableZombies = 0;
				availableZombies += sceneMgr.availableChunkers;
				availableZombies += sceneMgr.availableHammers;
				availableZombies += sceneMgr.availableLungers;
				availableZombies += sceneMgr.availableLurkers;
				availableZombies += sceneMgr.availableScreamers;
				availableZombies += sceneMgr.availableCreepers;
				
				// With exactly ten bought, the purchase is blocked: the button greys and tweens
				// from red back to grey, and the break skips the refresh below.
				if(availableZombies == 10){
					this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
					iTween.ColorFrom(this.gameObject, Color.red, 2f);
					break;
				}
				
				// Prices: Chunker, Hammer and Screamer cost 20, Lunger and Lurker 10, Creeper 5;
				// with too little money the method returns before changing anything.
				switch(this.zombieType){
					case Zombie.ZombieType.Chunker:
						// With 15 money a Chunker is refused, while a Lunger leaves 5.
						if(sceneMgr.availableMoney < 20){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 20;
						sceneMgr.availableChunkers ++;
						break;
						
					case Zombie.ZombieType.Hammer:
						if(sceneMgr.availableMoney < 20){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 20;
						sceneMgr.availableHammers ++;						
						break;
						
					case Zombie.ZombieType.Lunger:
						if(sceneMgr.availableMoney < 10){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 10;
						sceneMgr.availableLungers ++;
						break;
						
					case Zombie.ZombieType.Lurker:
						if(sceneMgr.availableMoney < 10){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 10;
						sceneMgr.availableLurkers ++;
						break;
						
					case Zombie.ZombieType.Screamer:
						if(sceneMgr.availableMoney < 20){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 20;
						sceneMgr.availableScreamers ++;
						break;
						
					case Zombie.ZombieType.Creeper:
						if(sceneMgr.availableMoney < 5){
							this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
							iTween.ColorFrom(this.gameObject, Color.red, 2f);
							return;
						}
						sceneMgr.availableMoney -= 5;
						sceneMgr.availableCreepers ++;
						break;
					default:
						break;
				}
				
				// Values with no case above also reach this point without spending and still flash
				// green.
				this.gameObject.GetComponent<GUITexture>().color = new Color(.5f,.5f,.5f, .5f);
				iTween.ColorFrom(this.gameObject, Color.green, 2f);
				
				// Each object tagged ZombieCounter must carry ZombieTypeCounter, and one object
				// tagged ScoreCounter must exist, or these lookups throw.
				GameObject[] zombieCounters = GameObject.FindGameObjectsWithTag("ZombieCounter");
				
				foreach(GameObject zombieCounter in zombieCounters){
					zombieCounter.GetComponent<ZombieTypeCounter>().Refresh();
				}
				
				GameObject.FindGameObjectWithTag("ScoreCounter").GetComponent<ScoreCounter>().Refresh();
				break;
				
			case TweakableData.ZombieDeploymentType.AssignRolesToPreplaced:
				// Only checks availability and decrements nothing; Creeper has no case, so it
				// stays unavailable.
				bool zombieTypeAvailable = false;
				switch(zombieType){
					case Zombie.ZombieType.Chunker:
						zombieTypeAvailable = (sceneMgr.availableChunkers > 0);
						break;
					case Zombie.ZombieType.Hammer:
						zombieTypeAvailable = (sceneMgr.availableHammers > 0);
						break;
					case Zombie.ZombieType.Lunger:
						zombieTypeAvailable = (sceneMgr.availableLungers > 0);
						break;
					case Zombie.ZombieType.Lurker:
						zombieTypeAvailable = (sceneMgr.availableLurkers > 0);
						break;
					case Zombie.ZombieType.Screamer:
						zombieTypeAvailable = (sceneMgr.availableScreamers > 0);
						break;
				}
				
				
				// Green confirms the choice; red means none of this type remain.
				if(zombieTypeAvailable){
					sceneMgr.setZombieType(zombieType);
					iTween.ColorFrom(this.gameObject, Color.green, 2f);
				}
				else{
					iTween.ColorFrom(this.gameObject, Color.red, 2f);
				}
				break;
			
			
		}
	}
	
	
}
