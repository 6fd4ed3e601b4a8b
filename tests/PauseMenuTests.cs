/*
 * Drives the in-level pause menu, its replay and next buttons, the zombie info card and a
 * GUITexture HUD through the simulated engine. It checks label text, the static PauseMenu.isPaused
 * flag and which scene ends up loaded. Tests whose buttons lead to another scene first register a
 * builder for every scene a button can load. LevelsStarted counts scene starts, so waiting for it
 * to reach 2 means waiting for the first load after the opening one, with 60 as the step limit.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 11 and 25: the pause and level-end menu, the zombie info card, the prototype HUD.</summary>
public class PauseMenuTests : GameTest
{
    /// <summary>
    /// Set by the builders in RegisterAll and by the first test, so after a reload it refers to the
    /// new level's creeper rather than the destroyed one.
    /// </summary>
    private GameObject _zombie;

    /// <summary>
    /// Level30 is included because the next-level test expects its Next button to lead to the
    /// end-game cinematic rather than to another level.
    /// </summary>
    private void RegisterAll()
    {
        foreach (string level in new[] { "Level01", "Level02", "Level30" })
        {
            EngineHost.RegisterScene(level, () => Scenes.BuildLevel(prefabs, l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0))));
        }
        EngineHost.RegisterScene(SceneManager.MainMenuName, () => MenuScene.Build(prefabs));
        // The cinematic scene needs only a camera and the scene manager object for its load to
        // start and be counted.
        EngineHost.RegisterScene(SceneManager.EndGameCinematicName, () => { Scenes.MainCamera(); Scenes.SceneManagerObject(prefabs); });
    }

    [Fact]
    public void PausingStopsPlayAndResumingGoesOn()
    {
        // The pause events are static, so the handlers are added before the level loads and their
        // counts are checked at the end.
        int paused = 0, resumed = 0;
        PauseMenu.Paused += (s, e) => paused++;
        PauseMenu.Unpaused += (s, e) => resumed++;
        Level level = LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0)));
        // Half a second after the drag toward x = 8 the zombie is already walking, so a frozen
        // position later shows that the pause stopped it.
        Scenes.Drag(_zombie, new Vector3(8, 0, 0));
        EngineHost.StepSeconds(0.5f);

        Click(level.pauseButton);
        Assert.True(PauseMenu.isPaused);
        Assert.Equal("PAUSE_HEADING", LabelText("Pause_message_label"));
        Assert.Equal("Level01", LabelText("Pause_level_label"));
        Assert.False(level.pauseButton.activeInHierarchy);
        // Both the zombie's x and the level clock must be unchanged after a full paused second.
        float x = _zombie.transform.position.x;
        float clock = level.sceneManager.GetLevelTime();
        EngineHost.StepSeconds(1f);
        Assert.Equal(x, _zombie.transform.position.x);
        Assert.Equal(clock, level.sceneManager.GetLevelTime());

        // The second click on an already closed menu must not raise Unpaused again, which the
        // count of one at the end confirms.
        Click("CloseMenuObj");
        Click("CloseMenuObj");
        Assert.False(PauseMenu.isPaused);
        Assert.True(level.pauseButton.activeInHierarchy);
        EngineHost.StepSeconds(0.5f);
        // Moving more than one unit in half a second shows the drag target was kept through the
        // pause.
        Assert.True(_zombie.transform.position.x > x + 1f);
        Assert.Equal(1, paused);
        Assert.Equal(1, resumed);
    }

    [Fact]
    public void ReplayReloadsTheLevelAndCountsTheRetry()
    {
        RegisterAll();
        // Replay unpauses at once, and the reload is the second scene start; it also leaves
        // retryAttempts at 1.
        StartScene("Level01");
        Click("Pause_button");
        Click("Pause_button_replay");
        Assert.False(PauseMenu.isPaused);
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 2, 60));
        Assert.Equal("Level01", Application.loadedLevelName);
        Assert.Equal(1, PrefManager.getInstance().retryAttempts);
    }

    [Fact]
    public void NextLevelGoesOnAndTheLastLevelToTheEnd()
    {
        RegisterAll();
        StartScene("Level01");
        // ShowWonGame opens the level-end form with a Next button; from Level01 it loads Level02
        // and leaves continuousLevels at 1.
        PauseMenu.getInstance().ShowWonGame();
        Click("Pause_button_next");
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 2, 60));
        Assert.Equal("Level02", Application.loadedLevelName);
        Assert.Equal(1, PrefManager.getInstance().continuousLevels);

        // This StartScene is the third start, so the cinematic load after Next is the fourth.
        StartScene("Level30");
        PauseMenu.getInstance().ShowWonGame();
        Click("Pause_button_next");
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 4, 60));
        Assert.Equal(SceneManager.EndGameCinematicName, Application.loadedLevelName);
    }

    [Fact]
    public void TheZombieInfoCardPausesShowsItsZombieAndCloses()
    {
        int dismissed = 0;
        PauseMenu.ZombiePopupDismissed += (s, e) => dismissed++;
        LoadLevel(null);
        // Opening the card pauses play and fills the name and body at once. The header waits for
        // one step, and the zombie model under ZombieCamera appears only within the following 0.8
        // seconds.
        PauseMenu.getInstance().ShowZombiePopup("Hammer");
        Assert.True(PauseMenu.isPaused);
        Assert.Equal("Harvey", LabelText("Name"));
        Assert.StartsWith("The hammer", LabelText("Body"));
        EngineHost.Step();
        Assert.Equal("Zombie Info", LabelText("Header"));
        Assert.True(GameObject.Find("ZombieCamera/Hammer") == null);
        EngineHost.StepSeconds(0.8f);
        Assert.True(GameObject.Find("ZombieCamera/Hammer") != null);

        // Closing unpauses and raises ZombiePopupDismissed once; reopening with another key
        // replaces the body text without any step in between.
        Click("Close");
        Assert.False(PauseMenu.isPaused);
        Assert.Equal(1, dismissed);
        PauseMenu.getInstance().ShowZombiePopup("Screamer");
        Assert.StartsWith("The screamer", LabelText("Body"));
        PauseMenu.getInstance().ShowZombiePopup("Lunger");
        Assert.StartsWith("The lunger", LabelText("Body"));
    }

    /// <summary>
    /// Builds a GUITexture button at the given viewport x near the screen bottom, starting on
    /// textures[0]; the HUD test later expects the pause button to show textures[2] once clicked.
    /// </summary>
    private static GameObject HudButton(string name, float x, Texture2D[] textures)
    {
        GameObject go = GuiButton(name, new Vector3(x, 0.05f, 1f));
        go.guiTexture.texture = textures[0];
        go.AddComponent<btnBasic>().btn_textures = textures;
        return go;
    }


    [Fact]
    public void ThePrototypeHudPausesIntoTheSummaryAndLoadsLevels()
    {
        var textures = new[] { new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8) };
        GameObject pause = null;
        // Only Level01 carries the HUD; Level02 and MainMenu are registered so that their loads
        // can be counted.
        EngineHost.RegisterScene("Level01", () => Scenes.BuildLevel(prefabs, l =>
        {
            pause = HudButton("btn_pause", 0.9f, textures);
            HudButton("btn_next", 0.7f, textures);
            HudButton("btn_retry", 0.5f, textures);
            HudButton("btn_menu", 0.3f, textures);
        }));
        EngineHost.RegisterScene("Level02", () => Scenes.BuildLevel(prefabs, null));
        EngineHost.RegisterScene("MainMenu", () => Scenes.BuildLevel(prefabs, null));
        StartScene("Level01");

        // The pause button sits at viewport x 0.9; since level 1 is not complete, the summary that
        // opens has no Next button.
        ClickScreen(ViewportToScreen(new Vector3(0.9f, 0.05f)));
        Assert.True(PauseMenu.getInstance().IsVisible());
        Assert.True(PauseMenu.isPaused);
        Assert.False(PrefManager.getInstance().levelComplete[0]);
        Assert.True(GameObject.Find("Pause_button_next") == null);
        Assert.Equal(textures[2], pause.guiTexture.texture);

        // Retry at 0.5 reloads Level01 as the second start, and Next at 0.7 then loads Level02 as
        // the third, even though the level was never completed.
        ClickScreen(ViewportToScreen(new Vector3(0.5f, 0.05f)));
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 2, 60));
        Assert.Equal("Level01", Application.loadedLevelName);
        ClickScreen(ViewportToScreen(new Vector3(0.7f, 0.05f)));
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 3, 60));
        Assert.Equal("Level02", Application.loadedLevelName);

        // Restarting is the fourth start, so the menu button at 0.3 loads MainMenu as the fifth.
        StartScene("Level01");
        ClickScreen(ViewportToScreen(new Vector3(0.3f, 0.05f)));
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 5, 60));
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    [Fact]
    public void ClosingTheSummaryRemovesIt()
    {
        // Declares the error text that the levelSummary component is expected to log.
        ExpectError("SHOULD NOT BE USED");
        var textures = new[] { new Texture2D(8, 8), new Texture2D(8, 8), new Texture2D(8, 8) };
        LoadLevel(l =>
        {
            HudButton("btn_close", 0.9f, textures);
            new GameObject("levelSummary").AddComponent<levelSummary>();
        });
        // The close button destroys the summary, and the step lets the destruction take effect
        // before the lookup.
        ClickScreen(ViewportToScreen(new Vector3(0.9f, 0.05f)));
        EngineHost.Step();
        Assert.True(GameObject.Find("levelSummary") == null);
    }
}
