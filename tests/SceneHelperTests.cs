/*
 * Checks many small scene components one by one. Each test builds a level whose populate callback
 * adds bare objects carrying one component each. The test then drives them by SendMessage, direct
 * calls or engine steps and asserts on activation, transforms, animation state, spawned objects
 * and one-shot sounds. The objects are caught in locals inside the callback, because LoadLevel
 * creates them while building the scene. One-shot sounds are found by the name One shot audio and
 * matched by position, which tells apart sounds from helpers placed at different points.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Job 26: the small scene helpers, each doing what its code says.</summary>
public class SceneHelperTests : GameTest
{
    /// <summary>
    /// Creates an empty object at a world position, with no components, for one helper to be added
    /// to.
    /// </summary>
    private static GameObject Make(string name, Vector3 position)
    {
        var go = new GameObject(name);
        go.transform.position = position;
        return go;
    }

    [Fact]
    public void ActivationAnimationAndAxisHelpers()
    {
        GameObject a = null, b = null, waver = null, hide = null, show = null, axis = null, button = null;
        AnimationManager anims = null;
        LoadLevel(l =>
        {
            a = Make("A", Vector3.zero);
            b = Make("B", Vector3.zero);
            Scenes.Child(b, "BChild", Vector3.zero);
            // The ActivationManager addresses its objects by index: 0 is A, and 1 is B with its
            // child.
            Make("Managed", Vector3.zero).AddComponent<ActivationManager>().managedObjects = new[] { a, b };
            hide = Make("Hide", Vector3.zero);
            show = Make("Show", Vector3.zero);
            // Show starts inactive so that LoadFirstLevel turning it on can be seen.
            show.SetActive(false);
            // Anims sits at (1, 0, 1) so that its one-shot sound can be told apart by position.
            anims = Make("Anims", new Vector3(1, 0, 1)).AddComponent<AnimationManager>();
            waver = Scenes.Child(anims.gameObject, "Waver", Vector3.zero);
            Scenes.Clips(waver, 1f, "wave");
            anims.triggeredAnims = new[] { new TriggeredAnimation { gameObject = waver, animationName = "wave" } };
            anims.sounds = new[] { prefabs.sound };
            anims.objToHideOnLoad = hide;
            anims.objToShowOnLoad = show;
            // Only the Y coordinate should be replaced, giving (1, 3, 1) once the level is up.
            axis = Make("Axis", new Vector3(1, 1, 1));
            AnimateOnlyOneAxis only = axis.AddComponent<AnimateOnlyOneAxis>();
            only.axis = AnimateOnlyOneAxis.Axis.Y;
            only.positionValue = 3f;
            button = Make("Press", Vector3.zero);
            Scenes.Clips(button, 1f, "press");
            AnimateOnClick press = button.AddComponent<AnimateOnClick>();
            press.animation = "press";
            // With a half-second delay the press clip is still idle at 0.4 seconds and playing at
            // 0.6.
            press.delay = 0.5f;
        });
        GameObject managed = GameObject.Find("Managed");
        // The cast matters. A constant 0 converts implicitly to any enum, so without the cast the
        // call would bind to the SendMessage overload taking SendMessageOptions, and 0 would not
        // be passed as the argument. The literal 1 below has no such conversion.
        managed.SendMessage("DeactivateManagedObject", (object)0);
        Assert.False(a.activeSelf);
        managed.SendMessage("ActivateManagedObject", (object)0);
        Assert.True(a.activeSelf);
        // The recursive variants also reach B's child, not just B.
        managed.SendMessage("RecursivelyDeactivateManagedObject", 1);
        Assert.False(b.transform.GetChild(0).gameObject.activeSelf);
        managed.SendMessage("RecursivelyActivateManagedObject", 1);
        Assert.True(b.transform.GetChild(0).gameObject.activeSelf);

        Assert.Equal(new Vector3(1, 3, 1), axis.transform.localPosition);
        Click(button);
        EngineHost.StepSeconds(0.4f);
        Assert.False(button.animation.isPlaying);
        EngineHost.StepSeconds(0.2f);
        Assert.True(button.animation.IsPlaying("press"));

        // Triggering again halfway through restarts the clip from time 0.
        anims.TriggerAnimation(0);
        EngineHost.StepSeconds(0.5f);
        anims.TriggerAnimation(0);
        Assert.Equal(0f, waver.animation["wave"].time);
        // Pausing sets the speed to 0, and unpausing restores the 2 set before it rather than 1.
        anims.SetAnimSpeed(2f);
        anims.PauseAnim();
        Assert.Equal(0f, waver.animation["wave"].speed);
        anims.UnpauseAnim();
        Assert.Equal(2f, waver.animation["wave"].speed);
        // Index 3 lies past the one-entry sounds array, so only the sound from index 0 may appear.
        anims.PlaySound(0);
        anims.PlaySound(3);
        Assert.Single(Named("One shot audio"), o => o.transform.position == new Vector3(1, 0, 1));
        // The hide and show objects switch at once, ahead of the level load that follows.
        anims.LoadFirstLevel();
        Assert.False(hide.activeSelf);
        Assert.True(show.activeSelf);
        Assert.True(EngineHost.StepUntil(() => LevelsStarted == 2, 60));
    }

    [Fact]
    public void EffectSoundAndSpawnHelpers()
    {
        // Declares the error text the compound effect manager is expected to log.
        ExpectError("Child FX not set to Autodestruct");
        GameObject fx = null, plainFx = null, debris = null, doomed = null, spawner = null, emitter = null, contact = null, sounds = null;
        LoadLevel(l =>
        {
            fx = Make("Compound", Vector3.zero);
            fx.AddComponent<CompoundFXManager>().destroyWhenChildrenDestroy = true;
            ((GameObject)Object.Instantiate(prefabs.effect)).transform.parent = fx.transform;
            plainFx = Make("CompoundPlain", Vector3.zero);
            plainFx.AddComponent<CompoundFXManager>().destroyWhenChildrenDestroy = true;
            Scenes.Child(plainFx, "Plain", Vector3.zero);
            debris = Make("Debris", new Vector3(0, 1, 0));
            debris.transform.parent = plainFx.transform;
            // The debris is expected to leave its parent at load, rise above its start at y = 1
            // within one step, and be destroyed after its one-second delay.
            debris.AddComponent<Debris>().delayBeforeDestroy = 1f;
            doomed = Make("Doomed", Vector3.zero);
            doomed.AddComponent<DestroyOnEvent>();
            spawner = Make("Spawner", new Vector3(2, 0, 2));
            Scenes.Child(spawner, "node", new Vector3(0, 1, 0));
            // Destroying the spawner places a herder flag on its node: (2, 0, 2) plus (0, 1, 0)
            // gives (2, 1, 2).
            SpawnPrefabOnDestroy spawn = spawner.AddComponent<SpawnPrefabOnDestroy>();
            spawn.prefabToSpawn = prefabs.herderFlag;
            spawn.nodeToSpawnOn = "node";
            emitter = Make("Emitter", Vector3.zero);
            // Automatic emission is off, so the only particles are the ten from the Emit message.
            emitter.AddComponent<EmitOnEvent>().GetComponent<ParticleEmitter>().emit = false;
            contact = Make("Bell", new Vector3(-5, 0, 5));
            // A trigger sphere at (-5, 0, 5) that plays its sound once, for objects tagged Zombie.
            PlaySoundOnContact bell = contact.AddComponent<PlaySoundOnContact>();
            bell.sound = prefabs.sound;
            bell.PlayOnce = true;
            bell.tagCollider = "Zombie";
            contact.AddComponent<SphereCollider>().isTrigger = true;
            sounds = Make("Sounds", new Vector3(3, 0, 0));
            sounds.AddComponent<SoundObject>().sounds = new[] { prefabs.sound };
        });
        Assert.Null(debris.transform.parent);
        EngineHost.Step();
        Assert.True(debris.transform.position.y > 1.1f);

        doomed.SendMessage("DestroyObject");
        emitter.SendMessage("Emit");
        Assert.Equal(10, emitter.GetComponent<ParticleEmitter>().particleCount);
        Object.Destroy(spawner);
        EngineHost.Step();
        Assert.True(doomed == null);
        Assert.Equal(new Vector3(2, 1, 2), Named("HerderFlag(Clone)").Single().transform.position);

        // The creeper spawned inside the trigger sounds the bell once after one step. Reporting
        // the same zombie again adds no second sound because of PlayOnce.
        GameObject zombie = Object.Instantiate(prefabs.creeper, new Vector3(-5, 0, 5), Quaternion.identity) as GameObject;
        EngineHost.Step();
        Assert.Single(Named("One shot audio"), o => o.transform.position == new Vector3(-5, 0, 5));
        contact.SendMessage("ReportCollision", zombie);
        Assert.Single(Named("One shot audio"), o => o.transform.position == new Vector3(-5, 0, 5));
        sounds.GetComponent<SoundObject>().PlaySound(0);
        // Index 4 is outside the one-entry sounds list, so only the index 0 sound at (3, 0, 0) is
        // found.
        sounds.GetComponent<SoundObject>().PlaySound(4);
        Assert.Single(Named("One shot audio"), o => o.transform.position == new Vector3(3, 0, 0));

        // 1.2 seconds covers the one-second debris delay.
        EngineHost.StepSeconds(1.2f);
        Assert.True(fx == null);
        Assert.True(plainFx != null);
        Assert.True(debris == null);
    }

    [Fact]
    public void GuiAndCameraHelpers()
    {
        GameObject fit = null, locked = null, unlocked = null, spin = null, viewport = null, alpha = null, coins = null;
        LoadLevel(l =>
        {
            fit = Make("Fit", Vector3.zero);
            fit.AddComponent<GUITexture>();
            // FitToScreen sets the inset to a rect centred on the object, which the expected value
            // gives as 1024 by 768.
            fit.AddComponent<FitToScreen>();
            locked = Make("Locked", Vector3.zero);
            // The locked object is put back to (2, 2, 2) after being set to one, while the lock
            // with no fixedScale leaves the (3, 3, 3) it was given.
            locked.AddComponent<FixedScaleLock>().fixedScale = new Vector3(2, 2, 2);
            unlocked = Make("Unlocked", Vector3.zero);
            unlocked.AddComponent<FixedScaleLock>();
            spin = Make("Spin", Vector3.zero);
            spin.AddComponent<SpinWithMouse>().speed = 2f;
            viewport = Make("Viewport", Vector3.zero);
            // With corners at (-10, 0, 7.5) and (10, 0, -7.5) and a fullSize of 2, the camera is
            // expected to get a rect starting at x 0.25 with height 0.5 and an orthographic size
            // of 1.
            UIViewport view = viewport.AddComponent<UIViewport>();
            view.topLeft = Make("TopLeft", new Vector3(-10, 0, 7.5f)).transform;
            view.bottomRight = Make("BottomRight", new Vector3(10, 0, -7.5f)).transform;
            view.fullSize = 2f;
            alpha = Make("Alpha", Vector3.zero);
            alpha.AddComponent<UISprite>();
            alpha.AddComponent<UILabel>();
            // An animateAlpha of 0.25 must reach both the sprite and the label within one step.
            alpha.AddComponent<UISpriteAlphaAnimate>();
            coins = Make("Coins", Vector3.zero);
            coins.AddComponent<UILabel>();
            coins.AddComponent<UpdateCurrency>();
        });
        // A half-second timer: still present right after creation and gone 0.6 seconds later.
        GameObject timer = GUITimer.NewTimer(0.5f, new Vector2(100, 100));
        locked.transform.localScale = Vector3.one;
        unlocked.transform.localScale = new Vector3(3, 3, 3);
        alpha.GetComponent<UISpriteAlphaAnimate>().animateAlpha = 0.25f;
        EngineHost.Step();

        Assert.Equal(new Rect(-512, -384, 1024, 768), fit.guiTexture.pixelInset);
        Assert.Equal(new Vector3(2, 2, 2), locked.transform.localScale);
        Assert.Equal(new Vector3(3, 3, 3), unlocked.transform.localScale);
        Camera camera = viewport.GetComponent<Camera>();
        Assert.Equal(0.25f, camera.rect.x, 3);
        Assert.Equal(0.5f, camera.rect.height, 3);
        Assert.Equal(1f, camera.orthographicSize, 2);
        Assert.Equal(0.25f, alpha.GetComponent<UISprite>().alpha);
        Assert.Equal(0.25f, alpha.GetComponent<UILabel>().alpha);

        // A drag of 10 pixels at speed 2 leaves the Y angle at 350, ten degrees back from zero,
        // and clears the current touch's click notification.
        spin.SendMessage("OnDrag", new Vector2(10, 0));
        Assert.Equal(350f, spin.transform.localEulerAngles.y, 2);
        Assert.Equal(UICamera.ClickNotification.None, UICamera.currentTouch.clickNotification);
        // SetImmediate formats with thousands separators, so 1234567 becomes 1,234,567.
        coins.GetComponent<UpdateCurrency>().SetImmediate(1234567);
        Assert.Equal("1,234,567", coins.GetComponent<UILabel>().text);
        Assert.True(timer != null);
        EngineHost.StepSeconds(0.6f);
        Assert.True(timer == null);
    }

    [Fact]
    public void PlatformAndColliderSwitches()
    {
        GameObject retailOn = null, retailOff = null, googleOn = null, switches = null;
        LoadLevel(l =>
        {
            retailOn = Make("RetailOn", Vector3.zero);
            retailOn.SetActive(false);
            retailOff = Make("RetailOff", Vector3.zero);
            googleOn = Make("GoogleOn", Vector3.zero);
            googleOn.SetActive(false);
            // In this host the retail lists are applied: RetailOn is switched on, RetailOff off,
            // and GoogleOn stays off.
            PlatformEnabler platforms = Make("Platforms", Vector3.zero).AddComponent<PlatformEnabler>();
            platforms.retailEnable = new[] { retailOn };
            platforms.retailDisable = new[] { retailOff };
            platforms.googleEnable = new[] { googleOn };
            switches = Make("Switches", Vector3.zero);
            switches.AddComponent<BoxCollider>();
            Scenes.Child(switches, "Inner", Vector3.zero).AddComponent<SphereCollider>();
            Scenes.Child(switches, "Walker", Vector3.zero).AddComponent<CharacterController>();
            // startInactive turns off every collider under Switches, the CharacterController
            // included, since it is a Collider too.
            switches.AddComponent<ToggleColliders>().startInactive = true;
            switches.AddComponent<ToggleCharacterControllers>().startInactive = true;
        });
        Assert.True(retailOn.activeSelf);
        Assert.False(retailOff.activeSelf);
        Assert.False(googleOn.activeSelf);
        Assert.All(switches.GetComponentsInChildren<Collider>(), c => Assert.False(c.enabled));
        // TurnOnCollision enables all three again; TurnOffController then disables only the
        // CharacterController.
        switches.GetComponent<ToggleColliders>().TurnOnCollision();
        Assert.True(switches.GetComponent<BoxCollider>().enabled);
        Assert.True(switches.transform.Find("Inner").GetComponent<SphereCollider>().enabled);
        Assert.True(switches.transform.Find("Walker").GetComponent<CharacterController>().enabled);
        switches.GetComponent<ToggleCharacterControllers>().TurnOffController();
        Assert.False(switches.transform.Find("Walker").GetComponent<CharacterController>().enabled);
        Assert.True(switches.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void AmmoCounterAndVisionConeFollowTheShooter()
    {
        // The very high health keeps the zombie alive through every shot, so the human keeps
        // firing and the ammo count keeps falling.
        prefabs.Tweaks.creeperTweaks.zombieHealth = 10000;
        GameObject human = null;
        LoadLevel(l =>
        {
            human = l.AddHuman(Human.WeaponType.SemiAutomatic, new Vector3(0, 0, 0), 90f);
            l.AddZombie(prefabs.creeper, new Vector3(5, 0, 0));
            // The wall spans z 1 to 3, clear of the straight line to the zombie but inside part of
            // the vision cone.
            l.AddWall(new Vector3(3, 1, 2), new Vector3(0.5f, 4, 2));
        });
        Assert.True(EngineHost.StepUntil(() => human.GetComponent<Human>().ammoCount == 11, 120));
        GameObject counter = Named("AmmoCounter4x(Clone)").Single();
        // The counter shows 2 at eleven rounds and 1 at eight, and the first bullet icon then
        // plays its reload-show clip.
        Assert.Equal("2", counter.transform.Find("multiplier").guiText.text);
        Assert.True(EngineHost.StepUntil(() => human.GetComponent<Human>().ammoCount == 8, 120));
        Assert.Equal("1", counter.transform.Find("multiplier").guiText.text);
        Assert.True(counter.transform.Find("bullet0").animation.IsPlaying("UI_reload_show"));

        Mesh cone = human.transform.Find("visionCone").GetComponent<MeshFilter>().mesh;
        // The cone is a fan of 45 triangles (135 indices) around one apex, so 46 edge points plus
        // the apex give 47 vertices. Some edge points stop short of 4 units where the wall cuts
        // them, and others lie at the full range of 7.
        Assert.Equal(47, cone.vertices.Length);
        Assert.Equal(45 * 3, cone.triangles.Length);
        Assert.Contains(cone.vertices, v => v.magnitude < 4f);
        Assert.Contains(cone.vertices, v => Mathf.Approximately(v.magnitude, 7f));
    }

    [Fact]
    public void SamplesAndTheDevConsole()
    {
        ExpectError("something broke");
        GameObject mover = null, rotator = null, console = null;
        LoadLevel(l =>
        {
            mover = Make("Mover", Vector3.zero);
            mover.AddComponent<MoveSample>();
            rotator = Make("Rotator", Vector3.zero);
            rotator.AddComponent<RotateSample>();
            Make("Info", Vector3.zero).AddComponent<SampleInfo>();
            console = Make("Console", Vector3.zero);
            console.AddComponent<DevConsole>();
        });
        // The console starts disabled.
        Assert.False(console.GetComponent<DevConsole>().enabled);
        DevConsole.LogError("something broke");
        // At 1.15 seconds the mover is near x = 2, and one second later it is back near 0; the
        // rotator reaches 90 degrees on X within 15 steps.
        EngineHost.StepSeconds(1.15f);
        Assert.Equal(2f, mover.transform.position.x, 1);
        Assert.True(EngineHost.StepUntil(() => System.Math.Abs(rotator.transform.localEulerAngles.x - 90f) < 0.5f, 15));
        EngineHost.StepSeconds(1f);
        Assert.Equal(0f, mover.transform.position.x, 1);
        // No link is opened until the GUI button with that label is pressed, and even then only
        // after two steps.
        Assert.Empty(EngineHost.OpenedURLs);
        EngineHost.PressGUIButton("http://itween.pixelplacement.com");
        EngineHost.Step();
        EngineHost.Step();
        Assert.Equal(new[] { "http://itween.pixelplacement.com" }, EngineHost.OpenedURLs);
    }
}
