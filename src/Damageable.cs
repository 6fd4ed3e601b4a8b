using UnityEngine;

// Stores hit points to determine destruction
// You need to assign the OnDeath() method in the inspector

public class Damageable : MonoBehaviour {

	int currHealth;
	GameObject hitEffect;
	SceneManager sceneMgr;
	
	void Start() {
		sceneMgr = SceneManager.getSceneManager();
	}

	public void SetHealth(int health) {
		currHealth = health;
	}
	
	public void SetHitEffect(GameObject newEffect) {
		hitEffect = newEffect;
	}
	
	// Returns false if damage doesn't kill object
	// Use return value to calculate trophies, scores, etc.
	public bool ApplyDamage(int dmgAmount) {
		
		// The hit effect spawns on every call, even when invulnerability then ignores the damage.
		GameObject.Instantiate(this.hitEffect, transform.position, transform.rotation);
		
		//If we're testing out our humans
		if(this.sceneMgr != null && this.sceneMgr.inventoryManager != null && this.sceneMgr.inventoryManager.invulnerableTime > 0f) {
			// Damage is ignored while invulnerableTime is positive; without a scene or inventory
			// manager it always applies.
			return false;
		}
		
		this.currHealth -= dmgAmount;
		
		if(currHealth <= 0) {
			// OnDeath receivers run before the object is queued for destruction.
			SendMessage("OnDeath");
			Destroy(gameObject);
			return true;
		}
		
		SendMessage("OnDamage");
		
		return false;
	}
	
}
