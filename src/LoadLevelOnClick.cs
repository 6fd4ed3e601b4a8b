/*
 * When NGUI sends OnClick, asks the scene manager to load targetScene, passing 0.25 as the second
 * argument.
 */
using UnityEngine;

[AddComponentMenu("Scripts/Click to Load Level (NGUI-OnClick)")]
public class LoadLevelOnClick : MonoBehaviour
{
    public string targetScene;
    public bool loadAsync;

    public void OnClick()
    {
        SceneManager.getSceneManager().LoadSpecificLevel(targetScene, 0.25f);
    }
}
