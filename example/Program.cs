// The start: does the host's part (the scene, the frames, the mouse) and prints what the game's own
// classes did while a level is played and won. Run it twice to see the saved progress read back.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    public static void Main()
    {
        // Turns off log echoing, so only the program's own Console lines form the output.
        EngineHost.EchoLogs = false;
        var prefabs = new Prefabs();
        // Both are assigned by the populate callback when LoadScene builds the level.
        GameObject zombie = null, human = null;
        string levelName = SceneManager.GetFirstLevel();
        // The registered builder runs for the first name in SceneManager's sequence.
        EngineHost.RegisterScene(levelName, () => Scenes.BuildLevel(prefabs, level =>
        {
            zombie = level.AddZombie(prefabs.creeper, new Vector3(-10, 0, -4));
            human = level.AddHuman(Human.WeaponType.Unarmed, new Vector3(8, 0, 5));
            level.AddBaitBrain(new Vector3(-1, 0, 0.5f));
        }));

        bool started = false;
        // The handler is attached before the load so that the single raise from StartLevel is not
        // missed.
        SceneManager.LevelStarted += (sender, args) => started = true;
        zombieWatcher.HumanDeath += eater => Console.WriteLine("The human was eaten by the " + eater.name + ".");
        zombieWatcher.LevelWon += (level, humans, brains) => Console.WriteLine("Level " + level + " won: " + humans + " human(s), " + brains + " bait brain(s).");

        EngineHost.LoadScene(levelName);
        // Returns once StartLevel has resized the saved arrays and raised LevelStarted.
        EngineHost.StepUntil(() => started);
        PrefManager prefs = PrefManager.getInstance();
        // Index 0 holds the first level, which is the one this run plays.
        Console.WriteLine(prefs.levelComplete[0]
            ? "Saved progress read back: " + levelName + " complete, " + prefs.levelBrainsCollected[0] + " brain(s), " + prefs.playerCoins + " coin(s)."
            : "No saved progress yet: the defaults were written.");

        // Press on the zombie's handle, drag over the floor to the human, release.
        Scenes.Drag(zombie, human.transform.position);
        VectorLine path = Scenes.PathLine();
        Console.WriteLine("Path drawn through " + path.points3.Length + " points: " + path.points3.First() + " to " + path.points3.Last());

        PauseMenu menu = PauseMenu.getInstance();
        // Steps frames until the menu shows, up to a limit of 900.
        EngineHost.StepUntil(() => menu.IsVisible(), 900);
        string header = GameObject.Find("Pause_message_label").GetComponent<UILabel>().text;
        Console.WriteLine("Won menu: \"" + Language.Get(header) + "\" (" + header + ")");
        Console.WriteLine("Score: " + GameObject.Find("Pause_score_label").GetComponent<UILabel>().text);
        UILabel coins = GameObject.Find("Pause_coins").GetComponent<UILabel>();
        Console.Write("Coins counting up: " + coins.text);
        // Five half-second steps print 2.5 seconds of the coin label's progress.
        for (int i = 0; i < 5; i++)
        {
            EngineHost.StepSeconds(0.5f);
            Console.Write(" -> " + coins.text);
        }
        Console.WriteLine();

        Application.Quit();
        // Reads private static fields of SaveData by reflection; GetField returns null for a
        // missing name, and GetValue on that would then throw.
        Func<string, object> saveDataField = name => typeof(SaveData).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Console.WriteLine("Progress saved to " + saveDataField("_rootSaveFile") + " (encrypted), settings to " + saveDataField("_rootConfigFile"));
        if (EngineHost.Errors.Any()) Console.WriteLine("Errors logged:\n" + string.Join("\n", EngineHost.Errors));
    }
}
