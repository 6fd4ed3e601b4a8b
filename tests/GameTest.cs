using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine and a first launch (no save files); SaveData's files go to a
/// temporary application-data folder. A test fails when a script logged an error it did not expect.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected static readonly string Home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-" + Environment.ProcessId);
    protected readonly Prefabs prefabs;
    private readonly List<string> _expectedErrors = new List<string>();
    private int _levelsStarted;

    static GameTest()
    {
        Directory.CreateDirectory(System.IO.Path.Combine(Home, "config"));
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", System.IO.Path.Combine(Home, "config"));
    }

    protected GameTest()
    {
        EngineHost.Reset();
        EngineHost.EchoLogs = false;
        Vector.lines.Clear();
        foreach (string entry in Directory.GetFileSystemEntries(Home).Where(e => System.IO.Path.GetFileName(e) != "config"))
        {
            if (Directory.Exists(entry)) Directory.Delete(entry, true);
            else File.Delete(entry);
        }
        Relaunch();
        prefabs = new Prefabs();
        SceneManager.LevelStarted += CountLevelStart;
    }

    public void Dispose()
    {
        SceneManager.LevelStarted -= CountLevelStart;
        List<string> errors = EngineHost.Errors.Where(e => !_expectedErrors.Any(e.Contains)).ToList();
        EngineHost.Reset();
        Assert.Empty(errors);
    }

    private void CountLevelStart(object sender, EventArgs args) { _levelsStarted++; }

    protected int LevelsStarted { get { return _levelsStarted; } }

    protected void ExpectError(string part) { _expectedErrors.Add(part); }

    /// <summary>A new process as far as SaveData goes: it reads its files again on next use.</summary>
    protected static void Relaunch()
    {
        Type t = typeof(SaveData);
        t.GetField("_init", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        t.GetField("_saveData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        t.GetField("_configData", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>Quits the running game, then starts a fresh engine that reads the saved files.</summary>
    protected void QuitAndRelaunch()
    {
        Application.Quit();
        EngineHost.Reset();
        Relaunch();
    }

    protected static string SavedFile(string name)
    {
        return Directory.GetFiles(Home).Single(f => f.EndsWith(name));
    }

    /// <summary>Registers a scene, loads it and steps until its SceneManager raised LevelStarted.</summary>
    protected void Load(string name, Action build)
    {
        if (!Application.CanStreamedLevelBeLoaded(name)) EngineHost.RegisterScene(name, build);
        StartScene(name);
    }

    protected void StartScene(string name)
    {
        int before = _levelsStarted;
        EngineHost.LoadScene(name);
        Assert.True(EngineHost.StepUntil(() => _levelsStarted > before, 120), "LevelStarted was not raised for " + name);
    }

    protected Menu menu;

    protected Menu LoadMenu()
    {
        Load(SceneManager.MainMenuName, () => menu = MenuScene.Build(prefabs));
        return menu;
    }

    protected Level LoadLevel(Action<Level> populate, string name = "Level01")
    {
        Level level = null;
        Load(name, () => level = Scenes.BuildLevel(prefabs, populate));
        return level;
    }

    protected static Vector3 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    /// <summary>Mouse down and up at a screen point, a frame each.</summary>
    protected static void ClickScreen(Vector3 screen)
    {
        EngineHost.SetMouse(screen, true);
        EngineHost.Step();
        EngineHost.SetMouse(screen, false);
        EngineHost.Step();
    }

    protected static Vector3 ViewportToScreen(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, 0); }

    /// <summary>A press and release on the zombie's handle: a tap.</summary>
    protected static void Tap(GameObject zombie) { ClickScreen(ScreenOf(zombie.transform.Find("zombieHandle").position)); }

    /// <summary>A GUITexture button at a viewport point.</summary>
    protected static GameObject GuiButton(string name, Vector3 viewport)
    {
        var go = new GameObject(name);
        go.transform.position = viewport;
        go.transform.localScale = new Vector3(0.08f, 0.08f, 1f);
        go.AddComponent<GUITexture>();
        return go;
    }

    /// <summary>A click as NGUI's UICamera sends it.</summary>
    protected static void Click(GameObject button) { button.SendMessage("OnClick"); }

    protected static void Click(string objectName)
    {
        GameObject button = GameObject.Find(objectName);
        Assert.True(button != null, objectName + " is not active");
        Click(button);
    }

    protected static string LabelText(string objectName) { return GameObject.Find(objectName).GetComponent<UILabel>().text; }

    protected static List<GameObject> Named(string name)
    {
        return UnityEngine.Object.FindObjectsOfType(typeof(Transform)).Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == name).ToList();
    }
}
