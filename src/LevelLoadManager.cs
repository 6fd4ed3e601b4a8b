using UnityEngine;

/// <summary>
/// Fills one page of level slots for a district. The page size is the number of slots.
/// </summary>
public class LevelLoadManager : MonoBehaviour {
	
	public UILabel header;
    public UILabel brainsCounter;
	public GameObject unlockText;
    public GameObject[] slots;

	/// <summary>
	/// A stage below 1 is clamped to 1. With 10 slots, stage 2 covers level indexes 10 to 19.
	/// levelBrainsCollected, levelComplete and levelSequence must each hold at least nCurrentStage
	/// × slots.Length entries.
	/// </summary>
	public void SetupStage (int nCurrentStage) {
        PrefManager prefManager = SceneManager.getSceneManager().prefManager;
        int nLevelsPerPage = slots.Length;
        
        if(nCurrentStage < 1)
        {
            nCurrentStage = 1;
        }

        // The counter's total is fixed at 30, whatever the slot count.
        int nTotalPossibleBrainsForScreen = 30;
        int nBrainsCollected = 0;
        int nStartingLevel = (nCurrentStage - 1) * nLevelsPerPage;
                int nStoppingLevel = nCurrentStage * nLevelsPerPage;
        for (int i = nStartingLevel; i < nStoppingLevel; i++)
        {
            nBrainsCollected += prefManager.levelBrainsCollected[i];
        }

        // The key is built by appending the stage number, so stage 3 looks up "DISTRICT_03".
        header.text = Language.Get("DISTRICT_0" + nCurrentStage);
        brainsCounter.text = nBrainsCollected.ToString() + "/" + nTotalPossibleBrainsForScreen.ToString();
        
                for (int i = 0; i < nLevelsPerPage; i++)
        {
            int levelIndex = (nCurrentStage - 1) * nLevelsPerPage;
            string sceneName;

            int index = levelIndex + i;

            sceneName = SceneManager.levelSequence[index].ToString();

            // Every slot is set up unlocked, and -1 is passed as the fifth argument.
            bool bLocked = false;

			slots[i].GetComponent<LevelSlotHelper>().SetupLevel(sceneName, nCurrentStage, (i + 1),
                                                        prefManager.levelComplete[index], bLocked, -1,                                               
                                                        prefManager.levelBrainsCollected[index]);
			
        }
		
		// hide the unlock text and show small ads when an ad network is enabled
		if(AdNetworkPluginManager.CheckAdNetworkEnabled())
		{
			unlockText.active =false;
			SceneManager.getSceneManager().ShowSmallAds();
		}
		
    }
	
}
