/*
 * Destroys its own GameObject on closeSummary; initializeSummary does nothing, and Start only logs
 * an error.
 */
using UnityEngine;

public class levelSummary : MonoBehaviour
{
	zombieApocalypse main_script;



	// Use this for initialization
	void Start()
	{
		Debug.LogError("SHOULD NOT BE USED");
	}
	
	public void initializeSummary( string summaryState)
	{	
	}
	
	public void closeSummary( )
	{
		Destroy(this.gameObject);
	}
}
