using UnityEngine;

/// <summary>
/// Holds the district packs set in the inspector, each with a name key, a purchase id and its level
/// names. The component listens to SceneManager.LevelStarted from Awake until it is destroyed.
/// </summary>
public class LevelSetManager : MonoBehaviour {

    [System.Serializable]
    public class LevelPack
    {
        public string levelNameKey;
        public string inAppPurchase;
        public string[] levelNames;
    }
	

    public LevelPack[] districts;
    
    private bool[] availableDistricts;

    private LevelSetManager _instance;

    void Awake()
    {
        _instance = this;
        SceneManager.LevelStarted += new System.EventHandler(OnLevelStarted);
    }

    void OnDestroy()
    {
        SceneManager.LevelStarted -= new System.EventHandler(OnLevelStarted);
    }
    void OnLevelStarted(object obj, System.EventArgs args)
    {
    }

    private static void UnlockLevel(string purchaseID)
    {
    }
}
