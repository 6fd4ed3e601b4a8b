/*
 * The tests load a small level through the LoadLevel callback, place special zombies and humans,
 * then drive the engine frame by frame through EngineHost with simulated mouse presses, taps and
 * drags. Each test checks visible results such as material colors, active objects, layers and
 * positions after a set number of steps or seconds. The fields are assigned inside the setup
 * callbacks and read once LoadLevel returns. The herder tests set tweak values before loading.
 */
using UnityEngine;
using Xunit;

/// <summary>Job 6: hammer, screamer, lurker, herder and idle zombies moving off each other.</summary>
public class SpecialZombieTests : GameTest
{
    /// <summary>
    /// Shared between each test's setup lambda and its body; every test reassigns what it uses.
    /// </summary>
    private GameObject _zombie, _other;

    [Fact]
    public void AHammerBreaksBreakablesThatTurnRedWhileItIsSteered()
    {
        // Filled in by the HarveyBreakObject handler and stays null unless that event fires.
        string broken = null;
        GameObject crate = null;
        Hammer.HarveyBreakObject += name => broken = name;
        LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.hammer, new Vector3(-6, 0, 0));
            // Both the tag and the layer are named HammerBreakable, which is what the test relies
            // on the hammer to detect.
            crate = new GameObject("Crate") { tag = "HammerBreakable", layer = LayerMask.NameToLayer("HammerBreakable") };
            crate.transform.position = new Vector3(0, 1, 0);
            // A 2-unit box centred at x=0 spans x from -1 to 1, inside the pointer sweep below.
            crate.AddComponent<BoxCollider>().size = new Vector3(2, 2, 2);
            crate.AddComponent<MeshRenderer>();
        });
        // Pressing on the screen position of the zombieHandle starts steering, and after one step
        // the crate is expected to be highlighted red.
        EngineHost.SetMouse(ScreenOf(_zombie.transform.Find("zombieHandle").position), true);
        EngineHost.Step();
        Assert.Equal(Color.red, crate.renderer.material.color);
        // Eleven frames move the pointer one unit at a time from x=-5 to x=5, crossing the crate.
        for (int x = -5; x <= 5; x++)
        {
            EngineHost.SetMouse(ScreenOf(new Vector3(x, 0, 0)), true);
            EngineHost.Step();
        }
        Assert.Equal("HammerDestMarker", LayerMask.LayerToName(_zombie.GetComponent<PathFollower>().destMarker.layer));
        // Releasing the button ends steering, so the highlight returns to gray.
        EngineHost.SetMouse(ScreenOf(new Vector3(5, 0, 0)), false);
        EngineHost.Step();
        Assert.Equal(Color.gray, crate.renderer.material.color);

        // StepUntil reports whether the condition held within 300 steps; comparing to null is true
        // once Unity has destroyed the crate.
        Assert.True(EngineHost.StepUntil(() => crate == null, 300));
        Assert.Equal("Crate", broken);
        Assert.True(EngineHost.StepUntil(() => !_zombie.GetComponent<PathFollower>().hasPath, 300));
    }

    [Fact]
    public void AScreamersTapAlertsHumansInItsRadiusAndASecondTapReleasesThem()
    {
        LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.screamer, new Vector3(0, 0, 0));
            // The human at 7 units is expected to be alerted, while the one at -14 is not.
            _other = l.AddHuman(Human.WeaponType.Pistol, new Vector3(7, 0, 0), 0f);
            l.AddHuman(Human.WeaponType.Pistol, new Vector3(-14, 0, 0), 0f);
        });
        Screamer screamer = _zombie.GetComponent<Screamer>();
        Assert.False(screamer.screamFXObject.activeSelf);

        Tap(_zombie);
        Assert.True(screamer.IsActivated());
        Assert.True(screamer.screamFXObject.activeSelf);
        Assert.True(screamer.visionCone.activeSelf);
        EngineHost.StepSeconds(1f);
        Assert.False(_other.GetComponent<Guard>().enabled);
        // The alerted human turns toward the screamer at the origin, which lies along -x from it.
        Assert.True(Vector3.Angle(_other.transform.forward, Vector3.left) < 5f);
        Assert.Equal(6, _other.GetComponent<Human>().ammoCount);
        // Child 1 of the container is expected to be the second, far human, which keeps its
        // forward facing.
        Assert.Equal(Vector3.forward, GameObject.FindGameObjectWithTag("HumanContainer").transform.GetChild(1).forward);

        Tap(_zombie);
        Assert.False(screamer.IsActivated());
        Assert.False(screamer.screamFXObject.activeSelf);
        Assert.True(_other.GetComponent<Guard>().enabled);
    }

    [Fact]
    public void ALurkerIsInvisibleOnlyWhileStandingStill()
    {
        LoadLevel(l => _zombie = l.AddZombie(prefabs.lurker, new Vector3(-8, 0, 0)));
        Lurker lurker = _zombie.GetComponent<Lurker>();
        SkinnedMeshRenderer skin = _zombie.GetComponentInChildren<SkinnedMeshRenderer>();
        // Two frames standing still are enough for the lurker to activate.
        EngineHost.Step(2);
        Assert.True(lurker.IsActivated());
        Assert.Equal("invisible", skin.sharedMaterial.name);

        // Moving the lurker turns the effect off and restores the skin material.
        Scenes.Drag(_zombie, new Vector3(8, 0, 0));
        EngineHost.StepSeconds(1f);
        Assert.False(lurker.IsActivated());
        Assert.Equal("skin", skin.sharedMaterial.name);
    }

    [Fact]
    public void CreepersGoToTheHerdersFlag()
    {
        prefabs.Tweaks.creeperHerding = TweakableData.CreeperHerdingType.FollowHerderFlag;
        prefabs.Tweaks.zombieTapBehavior = TweakableData.ZombieTapBehaviorType.Activate;
        LoadLevel(l =>
        {
            _other = l.AddZombie(prefabs.creeper, new Vector3(8, 0, 6));
            _zombie = l.AddZombie(prefabs.herder, new Vector3(-6, 0, -2));
        });
        // The creeper's handle is inactive, so it cannot be steered directly.
        Assert.False(_other.transform.Find("zombieHandle").gameObject.activeSelf);
        EngineHost.StepSeconds(1f);
        Assert.Equal(new Vector3(8, 0, 6), _other.transform.position);

        Tap(_zombie);
        // The flag is expected at the herder's own position right after the tap.
        GameObject flag = _zombie.GetComponent<Herder>().getFlag();
        Assert.Equal(new Vector3(-6, 0, -2), flag.transform.position);
        // Distance is measured in the XZ plane only, and the creeper counts as arrived within 1.5
        // units.
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(_other.transform.position, flag.transform.position) < 1.5f, 300));
    }

    [Fact]
    public void CreepersFollowTheHerderOnlyOnceItIsActivated()
    {
        prefabs.Tweaks.creeperHerding = TweakableData.CreeperHerdingType.FollowActivatedHerder;
        prefabs.Tweaks.zombieTapBehavior = TweakableData.ZombieTapBehaviorType.Activate;
        LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.herder, new Vector3(-6, 0, 0));
            _other = l.AddZombie(prefabs.creeper, new Vector3(6, 0, 0));
        });
        EngineHost.StepSeconds(1f);
        Assert.Equal(new Vector3(6, 0, 0), _other.transform.position);

        Tap(_zombie);
        Assert.True(EngineHost.StepUntil(() => VectorXZ.Distance(_other.transform.position, _zombie.transform.position) < 1.5f, 300));
    }

    [Fact]
    public void AnIdleZombieMovesOffOneThatStopsOnIt()
    {
        LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(0, 0, 0));
            _other = l.AddZombie(prefabs.creeper, new Vector3(6, 0, 0));
        });
        // Dropping the second creeper 0.4 units from the first makes them overlap.
        Scenes.Drag(_other, new Vector3(0.4f, 0, 0));
        Assert.True(EngineHost.StepUntil(() => !_other.GetComponent<PathFollower>().hasPath, 300));
        EngineHost.StepSeconds(1f);

        // After the dragged creeper stops, the idle one is expected to move off to a separation of
        // 1.05 to 1.2 units, toward negative x.
        Assert.InRange(Vector3.Distance(_zombie.transform.position, _other.transform.position), 1.05f, 1.2f);
        Assert.True(_zombie.transform.position.x < 0f);
    }
}
