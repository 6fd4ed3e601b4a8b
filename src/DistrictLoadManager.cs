/*
 * Shows the player's total brain count on the district select screen and reacts to each level
 * start. SetupDistrictSelect sums the saved per-level brain counts from the scene manager's
 * PrefManager. It also works out how many brains can be earned, which depends on the build flags,
 * and moves the counter to a height that depends on the platform. Start subscribes OnLevelStarted
 * to SceneManager.LevelStarted, and OnDestroy removes it again. On limited builds that handler
 * shifts the grid and stops the slots from being dragged. When the gotoDistSelect flag is set, it
 * also clicks through to the play button once.
 */
using UnityEngine;
using System;

public class DistrictLoadManager : MonoBehaviour {

	public GameObject[] slots;
    public UILabel totalAllBrains;
    public GameObject BrainsCountTotalGroup;
    public GameObject districtGrid;

	void SetupDistrictSelect () {
        int totalBrainsAvailable = 0;
        int nCollectedBrains = 0;
        PrefManager prefManager = SceneManager.getSceneManager().prefManager;
        // Each level counts for three brains, so with 40 saved levels the total is 120.
        totalBrainsAvailable = prefManager.levelBrainsCollected.Length * 3;
        foreach (int cnt in prefManager.levelBrainsCollected)
        {
            nCollectedBrains += cnt;
        }

        if(Globals.isLimitedBuild){
            totalBrainsAvailable = 30;
		}
		if(Globals.isNookBuild){
			// This uses integer division, so a levelCount of 43 gives (43 - 3) / 10 = 4 districts
			// and 120 brains. When both flags are set, this block runs last and its value is the
			// one kept.
			int districtCount = (Application.levelCount - 3) / 10;
            totalBrainsAvailable = 30 * districtCount;
		}

        totalAllBrains.text = nCollectedBrains.ToString() + "/" + totalBrainsAvailable.ToString();

        // Place the counter for the platform so it sits under the pause button.
        if (BrainsCountTotalGroup != null)
        {
            Vector3 brainPos = BrainsCountTotalGroup.transform.localPosition;
            if (Application.platform == RuntimePlatform.Android)
            {
                brainPos.y = -230.0f;
            }
            else
            {
                brainPos.y = 325.0f;
            }
            BrainsCountTotalGroup.transform.localPosition = brainPos;
        }
     }
	void Start () {
            SceneManager.LevelStarted += new System.EventHandler(OnLevelStarted);
    }

    void OnDestroy()
    {
        // Removing a new delegate works because C# delegates are equal when they have the same
        // target and method.
        SceneManager.LevelStarted -= new System.EventHandler(OnLevelStarted);
    }
    void OnLevelStarted(object obj, System.EventArgs args)
    {
		if(Globals.isLimitedBuild){
			if(districtGrid != null){
				Vector3 pos = districtGrid.transform.localPosition;
				pos.x = -80.0f;
				districtGrid.transform.localPosition = pos;
           	
            
				foreach(GameObject child in slots){
					UIDragObject drag = child.GetComponent("UIDragObject") as UIDragObject;
					if(null != drag){
						// disable the script that allows scrolling
						drag.enabled = false;
					}
				}
			}
		}
		
        // The flag is cleared before the click is sent, so the skip happens only once. An object
        // named PlayButton_bgrd must exist in the scene.
        if(SceneManager.getSceneManager().prefManager.gotoDistSelect)
        {
            SceneManager.getSceneManager().prefManager.gotoDistSelect = false;
            GameObject.Find("PlayButton_bgrd").SendMessage("OnClick");
        }
    }
	
}
