using UnityEngine;

/// <summary>
/// Switches objects on or off per store build. Only the first matching flag is used, in the order
/// Nook, retail, Google, Amazon; with none set, nothing changes.
/// </summary>
public class PlatformEnabler : MonoBehaviour 
{
	public GameObject[] nookEnable;
	public GameObject[] nookDisable;
	
	public GameObject[] googleEnable;
	public GameObject[] googleDisable;
	
	public GameObject[] amazonEnable;
	public GameObject[] amazonDisable;
	
	public GameObject[] retailEnable;
	public GameObject[] retailDisable;
	
	void Awake ()
	{
		bool debugLog = Application.isEditor;
		
		// Setup the list of enabling platforms
		GameObject[] enabling = null;
		
		// Setup the list of disabling platforms
		GameObject[] disabling = null;
		
		// If we're building for Nook, enable those objects, and disable both those for Google and Amazon
		if (Globals.isNookBuild)
		{
			enabling = nookEnable;
			disabling = nookDisable;
		}else if(Globals.isRetailBuild)
		{
			enabling = retailEnable;
			disabling = retailDisable;
		} else if (Globals.isGoogleBuild)
		{	// We're building for Google, enable those objects and disable both those for Nook and Amazon
			enabling = googleEnable;
			disabling = googleDisable;
		} 
		else if (Globals.isAmazonBuild)
		{
			// We're building for Amazon, enable those objects and disble both those for Nook and Google
			enabling = amazonEnable;
			disabling = amazonDisable;
		}
		
		// Disabling comes first so an object on both lists ends up enabled.
		if (disabling != null)
			foreach(GameObject disableThisObject in disabling)
			{
				if (debugLog) Debug.Log("Disabling object for platform build "+disableThisObject.name);
				disableThisObject.SetActiveRecursively(false);
			}
		
		if (enabling != null)
			foreach(GameObject enableThisObject in enabling)
			{
				if (debugLog) Debug.Log("Enabling object for platform build "+enableThisObject.name);
				enableThisObject.SetActiveRecursively(true);
			}
	}
	
}
