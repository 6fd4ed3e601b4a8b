/*
 * Keeps one analytics object alive for the whole run. Awake gives the object the class name, keeps
 * it across scene loads and stores it as the static instance. In the editor, each report method
 * and each lifecycle hook returns at once. Elsewhere, the report methods call ValidateInstance,
 * which starts a session only the first time and only in non-debug builds. A session start is also
 * attempted on Start and whenever the app resumes.
 */
using UnityEngine;
using System.Collections.Generic;


public class FlurryManager : UnityEngine.MonoBehaviour
{
    private static FlurryManager _instance;


    /// <summary>
    /// Only ValidateInstance sets this flag, so in debug builds it stays false. ShowFlurryAd then
    /// returns false, and HideFlurryAd returns early.
    /// </summary>
    private static bool _initialized = false;

    private static void StartFlurrySession()
    {
    }


    public static FlurryManager getInstance()
    {
        return _instance;
    }

    void Awake()
    {
        this.gameObject.name = this.GetType().ToString();

        GameObject.DontDestroyOnLoad(this);

        _instance = this;
    }

    void Start()
    {
        if (Application.isEditor)
        {
            return;
        }

        StartFlurrySession();

    }
    
    void OnApplicationPause(bool bPause)
    {
        if (Application.isEditor)
        {
            return;
        }

        // A false bPause means the app is resuming, which is when a new session is started.
        if(!bPause)
        {
            StartFlurrySession();
        }
    }
    
    void OnApplicationQuit()
    {
        if (Application.isEditor)
        {
            return;
        }
    }

    private static void ValidateInstance()
    {
        if (Application.isEditor)
        {
            return;
        }

        if (_initialized == false && Debug.isDebugBuild == false)
        {
            StartFlurrySession();
            _initialized = true;
        }
    }

    public static void ReportEvent(string eventItem)
    {
        if (Application.isEditor)
        {
            return;
        }

        ValidateInstance();
    }

    public static void ReportEvent(string eventItem, Dictionary<string, string> eventParams)
    {
        if (Application.isEditor)
        {
            return;
        }

        ValidateInstance();
    }


    public static void ReportTimedEvent(string eventItem)
    {
        if (Application.isEditor)
        {
            return;
        }

        ValidateInstance();
    }

    public static void EndTimedEvent(string eventItem)
    {
        if (Application.isEditor)
        {
            return;
        }

        ValidateInstance();
    }

    public static bool ShowFlurryAd(bool fullscreen, int xPos, int yPos)
    {
        // The method returns false whether or not the session has been initialized.
        if(!_initialized)
		{
			return false;
		}
        
		return false;
    }

    public static void HideFlurryAd()
    {
        if (!_initialized)
        {
            return;
        }
        
    }

}
