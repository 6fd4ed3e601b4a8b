/*
 * Builds small levels through LoadLevel, then drives them frame by frame with EngineHost.Step and
 * simulated clicks, mouse drags or touches. It asserts on the HUD texts, the scene manager's
 * counts, the zombie and human containers and the drawn path line. SwipeLevel destroys the level's
 * path input and adds a ZombieCoordinator before the test's own objects are placed. PurchaseLevel
 * sets the purchase tweak and then lays out the buy buttons, counters, entrance, base and human
 * paths on top of that. Tweaks are set before loading or between swipes. _zombie, _entrance and
 * _towerPath are filled inside the populate callbacks so the test bodies can use them afterwards.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 9 and 10: purchase-and-deploy mode, assign-roles mode and touch swipes (ZombieCoordinator).</summary>
public class DeployTests : GameTest
{
    private GameObject _zombie, _entrance;
    private Path _towerPath;

    /// <summary>A level steered by swipes: the ZombieCoordinator takes the path input's place.</summary>
    private Level SwipeLevel(System.Action<Level> populate)
    {
        return LoadLevel(l =>
        {
            // DestroyImmediate takes the path input out while the level is still loading, before
            // the coordinator and the test's own objects are added.
            Object.DestroyImmediate(l.pathInput);
            new GameObject("ZombieCoordinator").AddComponent<ZombieCoordinator>();
            populate(l);
        });
    }


    private static Path NewPath(string name, params Vector3[] nodes)
    {
        Path path = new GameObject(name).AddComponent<Path>();
        // ToList copies the arguments into a fresh list owned by the path.
        path.nodes = nodes.ToList();
        return path;
    }

    /// <summary>The purchase HUD, an entrance, the humans' base and their paths.</summary>
    private Level PurchaseLevel()
    {
        // Set before SwipeLevel loads the level, so the deployment mode is already in place when
        // the level's objects start.
        prefabs.Tweaks.zombieDeployment = TweakableData.ZombieDeploymentType.PurchaseAndDeploy;
        return SwipeLevel(l =>
        {
            // The test's two creeper purchases and one hammer purchase are expected to use up
            // exactly these 30, leaving "0".
            l.sceneManager.availableMoney = 30;
            GuiButton("BuyCreeper", new Vector3(0.1f, 0.9f, 1)).AddComponent<ZombieSelectionButton>().zombieType = Zombie.ZombieType.Creeper;
            GuiButton("BuyHammer", new Vector3(0.2f, 0.9f, 1)).AddComponent<ZombieSelectionButton>().zombieType = Zombie.ZombieType.Hammer;
            var score = new GameObject("Money") { tag = "ScoreCounter" };
            score.AddComponent<GUIText>();
            score.AddComponent<ScoreCounter>();
            var counter = new GameObject("CreeperCount") { tag = "ZombieCounter" };
            counter.AddComponent<GUIText>();
            counter.AddComponent<ZombieTypeCounter>().zombieType = Zombie.ZombieType.Creeper;
            _entrance = new GameObject("Entrance") { tag = "Floor-Entrance" };
            _entrance.transform.position = new Vector3(-14, 0, -8);
            // A 90 degree turn about y points the entrance's forward along +x, the direction the
            // deploy swipe later runs.
            _entrance.transform.rotation = Quaternion.Euler(0, 90, 0);
            _entrance.AddComponent<EntranceArea>();
            GameObject grab = Scenes.Child(_entrance, "grab", new Vector3(0, 0.5f, 0));
            grab.layer = LayerMask.NameToLayer("PathInput");
            // A 3 by 1 by 3 box on the PathInput layer, centred half a unit up, so a point one
            // unit above the entrance projects onto it when the swipe starts.
            grab.AddComponent<BoxCollider>().size = new Vector3(3, 1, 3);
            var home = new GameObject("Base") { tag = "Floor-Base" };
            home.transform.position = new Vector3(14, 0, 8);
            l.sceneManager.patrolPaths = new[] { NewPath("Patrol", new Vector3(12, 0, 8), new Vector3(4, 0, 10), new Vector3(11, 0, 7)) };
            _towerPath = NewPath("TowerSpot", new Vector3(12, 0, 6), new Vector3(8, 0, 4));
            l.sceneManager.towerPaths = new[] { _towerPath };
        });
    }

    [Fact]
    public void ZombiesBoughtWithLevelMoneyAreDeployedAlongASwipeFromTheEntrance()
    {
        Level level = PurchaseLevel();
        GUIText money = GameObject.Find("Money").GetComponent<GUIText>();
        GUIText creepers = GameObject.Find("CreeperCount").GetComponent<GUIText>();
        Assert.True(money.enabled);
        Assert.Equal("30", money.text);

        ClickScreen(ViewportToScreen(new Vector3(0.1f, 0.9f)));
        ClickScreen(ViewportToScreen(new Vector3(0.1f, 0.9f)));
        ClickScreen(ViewportToScreen(new Vector3(0.2f, 0.9f)));
        Assert.Equal("0", money.text);
        Assert.Equal("2", creepers.text);
        Assert.Equal(1, level.sceneManager.availableHammers);
        // A fourth purchase with no money left must leave the creeper count at 2, and the button's
        // colour is then expected to flash red.
        ClickScreen(ViewportToScreen(new Vector3(0.1f, 0.9f)));
        Assert.Equal(2, level.sceneManager.availableCreepers);
        Color flash = GameObject.Find("BuyCreeper").GetComponent<GUITexture>().color;
        Assert.True(flash.r > 0.9f && flash.g < 0.1f);

        // The drag starts one unit above the entrance, over the grab collider, with the button
        // held.
        Vector3 start = ScreenOf(_entrance.transform.position + new Vector3(0, 1, 0));
        EngineHost.SetMouse(start, true);
        EngineHost.Step();
        // Ten held frames, from x = -13 to x = -4 along z = -8, then a release at x = -4.
        for (int x = -13; x <= -4; x++)
        {
            EngineHost.SetMouse(ScreenOf(new Vector3(x, 0, -8)), true);
            EngineHost.Step();
        }
        EngineHost.SetMouse(ScreenOf(new Vector3(-4, 0, -8)), false);
        EngineHost.Step();
        // Three deployed zombies, the two creepers and the hammer, and both stock counters are
        // back to zero.
        Assert.Equal(3, level.zombieContainer.transform.childCount);
        Assert.Equal("0", creepers.text);
        Assert.Equal(0, level.sceneManager.availableHammers);
        // The second zombie stands 2.5 units on the -x side of the entrance at x = -14, that is at
        // x = -16.5.
        Assert.Equal(new Vector3(-16.5f, 0, -8), level.zombieContainer.transform.GetChild(1).position);
        // Paths are checked only after one more frame following the release.
        EngineHost.Step();
        Assert.All(level.zombieContainer.GetComponentsInChildren<PathFollower>(), f => Assert.True(f.hasPath));
        Assert.NotNull(level.zombieContainer.transform.GetChild(2).GetComponent<Hammer>());

        // Up to 300 frames for the first human to appear, which must be within one unit of the
        // base at (14, 0, 8).
        Assert.True(EngineHost.StepUntil(() => level.humanContainer.transform.childCount > 0, 300));
        Transform spawned = level.humanContainer.transform.GetChild(0);
        Assert.True(VectorXZ.Distance(spawned.position, new Vector3(14, 0, 8)) < 1f);
        Human human = spawned.GetComponent<Human>();
        // A TowerBuilder must get the tower path; any other human must get the path named Patrol.
        Assert.True(human is TowerBuilder ? human.patrolPath == _towerPath : human.patrolPath.name == "Patrol");

        // A patrol (its Guard has no guard points) walks its looped path again from its end.
        Assert.True(EngineHost.StepUntil(() => level.humanContainer.GetComponentsInChildren<Human>().Any(h => !(h is TowerBuilder)), 3000));
        Human patrol = level.humanContainer.GetComponentsInChildren<Human>().First(h => !(h is TowerBuilder));
        // (11, 0, 7) is the patrol path's last node and (4, 0, 10) its middle one, so reaching
        // both, in that order, shows the walk going on past the end.
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(patrol.transform.position, new Vector3(11, 0, 7)) < 0.2f, 3000));
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(patrol.transform.position, new Vector3(4, 0, 10)) < 0.2f, 3000));
    }

    [Fact]
    public void TowerBuildersLeaveATowerAtTheirPathsEndAndUpgradeIt()
    {
        Level level = PurchaseLevel();
        // The tower is expected exactly at the tower path's last node (8, 0, 4), armed with a
        // pistol and parented to the human container.
        Assert.True(EngineHost.StepUntil(() => GameObject.FindGameObjectWithTag("Tower") != null, 3000));
        GameObject tower = GameObject.FindGameObjectWithTag("Tower");
        Assert.Equal(new Vector3(8, 0, 4), tower.transform.position);
        Assert.Equal(Human.WeaponType.Pistol, tower.GetComponent<Human>().weapon);
        Assert.Equal(level.humanContainer.transform, tower.transform.parent);

        // Up to 6000 frames for an upgrade. Assert.Single then shows that the upgrade changed the
        // one tower's weapon rather than adding a second tower.
        Assert.True(EngineHost.StepUntil(() => GameObject.FindGameObjectWithTag("Tower").GetComponent<Human>().weapon != Human.WeaponType.Pistol, 6000));
        Assert.Single(GameObject.FindGameObjectsWithTag("Tower"));
        Assert.Contains(GameObject.FindGameObjectWithTag("Tower").GetComponent<Human>().weapon,
                        new[] { Human.WeaponType.SemiAutomatic, Human.WeaponType.Rifle });
    }

    [Fact]
    public void InAssignRolesModeAButtonPicksTheUpgradeTypeOnlyWhenOneIsLeft()
    {
        // Assign-roles mode is set before loading. Here one hammer is available and no lurkers, so
        // the Creeper button is expected to start disabled.
        prefabs.Tweaks.zombieDeployment = TweakableData.ZombieDeploymentType.AssignRolesToPreplaced;
        Level level = LoadLevel(l =>
        {
            GuiButton("Creeper", new Vector3(0.1f, 0.9f, 1)).AddComponent<ZombieSelectionButton>().zombieType = Zombie.ZombieType.Creeper;
            GuiButton("Hammer", new Vector3(0.2f, 0.9f, 1)).AddComponent<ZombieSelectionButton>().zombieType = Zombie.ZombieType.Hammer;
            GuiButton("Lurker", new Vector3(0.3f, 0.9f, 1)).AddComponent<ZombieSelectionButton>().zombieType = Zombie.ZombieType.Lurker;
            l.sceneManager.availableHammers = 1;
        });
        Assert.False(GameObject.Find("Creeper").GetComponent<GUITexture>().enabled);

        // Lurker has none left, so clicking it must keep Creeper as the type. Hammer has one left,
        // so clicking it switches the type.
        ClickScreen(ViewportToScreen(new Vector3(0.3f, 0.9f)));
        Assert.Equal(Zombie.ZombieType.Creeper, level.sceneManager.getZombieType());
        ClickScreen(ViewportToScreen(new Vector3(0.2f, 0.9f)));
        Assert.Equal(Zombie.ZombieType.Hammer, level.sceneManager.getZombieType());
    }

    private static Touch TouchAt(Vector3 world, TouchPhase phase, int finger = 0)
    {
        // The world point is projected to the screen with ScreenOf, so a touch lands where that
        // point is drawn.
        return new Touch { fingerId = finger, position = ScreenOf(world), phase = phase };
    }

    /// <summary>One finger: down on the first point, moved through the rest, lifted on the last.</summary>
    private static void Swipe(params Vector3[] points)
    {
        EngineHost.SetTouches(TouchAt(points[0], TouchPhase.Began));
        EngineHost.Step();
        for (int i = 1; i < points.Length; i++)
        {
            EngineHost.SetTouches(TouchAt(points[i], TouchPhase.Moved));
            EngineHost.Step();
        }
        // The last point is sent again as Ended, and the empty SetTouches call then clears the
        // touches so later frames see none.
        EngineHost.SetTouches(TouchAt(points[points.Length - 1], TouchPhase.Ended));
        EngineHost.Step();
        EngineHost.SetTouches();
    }

    private static Vector3[] Line(Vector3 from, Vector3 to, int steps)
    {
        // Gives steps + 1 evenly spaced points, both ends included; for example steps = 12 gives
        // 13 points.
        return Enumerable.Range(0, steps + 1).Select(i => Vector3.Lerp(from, to, (float)i / steps)).ToArray();
    }

    [Fact]
    public void ASwipeSnapsTheZombiesPathToTheGrid()
    {
        SwipeLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0)));
        // The touch starts one unit above the zombie at (-8, 0, 0), then moves through 13 points
        // from (-7.3, 0, 0.4) to (1.3, 0, 3.6). The last point must snap to (1, 0, 4).
        Swipe(new[] { new Vector3(-8, 1, 0) }.Concat(Line(new Vector3(-7.3f, 0, 0.4f), new Vector3(1.3f, 0, 3.6f), 12)).ToArray());

        Vector3[] path = Scenes.PathLine().points3;
        Assert.True(path.Length >= 5);
        // The first point is left out; every later point must have whole-number x and z.
        Assert.All(path.Skip(1), p => Assert.True(p.x == System.MathF.Round(p.x) && p.z == System.MathF.Round(p.z), p.ToString()));
        Assert.Equal(new Vector3(1, 0, 4), path.Last());
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(_zombie.transform.position, new Vector3(1, 0, 4)) < 0.2f, 300));
    }

    [Fact]
    public void AShortTouchOnAZombieIsATap()
    {
        int bonks = 0;
        // Counts each ZombieBonk raised while the tap is handled.
        Zombie.ZombieBonk += z => bonks++;
        SwipeLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0)));
        // Down on the zombie, then a move of only 0.1 in x and z before lifting. This must count
        // as one tap, stop the walker and leave no path.
        Swipe(new Vector3(-8, 1, 0), new Vector3(-7.9f, 0, 0.1f));

        Assert.Equal(1, bonks);
        Assert.False(_zombie.GetComponent<Walker>().enabled);
        Assert.False(_zombie.GetComponent<PathFollower>().hasPath);
    }

    [Fact]
    public void ASwipeIsSentEarlyAtThePathLimitOrOffTheFloor()
    {
        // The swipe's floor points run one unit apart from x = -7 to x = 6. With a length of 4 the
        // path must end at x = -7 + 4 = -3.
        prefabs.Tweaks.creeperTweaks.zombiePathLength = 4f;
        SwipeLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0));
            // The floor's collider is shrunk so the second swipe, which runs on to x = 16, is
            // expected to leave the floor and end at (11, 0, 0).
            GameObject.Find("Floor").GetComponent<BoxCollider>().size = new Vector3(24, 1, 24);
        });
        Swipe(new[] { new Vector3(-8, 1, 0) }.Concat(Line(new Vector3(-7, 0, 0), new Vector3(6, 0, 0), 13)).ToArray());
        Assert.Equal(new Vector3(-3, 0, 0), Scenes.PathLine().points3.Last());

        Assert.True(EngineHost.StepUntil(() => !_zombie.GetComponent<PathFollower>().hasPath, 300));
        // Set to 0 between the swipes so that only the edge of the floor is expected to end the
        // second path.
        prefabs.Tweaks.creeperTweaks.zombiePathLength = 0f;
        Vector3 at = _zombie.transform.position;
        Swipe(new[] { at + Vector3.up }.Concat(Line(at + Vector3.right, new Vector3(16, 0, 0), 14)).ToArray());
        Assert.Equal(new Vector3(11, 0, 0), Scenes.PathLine().points3.Last());
    }

    [Fact]
    public void AFingerSentEarlyDoesNotHoldUpTheOtherFingers()
    {
        prefabs.Tweaks.creeperTweaks.zombiePathLength = 4f;
        GameObject other = null;
        SwipeLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0));
            other = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 6));
        });
        // The far finger crosses the length limit of 4, while the near one moves only 2.5 units
        // from x = -7.5 to x = -5.
        Vector3[] far = new[] { new Vector3(-8, 1, 0) }.Concat(Line(new Vector3(-7, 0, 0), new Vector3(6, 0, 0), 13)).ToArray();
        Vector3[] near = new[] { new Vector3(-8, 1, 6) }.Concat(Line(new Vector3(-7.5f, 0, 6), new Vector3(-5, 0, 6), 13)).ToArray();
        for (int i = 0; i < far.Length; i++)
        {
            TouchPhase phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved;
            // Both fingers go in the same frames, the far finger as 0 and the near as 1, so the
            // far path is cut off while the near swipe is still moving.
            EngineHost.SetTouches(TouchAt(far[i], phase), TouchAt(near[i], phase, 1));
            EngineHost.Step();
        }
        EngineHost.SetTouches(TouchAt(far.Last(), TouchPhase.Ended), TouchAt(near.Last(), TouchPhase.Ended, 1));
        EngineHost.Step();
        EngineHost.SetTouches();

        // Both zombies must end with paths, and the near one must still reach its swipe's end at
        // (-5, 0, 6).
        Assert.True(_zombie.GetComponent<PathFollower>().hasPath);
        Assert.True(other.GetComponent<PathFollower>().hasPath);
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(other.transform.position, new Vector3(-5, 0, 6)) < 0.2f, 300));
    }
}
