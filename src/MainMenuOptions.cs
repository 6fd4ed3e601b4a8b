/*
 * Handles main-menu buttons: sound toggle, options dialog and a social panel with outside links.
 * The sound setting lives in SaveData under "soundenabled", on by default, and is mirrored in the
 * icon and in the scene manager's AudioSource volume. Link URLs start from the field values unless
 * SaveData holds overrides, and each link click toggles the social panel, reports an event through
 * FlurryManager and opens the URL.
 */
using UnityEngine;

public class MainMenuOptions : MonoBehaviour
{
    public UISprite soundIcon;

    bool optionsVisible;
    bool socialVisible;
    bool _bShowAchievements;

    string facebookURL = "http://social.example/gamepage";
    string twitterURL = "http://microblog.example/gameuser";
    string youTubeURL = "http://video.example/user/gamestudio";

	private void Awake ()
    {
    }

    void Start()
    {
        optionsVisible = false;
        socialVisible = false;

        soundIcon.spriteName = (SaveData.GetInt("soundenabled", 1, true) > 0) ? "Settings_SoundOn.png" : "Settings_SoundOff.png";

        // Saved values replace the built-in addresses when present.
        facebookURL = SaveData.GetString("facebookURL", facebookURL);
        twitterURL = SaveData.GetString("twitterURL", twitterURL);
        youTubeURL = SaveData.GetString("youTubeURL", youTubeURL);
    }

	void OptionsClicked()
    {
        ConfigDialog.GetInstance().Show();

        optionsVisible = !optionsVisible;
    }

    void ReportOptionsClosed()
    {
        optionsVisible = false;
    }

    void ToggleSoundVolume()
    {
        // Reads the saved state, flips it, then updates icon, storage and volume to the flipped
        // value.
        bool bSoundEnabled = (SaveData.GetInt("soundenabled", 1, true) > 0);

        bSoundEnabled = !bSoundEnabled;

        soundIcon.spriteName = (bSoundEnabled) ? "Settings_SoundOn.png" : "Settings_SoundOff.png";

        SaveData.SetInt("soundenabled", (bSoundEnabled) ? 1 : 0, true);

        // Toggling sound also opens the options dialog, which takes the flag saved above, and flips
        // optionsVisible.
        OptionsClicked();

        SceneManager sceneManager = SceneManager.getSceneManager();
        // Volume is all or nothing: 1 with sound on, 0 with it off.
        sceneManager.GetComponent<AudioSource>().volume = (bSoundEnabled) ? 1.0f : 0.0f;
    }

    void SocialClicked()
    {
        // Plays the closing clip if the panel is showing and the opening one otherwise, then flips
        // the flag, so a link click made with the panel open closes it.
        GetComponent<Animation>().Play(socialVisible ? "Social_Close" : "Social_Open");
        socialVisible = !socialVisible;
    }

    void ReportSocialClosed()
    {
        // Clearing the flag makes the next SocialClicked play the opening clip.
        socialVisible = false;
    }

    void FacebookClicked()
    {
        SocialClicked();

        FlurryManager.ReportEvent("Clicked Facebook");
        Application.OpenURL(facebookURL);
    }

    void GREEOrGameCenterClicked()
    {
        SocialClicked();
    }

    void ProcessAuthentication(bool success)
    {
    }

    void HeyZapClicked()
    {
    }

    void TwitterClicked()
    {
        SocialClicked();

        FlurryManager.ReportEvent("Clicked Twitter");

        Application.OpenURL(twitterURL);
    }

    void YouTubeClicked()
    {
        SocialClicked();

        FlurryManager.ReportEvent("Clicked YouTube");
        Application.OpenURL(youTubeURL);
    }
}
