/*
 * Gates ad and offerwall display behind build flags and a no-ads purchase, and passes platform
 * sign-in to achievement records. Awake stores the latest instance in a static field, keeps it
 * across scenes and subscribes to level-start and achievement events. The static Show and Hide
 * entry points return early unless outside the editor, with an instance, and with
 * CheckAdNetworkEnabled true; the delayed variants schedule instance methods by name with Invoke.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class AdNetworkPluginManager : MonoBehaviour 
{
    private static AdNetworkPluginManager _instance;

    public GameObject tapjoyManagerPrefab;
    public GameObject tapjoyManager;

    public bool GreeEnabled;

    /// <summary>
    /// Set by the first level start that passes the editor and ad checks; later level starts return
    /// at once.
    /// </summary>
    bool _onLevelInit;

    string _appleAppID = "YOUR_APPLE_APP_ID";

    /// <summary>
    /// bEnableAdNetworks is a fixed switch; _adNetworksEnabled caches the last answer, used while
    /// no StoreManager exists.
    /// </summary>
    private static bool bEnableAdNetworks = true;
    private static bool _adNetworksEnabled = true;
    public static int AdDisplayFreqBetweenLevels = 5;
    public static int AdDisplayFreqBetweenRetries = 10;
    public static float AdDisplayTimeBetweenLevels = 5.0f;
    public static int AdBlockBeforeLevel = 50;

	 static string _OpenFeintAppName = "Plight of the Zombie";
	 static string _OpenFeintID = "YOUR_OPENFEINT_ID";
	 static string _OpenFeintSecretKey = "YOUR_OPENFEINT_SECRET_KEY";
	 static string _OpenFeintAppID = "YOUR_OPENFEINT_APP_ID";

    public static AdNetworkPluginManager getInstance() { return _instance; }

    void Awake()
    {
        _adNetworksEnabled = bEnableAdNetworks && !Globals.isNookBuild && !Globals.isRetailBuild;
            
        // The most recent Awake wins; the static methods act only through this instance.
        _instance = this;
        DontDestroyOnLoad(this);
        SceneManager.LevelStarted += new System.EventHandler(OnLevelStarted);


        AchievementManager.AchievementEarned += new System.Action<string>(OnAchievementEarned);
    }

    void ProcessAuthentication(bool success)
    {
        PlayerPrefs.SetInt("EnabledGameCenter", (success) ? 1 : 0);

        // Runs whether or not sign-in succeeded.
        AchievementManager.SetUserID(Social.localUser.userName);
    }

    void OnDestroy()
    {
        SceneManager.LevelStarted -= new System.EventHandler(OnLevelStarted);
    }

    void OnAchievementEarned(string achievementID)
    {
    }

    void OnLevelStarted(System.Object obj, System.EventArgs args )
    {
        if( _onLevelInit )
            return;

        if (Application.isEditor)
            return;

        if (!CheckAdNetworkEnabled())
            return;

        _onLevelInit = true;
    }

    //check to see if a purchase has been made for no ads.

    public static bool CheckAdNetworkEnabled()
    {
        // Order sets precedence: isNookBuild turns ads off even in a limited build, and a limited
        // build keeps them on even when the no-ads item is owned.
        if (Globals.isNookBuild)
            return false;

        if (Globals.isLimitedBuild)
            return true;

        if (Globals.isRetailBuild)
            return false;

        // Without a StoreManager, return the value cached by Awake or by the last call that
        // reached the store.
        if (StoreManager.getInstance() == null)
            return _adNetworksEnabled;

        // Owning the ad-disabled item turns ads off; the answer is cached for calls made while no
        // StoreManager exists.
        _adNetworksEnabled = !StoreManager.getInstance().CheckPlayerOwns(InventoryManager.adDisabledID);

        return _adNetworksEnabled;
    }

    public static bool ShowFeaturedAppDelayed(float delaySeconds)
    {
        if (Application.isEditor)
            return false;

        if (_instance == null || !CheckAdNetworkEnabled())
            return false;

        // A positive delay schedules ShowFeaturedApp by name and returns true at once, so true
        // means scheduled and the delayed call's result is dropped; zero or negative delays call
        // it directly and return its result.
        if (delaySeconds > 0.0f)
            _instance.Invoke("ShowFeaturedApp", delaySeconds);
        else
            return _instance.ShowFeaturedApp();

        return true;
    }

    public bool ShowFeaturedApp()
    {
        if (Application.isEditor)
            return false;

        if (!CheckAdNetworkEnabled())
            return false;

        return false;
    }

    public bool ShowOfferwall()
    {
        if (Application.isEditor)
            return false;

        if (!CheckAdNetworkEnabled())
            return false;

        return false;
    }

    public static bool ShowOfferwallDelayed(float delaySeconds)
    {
        if (Application.isEditor)
            return false;

        if (_instance == null || !CheckAdNetworkEnabled())
            return false;

        // Scheduled by method name, so renaming ShowOfferwall breaks this path without a compile
        // error.
        if (delaySeconds > 0.0f)
            _instance.Invoke("ShowOfferwall", delaySeconds);
        else
            return _instance.ShowOfferwall();

        return true;
    }

    public static bool ShowAd(bool fullscreen, int x, int y )
    {
        if (Application.isEditor)
            return false;

        if (_instance == null || !CheckAdNetworkEnabled())
            return false;

        return false;
    }

    public static void HideAd()
    {
        if (Application.isEditor)
            return;

        if (_instance == null || !CheckAdNetworkEnabled())
            return;
    }

    public void GREEDashboard()
    {
        if (!GreeEnabled)
            return;
    }

    public void OnHeyZapCheckIn()
    {
    }

    void didFailToLoadInterstitialEvent()
    {
    }

    void didFinishInterstitialEvent( string param)
    { 
    }

    void didFailToLoadMoreAppsEvent()
    { 
    }

    void didFinishMoreAppsEvent( string param)
    {
    }

    void vungleMoviePlayedEvent(Hashtable data)
    {
    }


    void vungleStatusUpdateEvent(Hashtable data)
    {
    }


    void vungleViewDidDisappearEvent()
    {
    }


    void vungleViewWillAppearEvent()
    {
    }

}
