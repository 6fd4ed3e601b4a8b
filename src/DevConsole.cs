/*
 * In debug builds, draws the accumulated log text in an on-screen scroll area once any line is
 * logged. LogError and LogInfo append to shared static text and also write to Unity's Debug log.
 */
using UnityEngine;

public class DevConsole : MonoBehaviour
{
    private static bool showConsole;
    private static string text = "PotZ Dev Console - Here Be Errors\n";

    private void Start()
    {
		// Disabling stops OnGUI, but the static log methods still append text.
		if (!Debug.isDebugBuild)
			enabled = false;
	} 

    private Vector2 scrollPos = new Vector2(0,0);

    private void OnGUI()
    {
        if (showConsole)
        {
            scrollPos = GUI.BeginScrollView(new Rect(150, 0.85f * Screen.height, 0.25f * Screen.width, 0.15f * Screen.height), scrollPos, new Rect(0, 0, 0.22f * Screen.width, Screen.height));
            GUI.TextArea(new Rect(0, 0, 0.23f * Screen.width, Screen.height), text);
            GUI.EndScrollView();
        }
    }

    public static void LogError(string line)
    {
        showConsole = true;
        text += "ERROR: " + line + "\n";
        Debug.LogError(line);
    }

    public static void LogInfo(string line)
    {
        showConsole = true;
        text += "Info: " + line + "\n";
        Debug.Log(line);
    }
}
