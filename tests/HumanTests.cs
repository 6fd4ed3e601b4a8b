/*
 * Checks human defence in levels built through LoadLevel: shooting zombies in sight until the
 * level is lost, walls and lurkers, turning to targets outside the firing arc, magazine reloads,
 * guard sweeps along exit paths, and scanning and wandering. Each test places a pistol human and
 * zombies in the populate callback and then steps frames, with upper limits on frames or seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 4 and 5: humans defend, the level is lost, guards patrol, scanners and wanderers.</summary>
public class HumanTests : GameTest
{
    /// <summary>
    /// Set by the populate callbacks during LoadLevel, so they are only valid after it returns; a
    /// destroyed zombie compares equal to null.
    /// </summary>
    private GameObject _zombie, _human;

    private Human Shooter { get { return _human.GetComponent<Human>(); } }

    [Fact]
    public void HumansShootAZombieInRangeAndTheLevelIsLost()
    {
        string lost = null;
        // Captures the name of the lost level; game over is detected by the pause menu opening.
        zombieWatcher.LevelLost += name => lost = name;
        LoadLevel(l =>
        {
            _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(0, 0, 0), 90f);
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(4, 0, 0));
        });
        Assert.True(EngineHost.StepUntil(() => PauseMenu.isPaused, 300));

        Assert.True(_zombie == null);
        // The pistol starts with 6 rounds, so two shots killed the creeper.
        Assert.Equal(4, Shooter.ammoCount);
        Assert.Equal("Level01", lost);
        Assert.StartsWith("GAMEOVER_LOSE_", LabelText("Pause_message_label"));
        Assert.True(GameObject.Find("Pause_button_next") == null);
        Assert.True(GameObject.Find("Pause_button_replay") != null);
        Assert.Equal(1, SaveData.GetInt("LevelsLost"));
        // Exactly one ammo counter clone exists, matching the 6-round pistol.
        Assert.Single(Named("AmmoCounter6(Clone)"));
    }

    [Fact]
    public void WallsBlockSightAndAStillLurkerIsIgnored()
    {
        GameObject wall = null, lurker = null;
        LoadLevel(l =>
        {
            _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(0, 0, 0), 90f);
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(4, 0, 0));
            lurker = l.AddZombie(prefabs.lurker, new Vector3(3, 0, 1));
            // The wall at x = 2 stands between the human and the creeper at x = 4; the lurker at
            // (3, 0, 1) is closer but is ignored while it stays still.
            wall = l.AddWall(new Vector3(2, 1, -0.5f), new Vector3(0.5f, 4, 1.5f));
        });
        EngineHost.StepSeconds(3f);
        Assert.Equal(6, Shooter.ammoCount);
        Assert.True(_human.GetComponent<Guard>().enabled);

        // Destroy takes effect at the end of the frame, so the wait steps until the zombie is
        // gone.
        Object.Destroy(wall);
        Assert.True(EngineHost.StepUntil(() => _zombie == null, 150));
        EngineHost.StepSeconds(3f);
        // Two shots again, with none spent on the lurker, and the level is not lost.
        Assert.Equal(4, Shooter.ammoCount);
        Assert.True(lurker != null);
        Assert.False(PauseMenu.isPaused);
    }

    [Fact]
    public void AHumanTurnsToAZombieOutsideItsArcBeforeFiring()
    {
        LoadLevel(l =>
        {
            _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(0, 0, 0), 90f);
            // The zombie is behind the human, outside its arc: for the first 0.3 s it fires
            // nothing and turns with Guard disabled.
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-4, 0, 0.5f));
        });
        EngineHost.StepSeconds(0.3f);
        Assert.Equal(6, Shooter.ammoCount);
        Assert.False(_human.GetComponent<Guard>().enabled);
        Assert.True(EngineHost.StepUntil(() => Shooter.ammoCount < 6, 90));
        Assert.True(_human.transform.Find("model").animation.IsPlaying("fire"));
        Assert.True(Vector3.Angle(_human.transform.forward, new Vector3(-4, 0, 0.5f)) < 45f);
    }

    [Fact]
    public void AnEmptyMagazineReloadsAfterTheReloadTime()
    {
        // The raised health keeps the zombie alive so the human empties the whole magazine.
        prefabs.Tweaks.creeperTweaks.zombieHealth = 10000;
        LoadLevel(l =>
        {
            _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(0, 0, 0), 90f);
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(4, 0, 0));
        });
        GameObject cone = _human.transform.Find("visionCone").gameObject;
        Assert.True(EngineHost.StepUntil(() => Shooter.ammoCount == 0, 300));
        // While reloading, the vision cone is hidden and walking stops; at 1.5 s it is still
        // empty, and by 2.1 s the cone is back.
        Assert.False(cone.activeSelf);
        Assert.False(_human.GetComponent<Walker>().enabled);
        EngineHost.StepSeconds(1.5f);
        Assert.Equal(0, Shooter.ammoCount);

        EngineHost.StepSeconds(0.6f);
        Assert.True(cone.activeSelf);
        // Five rounds means the magazine refilled to 6 and one shot has been fired since.
        Assert.True(EngineHost.StepUntil(() => Shooter.ammoCount == 5, 60));
    }

    [Fact]
    public void GuardsSweepThenLeaveAlongTheExitPath()
    {
        GuardPoint first = null, second = null;
        LoadLevel(l =>
        {
            first = new GameObject("GP1").AddComponent<GuardPoint>();
            first.transform.position = new Vector3(-6, 0, 0);
            // GP1 sweeps 0 then 90 degrees, seen as facing right then forward, twice, then takes
            // the exit path through (0, 0, 4) to GP2.
            first.sweepDirections = new[] { 0f, 90f };
            first.minSweepDelay = first.maxSweepDelay = 0.2f;
            first.sweepsBeforeExit = 2;
            second = new GameObject("GP2").AddComponent<GuardPoint>();
            second.transform.position = new Vector3(6, 0, 0);
            second.sweepDirections = new[] { 0f, -90f };
            second.sweepsBeforeExit = 0;
            NetworkedPath exit = new GameObject("Exit").AddComponent<NetworkedPath>();
            exit.startPoint = first;
            exit.endPoint = second;
            exit.nodes = new System.Collections.Generic.List<Vector3> { new Vector3(0, 0, 4) };
            first.exitPaths.Add(exit);
            _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(-6, 0, 0));
            _human.GetComponent<Guard>().patrolSequence = new[] { first, second };
        });
        // The drawn path has three points: start, the single node, end.
        Assert.Single(Vector.lines, line => line.name == "Path" && line.points3.Length == 3 && line.points3[1] == new Vector3(0, 0, 4));

        Assert.True(EngineHost.StepUntil(() => Vector3.Angle(_human.transform.forward, Vector3.right) < 10f, 60));
        Assert.True(EngineHost.StepUntil(() => Vector3.Angle(_human.transform.forward, Vector3.forward) < 10f, 60));
        // Sweeping only turns the human; it stays on its guard point until the path starts.
        Assert.Equal(new Vector3(-6, 0, 0), _human.transform.position);
        Assert.True(EngineHost.StepUntil(() => _human.GetComponent<PathFollower>().hasPath, 30));
        Assert.False(_human.GetComponent<Guard>().enabled);

        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(_human.transform.position, new Vector3(0, 0, 4)) < 0.2f, 400));
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(_human.transform.position, second.transform.position) < 0.2f, 400));
        // Guard is re-enabled on reaching the second point.
        Assert.True(_human.GetComponent<Guard>().enabled);
    }

    [Fact]
    public void ScannersLookAroundTheirAnchorAndWanderersStayNearTheirStart()
    {
        prefabs.Tweaks.humanScanningTweaks.enableHumanScanning = true;
        prefabs.Tweaks.wanderingTweaks.enableHumanWandering = true;
        LoadLevel(l => _human = l.AddHuman(Human.WeaponType.Pistol, new Vector3(2, 0, 2)));
        Scanner scanner = _human.GetComponent<Scanner>();
        Assert.NotNull(scanner);
        Assert.NotNull(_human.GetComponent<Wanderer>());

        // Over 600 frames the largest turn from the anchor direction must exceed 1 degree, and the
        // largest distance from the start must stay within 3.05.
        Vector3 anchor = scanner.anchorForward;
        float turned = 0f, farthest = 0f;
        for (int i = 0; i < 600; i++)
        {
            EngineHost.Step();
            turned = Mathf.Max(turned, Vector3.Angle(_human.transform.forward, anchor));
            farthest = Mathf.Max(farthest, VectorXZ.Distance(_human.transform.position, new Vector3(2, 0, 2)));
        }
        Assert.True(turned > 1f);
        Assert.True(farthest > 0.2f && farthest <= 3.05f, "wandered " + farthest);
    }
}
