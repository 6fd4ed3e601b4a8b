/*
 * Shows splashImages one at a time and then loads levelToLoad. Awake first applies the saved
 * screen resolution. Start hides every image and gives each one a TweenAlpha that waits timeToShow
 * and then fades from 1 to 0 over timeToFade, with the finish callback pointed at TweenComplete on
 * this object. TweenComplete is first invoked after delayBeforeAny, and each finished fade then
 * reveals the next hidden image.
 */
using UnityEngine;

public class SplashScreen : MonoBehaviour
{
    public Camera targetCamera;
    public UITexture[] splashImages;
    public Color[] backgroundColors;
    public float delayBeforeAny;
    public float timeToShow;
    public float timeToFade;
    public string levelToLoad;

    void Awake()
    {
        HandleScreenResolution();
    }

	// Use this for initialization
	void Start () 
    {
		// The camera lookup falls back to a Camera on this object, then to one in its children.
		if (null == targetCamera)
		{
			targetCamera = GetComponent<Camera>();
		}
		
		if (null == targetCamera)
		{
			targetCamera = GetComponentInChildren<Camera>();
		}
		
        foreach (UITexture tex in splashImages)
        {
            tex.gameObject.active = false;

            TweenAlpha tween = tex.GetComponent<TweenAlpha>();
            if (null == tween)
            {
                tween = tex.gameObject.AddComponent<TweenAlpha>();
                
            }
            tween.duration = timeToFade;
            tween.delay = timeToShow;
            tween.from = 1.0f;
            tween.to = 0.0f;
            tween.style = UITweener.Style.Once;
            tween.method = UITweener.Method.EaseIn;
            tween.callWhenFinished = "TweenComplete";
            tween.eventReceiver = gameObject;            
        }

        // The first colour shows during delayBeforeAny, before any image appears.
        if (backgroundColors.Length > 0)
        {
            targetCamera.backgroundColor = backgroundColors[0];   
        }

        Invoke("TweenComplete", delayBeforeAny);
    }

    void TweenComplete()
    {
        int i = 0;
        // Trace with three images: the first three calls activate images 0, 1 and 2 in turn, and
        // the fourth call finds none hidden and loads the level.
        foreach (UITexture tex in splashImages)
        {
            if (!tex.gameObject.active)
            {
                tex.gameObject.active = true;
                TweenAlpha tween = tex.gameObject.GetComponent<TweenAlpha>();
                tween.Play(true);

                // The index i matches the image index, so an image past the end of the colour list
                // keeps the previous background.
                if (i < backgroundColors.Length)
                {
                    targetCamera.backgroundColor = backgroundColors[i];
                }
                return;
            }
            i++;
        }

        Application.LoadLevel(levelToLoad);
    }

    public static void HandleScreenResolution()
    {
        if (Globals.isLORVOZABuild)
        {
            // Defaults come from the last entry of Screen.resolutions, and fullscreen defaults to
            // on (1).
            int lastResIndex = Screen.resolutions.Length - 1;
            int defWidth = Screen.resolutions[lastResIndex].width;
            int defHeight = Screen.resolutions[lastResIndex].height;
            int fs = SaveData.GetInt("fullscreen", 1, true);

            int width = SaveData.GetInt("width", defWidth, true);
            int height = SaveData.GetInt("height", defHeight, true);

            // In fullscreen, the fullscreen_width and fullscreen_height config keys override the
            // defaults, while the stored width and height stay as they were read.
            if (fs == 1)
            {
                // If there is a width and height override specified, go with those...
                if (SaveData.HasKey("fullscreen_width", true))
                {
                    defWidth = SaveData.GetInt("fullscreen_width", defWidth, true);
                    Debug.Log("Setting override to width: " + defWidth);
                }

                if (SaveData.HasKey("fullscreen_height", true))
                {
                    defHeight = SaveData.GetInt("fullscreen_height", defHeight, true);
                    Debug.Log("Setting override to height: " + defHeight);
                }

                Debug.Log("Going fullscreen to " + defWidth + " x " + defHeight);
                Screen.SetResolution(defWidth, defHeight, true);
            }
            else
            {
                // Not Fullscreen
                // Then ensure the width and height don't exceed a reasonable maximum...
                if (width > 1024) width = 1024;
                // The windowed size is capped; for example, a stored 1920 x 1080 becomes 1024 x
                // 768 and is saved back that way.
                if (height > 768) height = 768;

                Debug.Log("Going windowed to " + width + " x " + height);
                Screen.SetResolution(width, height, false);
            }

            // Save Settings
            SaveData.SetInt("fullscreen", fs, true);
            // Writing the values back stores the first-run defaults, and SaveToDisk also rewrites
            // the save file with whatever is in memory.
            SaveData.SetInt("width", width, true);
            SaveData.SetInt("height", height, true);
            SaveData.SaveToDisk();
        }
    }
}
