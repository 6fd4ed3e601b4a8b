/*
 * Drives one level-select slot: Start finds its brain icons and level label by path, SetupLevel
 * fills them and stores the scene, and a click hides ads then loads that scene after a quarter
 * second.
 */
using UnityEngine;

public class LevelSlotHelper : MonoBehaviour
{
    public string targetScene;
    public GameObject goLevelNum;
    int stageNum = 1;
    int levelNum = 1;

    GameObject[] goBrains = new GameObject[3];

	void Start ()
    {
        // Paths begin with this object's name, so each slot needs a unique name.
        goBrains[0] = GameObject.Find(gameObject.name + "/slot_brain01");
        goBrains[1] = GameObject.Find(gameObject.name + "/slot_brain02");
        goBrains[2] = GameObject.Find(gameObject.name + "/slot_brain03");

        goLevelNum = GameObject.Find(gameObject.name + "/Text_LevelNumber");
	}

    void Reset()
    {
        for (int i = 0; i < 3; i++ )
        {
            goBrains[i].SetActiveRecursively(false);
        }

        goLevelNum.SetActiveRecursively(false);
    }

    public void SetupLevel(string levelToLoad, int nStage, int nLevel, bool bComplete, bool bNext, int nStars, int nBrains)
    {
        // Needs Start to have filled goBrains and goLevelNum first.
        Reset();

        // An empty name keeps the scene already set.
        if (levelToLoad.Length > 0)
        {
            targetScene = levelToLoad;
        }

        stageNum = nStage;
        levelNum = nLevel;

        goLevelNum.SetActiveRecursively(nLevel > 0);
        UILabel levelNumLabel = goLevelNum.GetComponent<UILabel>();

        // Stage 2, level 7 reads "2-7"; the text is set even when the label stays hidden.
        levelNumLabel.text = nStage.ToString() + "-" + nLevel.ToString();

        // nBrains must be 0 to 3, the size of goBrains.
        for (int i = 0; i < nBrains; i++ )
        {
            goBrains[i].SetActiveRecursively(true);
        }
    }

    void OnClick()
    {
        SceneManager.getSceneManager().HideAds();
        Invoke("DelayLoadLevel", 0.25f);
    }

    void DelayLoadLevel()
    {
        SceneManager sceneManager = SceneManager.getSceneManager();
        sceneManager.LoadSpecificLevel(targetScene, 0.5f);
    }
}
