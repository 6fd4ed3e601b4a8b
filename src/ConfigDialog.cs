using UnityEngine;

/// <summary>
/// Settings dialog for full screen and sound. Changes are saved only in Hide.
/// </summary>
public class ConfigDialog : MonoBehaviour
{
	#region Singleton
	// Keep this a singleton independent of prefab to store some status stuffs
	// like checkboxes.
	private static ConfigDialog _instance = null;
	public static ConfigDialog GetInstance()
	{
		return _instance;
	}
	/// <summary>
	/// The last ConfigDialog to wake becomes the instance. Any earlier one is no longer reachable
	/// here.
	/// </summary>
	void Awake()
	{
		_instance = this;
	}
	#endregion
    public string animIn;
    public string animOut;
    public string animDefault;

    public UISprite fullscreenCheckbox;
    public UISprite sfxCheckbox;
    public GameObject info;
    public UISprite overlayBackground;

    public string fullscreenOn;
    public string fullscreenOff;
    public string sfxOn;
    public string sfxOff;

    private Animation _anim;
	private bool _fullscreen;
	private bool _wasfullscreen;
    private bool _sfx = true;

    void Start()
    {
        // Both settings default to on (1) when nothing is saved.
        _fullscreen = SaveData.GetInt("fullscreen", 1, true) == 1;
        _sfx = SaveData.GetInt("soundenabled", 1, true) == 1;
        // Keeps the starting full-screen state.
        _wasfullscreen = _fullscreen;

        _anim = gameObject.GetComponent<Animation>();
        _anim.Play(animDefault);

        fullscreenCheckbox.spriteName = _fullscreen ? fullscreenOn : fullscreenOff;
        sfxCheckbox.spriteName = _sfx ? sfxOn : sfxOff;
        fullscreenCheckbox.MakePixelPerfect();
        sfxCheckbox.MakePixelPerfect();
        overlayBackground.gameObject.active = false;
    }

    public void Show()
    {
        // The main menu's sound toggle may have changed the saved flag since Start.
        _sfx = SaveData.GetInt("soundenabled", 1, true) == 1;
        sfxCheckbox.spriteName = _sfx ? sfxOn : sfxOff;
        sfxCheckbox.MakePixelPerfect();
        _anim.Play(animIn);
        overlayBackground.gameObject.active = true;
    }

    public void Hide()
    {
        overlayBackground.gameObject.active = false;
        _anim.Play(animOut);
        // Settings are written and flushed to disk before the resolution is applied, so
        // HandleScreenResolution presumably reads the saved value.
        SaveData.SetInt("fullscreen", _fullscreen ? 1 : 0, true);
        SaveData.SetInt("soundenabled", _sfx ? 1 : 0, true);
        SaveData.SaveToDisk();
    
		SplashScreen.HandleScreenResolution();
    }

    public void ToggleSound()
    {
        _sfx = !_sfx;
        sfxCheckbox.spriteName = _sfx ? sfxOn : sfxOff;
        sfxCheckbox.MakePixelPerfect();

        // Sound mutes immediately by setting the SceneManager audio source volume. The flag itself
        // is saved only on Hide.
        SceneManager.getSceneManager().gameObject.GetComponent<AudioSource>().volume = _sfx ? 1 : 0; //i am notthrilled with this, should really be its own class that worries about those settings as its on teh perilous "SceneManger.Awake()" cobbing :(
    }

    public void ToggleFullscreen()
    {
        // Full screen only updates the checkbox here and takes effect when Hide runs.
        _fullscreen = !_fullscreen;
        fullscreenCheckbox.spriteName = _fullscreen ? fullscreenOn : fullscreenOff;
        fullscreenCheckbox.MakePixelPerfect();
    }

    public void About()
    {
        Hide();
    }
}
