/*
 * Holds prefab and material references set in the inspector for effects, units, towers, the path
 * marker and the GUI counters.
 */
using UnityEngine;

public class PrefabManager : MonoBehaviour {

    public GameObject hitEffectPrefab;
    public GameObject killHumanEffectPrefab;
    public GameObject killZombieEffectPrefab;
    public GameObject destroyBreakableEffect;

    public GameObject herderFlagPrefab;
    public GameObject chunkerPrefab;
    public GameObject creeperPrefab;
    public GameObject hammerPrefab;
    public GameObject herderPrefab;
    public GameObject lungerPrefab;
    public GameObject lurkerPrefab;
    public GameObject screamerPrefab;
    public GameObject humanPrefab;
    public GameObject towerPrefab;
    public GameObject towerGhostPrefab;

    public GameObject destMarker;
    public GameObject guiTimer;
    public GameObject guiAmmoCounter2;
    public GameObject guiAmmoCounter4x;
    public GameObject guiAmmoCounter6;


    public Material zombiePathMaterial;
    public Material humanPathMaterial;

    /// <summary>
    /// Each call goes through SceneManager's prefabManager object and GetComponent, so it returns
    /// the component attached to that object, not necessarily this one.
    /// </summary>
    public static PrefabManager getPrefabManager()
    {
        return SceneManager.getSceneManager().prefabManager.GetComponent<PrefabManager>();
    }
}
