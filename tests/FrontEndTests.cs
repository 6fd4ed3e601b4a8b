/*
 * Drives the front end through the test engine host with menu clicks and stepped frames, then
 * checks sprites, audio volume, screen size, saved values, the loaded scene and the URLs the host
 * recorded as opened. Most tests build the main menu with LoadMenu and simulate a later launch
 * with QuitAndRelaunch, which makes SaveData read its files again. Scene tests register small
 * scenes whose build callbacks configure the component under test, so the timings can be traced
 * step by step. Web data comes from a local HTTP listener that encrypts a payload with the
 * reader's own key and IV, and the test waits for the reply in real time.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>Jobs 20-24 and 27: settings, splash sequence, daily bonus, keypad lock, web data, ads and analytics.</summary>
public class FrontEndTests : GameTest
{
    /// <summary>
    /// Parses the saved config.ini text as JSON; SavedFile requires exactly one file in the test
    /// home folder ending with that name, so the call throws if the options dialog has not written
    /// it yet.
    /// </summary>
    private static Hashtable ConfigFile() { return File.ReadAllText(SavedFile("config.ini")).hashtableFromJson(); }

    /// <summary>
    /// GameObject.Find returns only active objects, so a hidden or missing widget makes this throw
    /// instead of returning a stale sprite name.
    /// </summary>
    private static string Sprite(string name) { return GameObject.Find(name).GetComponent<UISprite>().spriteName; }

    [Fact]
    public void TheOptionsDialogWritesSoundAndFullscreenToTheConfigFileOnClose()
    {
        // On a first launch, sound and fullscreen both start on, and turning both off must reach
        // the config file only when the dialog closes.
        LoadMenu();
        AudioSource music = menu.sceneManager.GetComponent<AudioSource>();
        Assert.Equal("sfx_on", Sprite("SfxBox"));
        Assert.Equal("fullscreen_on", Sprite("FullscreenBox"));
        Click("OptionsButton");
        Assert.True(GameObject.Find("ConfigOverlay") != null);
        Assert.True(menu.config.animation.IsPlaying("Config_in"));

        Click("ConfigSound");
        Click("ConfigFullscreen");
        Assert.Equal("sfx_off", Sprite("SfxBox"));
        // Muting the effects box also silences the menu music at once, before anything is saved.
        Assert.Equal(0f, music.volume);
        Click("ConfigClose");
        Assert.True(GameObject.Find("ConfigOverlay") == null);
        Hashtable config = ConfigFile();
        Assert.Equal(0, config.getInt("soundenabled"));
        Assert.Equal(0, config.getInt("fullscreen"));
        // With fullscreen off, the saved windowed size is 1024 by 768, and the screen has already
        // switched to it.
        Assert.Equal(1024, config.getInt("width"));
        Assert.Equal(768, config.getInt("height"));
        Assert.False(Screen.fullScreen);
        Assert.Equal(1024, Screen.width);

        // After a relaunch, the menu must restore both settings from the file and not from values
        // still held in memory.
        QuitAndRelaunch();
        LoadMenu();
        Assert.Equal(0f, menu.sceneManager.GetComponent<AudioSource>().volume);
        Assert.Equal("sfx_off", Sprite("SfxBox"));
        Assert.Equal("fullscreen_off", Sprite("FullscreenBox"));
    }

    [Fact]
    public void FullscreenTakesTheDesktopSizeOrTheSavedOverride()
    {
        // With no saved override, fullscreen takes the desktop size the host reports, 1280 wide
        // here; the saved 800 by 600 pair then replaces it on the next call.
        SplashScreen.HandleScreenResolution();
        Assert.True(Screen.fullScreen);
        Assert.Equal(1280, Screen.width);
        SaveData.SetInt("fullscreen_width", 800, true);
        SaveData.SetInt("fullscreen_height", 600, true);
        SplashScreen.HandleScreenResolution();
        Assert.Equal(800, Screen.width);
        Assert.Equal(600, Screen.height);
    }

    [Fact]
    public void TheMainMenuSoundToggleTurnsSoundOffAndBackOn()
    {
        LoadMenu();
        AudioSource music = menu.sceneManager.GetComponent<AudioSource>();
        // The menu's own toggle mutes the music, saves soundenabled as 0 and also opens the
        // options overlay, whose effects box shows the same state.
        Click("ToggleSoundVolumeButton");
        Assert.Equal("Settings_SoundOff.png", Sprite("SoundIcon"));
        Assert.Equal(0f, music.volume);
        Assert.Equal(0, SaveData.GetInt("soundenabled", 1, true));
        Assert.True(GameObject.Find("ConfigOverlay") != null);
        Assert.Equal("sfx_off", Sprite("SfxBox"));
        Click("ConfigClose");
        Assert.Equal(0, ConfigFile().getInt("soundenabled"));

        // A second press turns sound back on, and the volume of 1 must survive the saved file and
        // a relaunch.
        Click("ToggleSoundVolumeButton");
        Assert.Equal("Settings_SoundOn.png", Sprite("SoundIcon"));
        Assert.Equal(1f, music.volume);
        Click("ConfigClose");
        QuitAndRelaunch();
        LoadMenu();
        Assert.Equal(1f, menu.sceneManager.GetComponent<AudioSource>().volume);
        Assert.Equal("Settings_SoundOn.png", Sprite("SoundIcon"));
    }

    [Fact]
    public void SocialLinksOpenTheDefaultOrSavedAddress()
    {
        // Only the second social button has a saved address, so the first opens its built-in
        // default and the second opens the saved one, in click order.
        SaveData.SetString("twitterURL", "http://example.invalid/saved");
        LoadMenu();
        Click("SocialButton");
        // Choosing a link also plays the close animation, so the social panel is opened again
        // before the second link.
        Assert.True(menu.options.animation.IsPlaying("Social_Open"));
        Click("FacebookButton");
        Assert.True(menu.options.animation.IsPlaying("Social_Close"));
        Click("SocialButton");
        Click("TwitterButton");
        Assert.Equal(new[] { "http://social.example/gamepage", "http://example.invalid/saved" }, EngineHost.OpenedURLs);
    }

    [Fact]
    public void TheSplashImagesShowInTurnThenTheNextSceneLoads()
    {
        UITexture[] images = null;
        Camera camera = null;
        // The build callback runs when the scene loads, so images and camera are only set after
        // LoadScene.
        EngineHost.RegisterScene("Splash", () =>
        {
            camera = Scenes.MainCamera().GetComponent<Camera>();
            images = new[] { Scenes.Widget<UITexture>(new GameObject("Logo1"), "Image"), Scenes.Widget<UITexture>(new GameObject("Logo2"), "Image") };
            SplashScreen splash = camera.gameObject.AddComponent<SplashScreen>();
            splash.splashImages = images;
            splash.backgroundColors = new[] { Color.black, Color.white };
            splash.delayBeforeAny = 0.5f;
            splash.timeToShow = 1f;
            splash.timeToFade = 0.5f;
            splash.levelToLoad = SceneManager.MainMenuName;
        });
        EngineHost.RegisterScene(SceneManager.MainMenuName, () => Scenes.MainCamera());
        EngineHost.LoadScene("Splash");

        // Timeline: the first logo appears after the 0.5 s delay (hidden at 0.4 s, shown at 0.6
        // s), holds 1 s and fades for 0.5 s. At 1.7 s it is part faded, and at 2.2 s it is gone
        // and the second logo shows on white.
        EngineHost.StepSeconds(0.4f);
        Assert.False(images[0].gameObject.activeSelf);
        EngineHost.StepSeconds(0.2f);
        Assert.True(images[0].gameObject.activeSelf);
        Assert.False(images[1].gameObject.activeSelf);
        Assert.Equal(Color.black, camera.backgroundColor);
        EngineHost.StepSeconds(1.1f);
        Assert.True(images[0].alpha < 1f);
        EngineHost.StepSeconds(0.5f);
        Assert.Equal(0f, images[0].alpha);
        Assert.True(images[1].gameObject.activeSelf);
        Assert.Equal(Color.white, camera.backgroundColor);
        // The second logo ends at about 3.5 s, so the scene is still Splash at 2.2 s and the main
        // menu has loaded by 3.8 s.
        Assert.Equal("Splash", Application.loadedLevelName);
        EngineHost.StepSeconds(1.6f);
        Assert.Equal(SceneManager.MainMenuName, Application.loadedLevelName);
    }

    [Fact]
    public void AFadeSplashFadesInHoldsFadesOutAndLoadsTheNextScene()
    {
        UIPanel panel = null;
        EngineHost.RegisterScene("Logo", () =>
        {
            Scenes.MainCamera();
            var root = new GameObject("Fade");
            SplashFadeInOut fade = root.AddComponent<SplashFadeInOut>();
            fade.timeDelayOnStart = 0.2f;
            fade.timeFadeIn = 0.5f;
            fade.timeFullAlpha = 0.5f;
            fade.timeFadeOut = 0.5f;
            fade.nextLevel = SceneManager.MainMenuName;
            panel = Scenes.Widget<UIPanel>(root, "Panel");
            panel.gameObject.AddComponent<TweenAlpha>();
        });
        EngineHost.RegisterScene(SceneManager.MainMenuName, () => Scenes.MainCamera());
        EngineHost.LoadScene("Logo");
        // Timeline with a 0.2 s delay, 0.5 s fade in, 0.5 s hold and 0.5 s fade out: fully shown
        // at about 0.75 s, mid fade-out at about 1.45 s (fade-out runs from 1.2 s to 1.7 s), next
        // scene loaded by about 1.8 s.
        EngineHost.Step();
        Assert.Equal(0f, panel.alpha);
        EngineHost.StepSeconds(0.75f);
        Assert.Equal(1f, panel.alpha);
        EngineHost.StepSeconds(0.7f);
        Assert.InRange(panel.alpha, 0.02f, 0.99f);
        EngineHost.StepSeconds(0.35f);
        Assert.Equal(SceneManager.MainMenuName, Application.loadedLevelName);
    }

    /// <summary>
    /// Saves the calendar date of daysAgo days back with the given streak; AddDays handles month
    /// and year rollover, so the test holds at the start of a month.
    /// </summary>
    private static void LastPlayed(int daysAgo, int streak)
    {
        DateTime day = DateTime.Now.AddDays(-daysAgo);
        SaveData.SetInt("LastPlayedDay", day.Day);
        SaveData.SetInt("LastPlayedMonth", day.Month);
        SaveData.SetInt("LastPlayedYear", day.Year);
        SaveData.SetInt("NumContinuousPlayDays", streak);
    }

    [Fact]
    public void TheNextDaysLaunchPaysAGrowingDailyBonus()
    {
        LoadMenu();
        // A same-day launch or a return to the menu pays nothing; only a launch with an earlier
        // saved date adds coins.
        Assert.Equal("0", menu.store.displayCoins.text);
        Assert.Equal(DateTime.Now.Day, SaveData.GetInt("LastPlayedDay"));
        StartScene(SceneManager.MainMenuName);
        Assert.Equal("0", menu.store.displayCoins.text);

        // Launched on the next day: the menu's PlayerInfo starts before the progress is read.
        QuitAndRelaunch();
        LastPlayed(1, 2);
        LoadMenu();
        // Yesterday with a streak of 2: the streak becomes 3 and 20 coins are paid.
        Assert.Equal("20", menu.store.displayCoins.text);
        Assert.Equal(3, SaveData.GetInt("NumContinuousPlayDays"));

        // Back to the menu with the progress already read.
        LastPlayed(1, 3);
        StartScene(SceneManager.MainMenuName);
        // Yesterday with a streak of 3: coins rise from 20 to 145, so this day pays 125 and the
        // streak drops back to 0.
        Assert.Equal("145", menu.store.displayCoins.text);
        Assert.Equal(0, SaveData.GetInt("NumContinuousPlayDays"));

        QuitAndRelaunch();
        LastPlayed(3, 2);
        LoadMenu();
        // A gap of three days pays 10 (145 to 155) and restarts the streak at 1.
        Assert.Equal("155", menu.store.displayCoins.text);
        Assert.Equal(1, SaveData.GetInt("NumContinuousPlayDays"));
    }

    [Fact]
    public void TheKeypadLoadsItsLevelOnTheRightCodeAndClearsOnRequest()
    {
        EngineHost.RegisterScene("Level05", () => Scenes.MainCamera());
        // Keyed by the value each button sends; -1 is the clear key.
        var keys = new System.Collections.Generic.Dictionary<int, KeylockButton>();
        EngineHost.Build(() =>
        {
            Scenes.MainCamera();
            var root = new GameObject("Keypad");
            Keylock keylock = root.AddComponent<Keylock>();
            keylock.storedCode = new[] { 1, 2, 3 };
            keylock.levelToLoad = "Level05";
            foreach (int key in new[] { 1, 2, 3, -1 })
            {
                KeylockButton button = Scenes.Widget<KeylockButton>(root, "Key" + key);
                button.rootTarget = root;
                button.keyToSend = key;
                button.label = Scenes.Widget<UILabel>(button.gameObject, "Label");
                button.background = Scenes.Child(button.gameObject, "Background", Vector3.zero);
                button.background.AddComponent<UISprite>();
                TweenScale pressed = button.background.AddComponent<TweenScale>();
                // The press tween shrinks the background from 80 by 60 to 70 by 50; a disabled
                // tween means the key is free again.
                pressed.from = new Vector3(80, 60, 1);
                pressed.to = new Vector3(70, 50, 1);
                pressed.duration = 0.2f;
                keys[key] = button;
            }
        });
        EngineHost.Step();
        // Sends the press message straight to the button's object, as the UI camera would, with no
        // frame stepped.
        Action<int> press = key => keys[key].SendMessage("OnPress", true);
        Assert.Equal("1", keys[1].label.text);

        press(1);
        press(3);
        press(2);
        EngineHost.Step();
        // A loaded level of -1 shows that no level was loaded after the wrong code 1, 3, 2.
        Assert.Equal(-1, Application.loadedLevel);
        // A wrong code frees the keys for another try.
        Assert.False(keys[1].background.GetComponent<TweenScale>().enabled);
        press(1);
        Assert.True(keys[1].background.GetComponent<TweenScale>().enabled);

        // Puts a key's background at an off size so the check after the clear shows it is reset to
        // the tween's start size.
        keys[3].background.transform.localScale = new Vector3(90, 70, 1);
        press(-1);
        Assert.False(keys[1].background.GetComponent<TweenScale>().enabled);
        Assert.Equal(new Vector3(80, 60, 1), keys[3].background.transform.localScale);
        // The clear key works every time.
        press(2);
        press(1);
        press(3);
        press(-1);
        Assert.False(keys[-1].background.GetComponent<TweenScale>().enabled);
        press(1);
        press(2);
        press(3);
        // The right code removes the keypad at once, but the level loads only on the next step.
        Assert.False(GameObject.Find("Keypad") != null);
        EngineHost.Step();
        Assert.Equal("Level05", Application.loadedLevelName);
    }

    /// <summary>Serves the web data the game reads, encrypted as its server sends it.</summary>
    private sealed class DataServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        public readonly string url;
        public string lastBody;

        public DataServer(string plain, string key, string iv)
        {
            // Binding port 0 makes the system pick a free port, which is then released and handed
            // to the HTTP listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(url);
            _listener.Start();
            using (Aes aes = Aes.Create())
            {
                // Key and IV are the UTF-8 bytes of the strings, so they must come to valid AES
                // sizes or the setters throw; Aes.Create defaults to CBC with PKCS7 padding.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = Encoding.UTF8.GetBytes(iv);
                byte[] data = Encoding.UTF8.GetBytes(plain);
                string cipher = Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(data, 0, data.Length));
                // A background thread answers requests, so it cannot keep the test process alive.
                new Thread(() => Serve(cipher)) { IsBackground = true }.Start();
            }
        }

        private void Serve(string cipher)
        {
            try
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context = _listener.GetContext();
                    // Keeps the request body so a test can check what the client posted.
                    lastBody = new StreamReader(context.Request.InputStream).ReadToEnd();
                    bool found = context.Request.Url.AbsolutePath == "/store.php";
                    context.Response.StatusCode = found ? 200 : 404;
                    byte[] body = Encoding.UTF8.GetBytes(found ? cipher : "missing");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        public void Dispose() { _listener.Close(); }
    }

    /// <summary>
    /// Steps at most 500 frames with 10 ms of real sleep between them, about 5 s of wall time,
    /// because the HTTP reply arrives on real threads and not in engine time. Returns the
    /// condition's final value.
    /// </summary>
    private static bool StepUntilReal(Func<bool> condition)
    {
        for (int i = 0; i < 500 && !condition(); i++)
        {
            EngineHost.Step();
            Thread.Sleep(10);
        }
        return condition();
    }

    [Fact]
    public void WebDataIsFetchedDecryptedAndRaised()
    {
        string received = null;
        int failed = 0;
        Action<string> onData = data => received = data;
        EventHandler onFail = (s, e) => failed++;
        // The events are static, so the handlers are removed in finally to keep them from firing
        // in later tests.
        ReadDataFromWeb.DataReceived += onData;
        ReadDataFromWeb.DataReadFailed += onFail;
        try
        {
            ReadDataFromWeb reader = null;
            EngineHost.Build(() => reader = new GameObject("Web").AddComponent<ReadDataFromWeb>());
            EngineHost.Step();
            // The file is encrypted with the key and IV that the running reader built in Start.
            Func<string, string> field = name => (string)typeof(ReadDataFromWeb).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(reader);
            using (var server = new DataServer("invincible1,hat_crown,hat_PartyHat", field("secretKey"), field("_privateIV")))
            {
                reader.SendQuery(server.url + "store.php?cachebreaker=12345");
                Assert.True(StepUntilReal(() => received != null));
                Assert.Equal("invincible1,hat_crown,hat_PartyHat", received);
                // The reader posts this body with every query.
                Assert.Equal("device=android", server.lastBody);

                // A path the server answers with 404 must raise the failure event once.
                reader.SendQuery(server.url + "gone.php");
                Assert.True(StepUntilReal(() => failed == 1));
            }
        }
        finally
        {
            ReadDataFromWeb.DataReceived -= onData;
            ReadDataFromWeb.DataReadFailed -= onFail;
        }
    }

    [Fact]
    public void TheMoreGamesPanelStaysHiddenAndAGameInfoClickOpensItsAddress()
    {
        LoadMenu();
        EngineHost.StepSeconds(2f);
        // After 2 s the more-games panel shows no thumbnail and an empty count, and opening it
        // shows no first game entry.
        Assert.False(GameObject.Find("MoreGames/Thumb") != null);
        Assert.Equal(string.Empty, GameObject.Find("MoreGames/Count").GetComponent<UILabel>().text);
        Click("MoreGamesButton");
        Assert.True(GameObject.Find("GameInfo0") == null);

        // Filling in the second entry by hand makes it clickable; its click must open its address.
        GameInfoPanel panel = menu.moreGames.GetComponent<MoreLORVEVIKGames>().gameInfoDisplay[1];
        panel.description.text = "Another game";
        panel.clickURL = "http://games.example/another";
        Click("MoreGamesButton");
        Assert.True(GameObject.Find("GameInfo0") == null);
        Click("GameInfo1");
        Assert.Equal(new[] { "http://games.example/another" }, EngineHost.OpenedURLs);
    }

    [Fact]
    public void NoAdNetworkIsEnabledAndAnalyticsDoNothing()
    {
        LoadMenu();
        AdNetworkPluginManager ads = AdNetworkPluginManager.getInstance();
        Assert.NotNull(ads);
        // Each ad call reports false with no network enabled, and the earn button stays hidden.
        Assert.False(AdNetworkPluginManager.CheckAdNetworkEnabled());
        Assert.False(AdNetworkPluginManager.ShowAd(true, 0, 0));
        Assert.False(AdNetworkPluginManager.ShowOfferwallDelayed(1f));
        Assert.False(AdNetworkPluginManager.ShowFeaturedAppDelayed(0f));
        Assert.False(ads.ShowOfferwall());
        Assert.False(ads.ShowFeaturedApp());
        AdNetworkPluginManager.HideAd();
        Assert.False(menu.store.buttonEarnBrains.activeSelf);

        Assert.NotNull(GameObject.Find("FlurryManager"));
        FlurryManager.ReportEvent("Checked");
        FlurryManager.ReportTimedEvent("Timed");
        FlurryManager.EndTimedEvent("Timed");
        Assert.False(FlurryManager.ShowFlurryAd(true, 0, 0));
        FlurryManager.HideFlurryAd();
        EngineHost.PauseApplication(false);
        // The analytics calls and pausing must log nothing above plain messages.
        Assert.DoesNotContain(EngineHost.Logs, l => l.type != LogType.Log);
    }
}
