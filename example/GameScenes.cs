// The host's part of the editor: the prefab assets and the level scene the game's scripts expect,
// built as Unity's loader would build them from the project's files (which are not written).
// Art is a blank placeholder. The tests use these builders too.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>Prefab assets: scripts never run on them; Instantiate makes live copies.</summary>
public sealed class Prefabs
{
    /// <summary>
    /// Each field is assigned once in the constructor. The prefabManager prefab, Level and the
    /// Scenes builders copy these references, so they must be set before anything reads them.
    /// </summary>
    public GameObject tweakables, prefabManager, zombieApocalypse;
    public GameObject creeper, chunker, hammer, herder, lunger, lurker, screamer, human, tower, towerGhost;
    public GameObject destMarker, effect, bonkFX, starFX, starDropFX, baitTimer, invulnerableFX, herderFlag, guiTimer;
    public GameObject ammo2, ammo4x, ammo6;
    public readonly List<GameObject> hats = new List<GameObject>();
    public AudioClip sound;

    /// <summary>
    /// Looks the component up on each read. The constructor adds exactly one TweakableData to the
    /// tweakables prefab, so this returns that one.
    /// </summary>
    public TweakableData Tweaks { get { return tweakables.GetComponent<TweakableData>(); } }

    public Prefabs()
    {
        // One placeholder clip serves every sound field below. It has 22050 samples, one channel,
        // at 44100 Hz, which makes a half-second clip that is not streamed.
        sound = AudioClip.Create("sfx", 22050, 1, 44100, false);
        // Both minEnergy and maxEnergy are 0.5, so every particle lives exactly half a second.
        // Autodestruct removes the effect object once its particles are gone.
        effect = EngineHost.Prefab("FX", go =>
        {
            ParticleEmitter emitter = go.AddComponent<ParticleEmitter>();
            emitter.oneShot = true;
            emitter.maxEnergy = emitter.minEnergy = 0.5f;
            go.AddComponent<ParticleAnimator>().autodestruct = true;
        });
        // The star-drop field points at the same prefab object as effect, so a change to one is a
        // change to both.
        starDropFX = effect;
        bonkFX = EngineHost.Prefab("FX_Bonk");
        starFX = EngineHost.Prefab("FX_Stars", go =>
        {
            // Three empty child transforms named Bone01 to Bone03, all at the prefab's origin;
            // only their names are given.
            foreach (string bone in new[] { "Bone01", "Bone02", "Bone03" }) Scenes.Child(go, bone, Vector3.zero);
        });
        // The bait timer holds one placeholder clip named "timer", 2 seconds long, in a legacy
        // Animation.
        baitTimer = EngineHost.Prefab("BaitTimer", go => Scenes.Clips(go, 2f, "timer"));
        invulnerableFX = EngineHost.Prefab("FX_Invulnerable");
        herderFlag = EngineHost.Prefab("HerderFlag");
        towerGhost = EngineHost.Prefab("TowerGhost");
        guiTimer = EngineHost.Prefab("GUITimer", go =>
        {
            GUITimer timer = go.AddComponent<GUITimer>();
            timer.background = new Texture2D(64, 64);
            // The two right-half textures share a single 32x64 texture, half the width of the
            // 64x64 background.
            timer.fullRightHalf = timer.emptyRightHalf = new Texture2D(32, 64);
        });
        zombieApocalypse = EngineHost.Prefab("zombie_apocalypse", go => go.AddComponent<zombieApocalypse>());
        // The marker root and its handle child, one unit up, sit on separately named layers. Only
        // the handle carries a trigger sphere.
        destMarker = EngineHost.Prefab("DestMarker", go =>
        {
            go.layer = LayerMask.NameToLayer("DestMarker");
            go.AddComponent<DestinationObject>();
            go.AddComponent<CharacterController>();
            Scenes.Child(go, "X", Vector3.zero);
            GameObject handle = Scenes.Child(go, "handle", new Vector3(0, 1, 0));
            handle.layer = LayerMask.NameToLayer("PathInput");
            handle.AddComponent<SphereCollider>().isTrigger = true;
        });
        // The three counters differ only in bullet slots and whether a "multiplier" label is
        // added: 2 and 6 slots without it, 4 slots with it.
        ammo2 = AmmoCounter("AmmoCounter2", 2, false);
        ammo4x = AmmoCounter("AmmoCounter4x", 4, true);
        ammo6 = AmmoCounter("AmmoCounter6", 6, false);
        // The designer values are written into the prefab's component at build time, so every
        // scene linking this prefab sees the same defaults.
        tweakables = EngineHost.Prefab("TweakableDataManager", go => DefaultTweaks(go.AddComponent<TweakableData>()));

        // Every zombie type gets the shared body from Zombie<T>; only Lurker and Screamer pass an
        // extra callback for parts of their own.
        creeper = Zombie<Creeper>("Creeper");
        chunker = Zombie<Chunker>("Chunker");
        hammer = Zombie<Hammer>("Hammer");
        herder = Zombie<Herder>("Herder");
        lunger = Zombie<Lunger>("Lunger");
        // The Lurker holds two distinct Material instances from the shader named "invisible", one
        // per material slot the model's renderer gets in Zombie<T>.
        lurker = Zombie<Lurker>("Lurker", (go, z) =>
        {
            ((Lurker)z).invisibleMaterials = new[] { Scenes.NewMaterial("invisible"), Scenes.NewMaterial("invisible") };
        });
        screamer = Zombie<Screamer>("Screamer", (go, z) =>
        {
            var s = (Screamer)z;
            // The scream and cry effect objects both sit 2 units up. cryFXObjects holds a single
            // entry.
            s.screamFXObject = Scenes.Child(go, "screamFX", new Vector3(0, 2, 0));
            s.cryFXObjects = new[] { Scenes.Child(go, "cryFX", new Vector3(0, 2, 0)) };
            // The vision cone sits at 1.6, the same height as the "eyes" child that Body adds.
            s.visionCone = Scenes.Child(go, "visionCone", new Vector3(0, 1.6f, 0));
            s.visionCone.AddComponent<DynamicVisionCone>();
        });
        // Human and Tower share one builder and differ only in object name and tag.
        human = Human("Human", "Human");
        tower = Human("Tower", "Tower");

        // The list keeps this order, with hat_none first, and InventoryOnce copies it in the same
        // order.
        foreach (string hat in new[] { "hat_none", "hat_PartyHat", "hat_crown", "hat_fairywings" })
        {
            hats.Add(EngineHost.Prefab(hat, go =>
            {
                // A kinematic rigidbody is not moved by physics, so the hat only goes where its
                // transform is moved.
                go.AddComponent<Rigidbody>().isKinematic = true;
                go.AddComponent<BoxCollider>();
                AttachObject attach = go.AddComponent<AttachObject>();
                attach.attachNode = "Bip01 Head";
                // For "hat_crown" the purchase id is "hat_crown". Its sprites are "hat_crown_on"
                // and "hat_crown_off", and its keys are "KEY_HAT_CROWN" and "KEY_HAT_CROWN_DESC".
                // Only hat_none's purchase id differs, as "none".
                attach.purchaseID = hat == "hat_none" ? "none" : hat;
                attach.displaySpriteEnabled = hat + "_on";
                attach.displaySpriteDisabled = hat + "_off";
                attach.KeyName = "KEY_" + hat.ToUpperInvariant();
                attach.KeyDescription = "KEY_" + hat.ToUpperInvariant() + "_DESC";
            }));
        }

        // This prefab links every other prefab. The callback reads those fields as they stand when
        // it runs, so each must already be assigned by then.
        prefabManager = EngineHost.Prefab("PrefabManager", go =>
        {
            PrefabManager pm = go.AddComponent<PrefabManager>();
            // One effect prefab stands for all four hit, kill and destroy effects.
            pm.hitEffectPrefab = pm.killHumanEffectPrefab = pm.killZombieEffectPrefab = pm.destroyBreakableEffect = effect;
            pm.herderFlagPrefab = herderFlag;
            pm.chunkerPrefab = chunker;
            pm.creeperPrefab = creeper;
            pm.hammerPrefab = hammer;
            pm.herderPrefab = herder;
            pm.lungerPrefab = lunger;
            pm.lurkerPrefab = lurker;
            pm.screamerPrefab = screamer;
            pm.humanPrefab = human;
            pm.towerPrefab = tower;
            pm.towerGhostPrefab = towerGhost;
            pm.destMarker = destMarker;
            pm.guiTimer = guiTimer;
            pm.guiAmmoCounter2 = ammo2;
            pm.guiAmmoCounter4x = ammo4x;
            pm.guiAmmoCounter6 = ammo6;
            pm.zombiePathMaterial = Scenes.NewMaterial("zombiePath");
            pm.humanPathMaterial = Scenes.NewMaterial("humanPath");
        });
    }

    /// <summary>The values the designers keep on the TweakableDataManager prefab.</summary>
    private static void DefaultTweaks(TweakableData t)
    {
        // Mode choices and scalar values shared by every level that uses this prefab.
        t.eatHumanResult = TweakableData.EatHumanResultType.DeactivateZombie;
        t.zombieIdleBehavior = TweakableData.ZombieIdleBehaviorType.Nothing;
        t.zombieDeployment = TweakableData.ZombieDeploymentType.Preplaced;
        t.zombieTapBehavior = TweakableData.ZombieTapBehaviorType.PausePath;
        t.creeperHerding = TweakableData.CreeperHerdingType.FollowClosestCreeper;
        t.gridSpacing = 1f;
        t.zombiePauseLength = 3f;
        t.zombieFinalLungeDistance = 2f;
        t.screamerRadius = 8f;
        t.humanTurnRateDPS = 180f;
        // The same seven values go to each zombie type's tweak object, so the types do not differ
        // here. Each has 100 health and moves at 3, speeds to 6 for 2 s when active, then cools
        // down at 1.5 for 2 s.
        foreach (ZombieTweaks z in new[] { t.creeperTweaks, t.chunkerTweaks, t.lungerTweaks, t.screamerTweaks, t.hammerTweaks, t.lurkerTweaks, t.herderTweaks })
        {
            z.zombieHealth = 100;
            z.zombieSpeed = 3f;
            z.zombieActiveSpeed = 6f;
            z.zombieActiveTime = 2f;
            z.zombieCooldownSpeed = 1.5f;
            z.zombieCooldownTime = 2f;
            z.zombiePathLength = 25f;
        }
        // The arguments are range, arc, damage, delay and ammo. Unarmed covers the full 360 with 0
        // damage and 0 ammo.
        Weapon(t.unarmedTweaks, 5f, 360f, 0, 1f, 0);
        Weapon(t.pistolTweaks, 6f, 90f, 50, 1f, 6);
        Weapon(t.revolverTweaks, 7f, 90f, 60, 1.2f, 6);
        Weapon(t.semiAutomaticTweaks, 7f, 90f, 40, 0.5f, 12);
        Weapon(t.rifleTweaks, 10f, 60f, 100, 2f, 2);
        Weapon(t.shotgunTweaks, 5f, 120f, 100, 1.5f, 2);
        Weapon(t.automaticRifleTweaks, 9f, 90f, 30, 0.25f, 20);
        Weapon(t.sniperRifleTweaks, 14f, 30f, 100, 3f, 2);
        Weapon(t.automaticShotgunTweaks, 6f, 120f, 100, 0.75f, 12);
        // Scanning and wandering delays have bounds of 2 and 4 seconds.
        t.humanScanningTweaks.minDelayBetweenScans = 2f;
        t.humanScanningTweaks.maxDelayBetweenScans = 4f;
        t.humanScanningTweaks.maxTurnFromAnchor = 45f;
        t.wanderingTweaks.minDelayBetweenWanders = 2f;
        t.wanderingTweaks.maxDelayBetweenWanders = 4f;
        t.wanderingTweaks.wanderRadius = 3f;
        t.wanderingTweaks.anchorToStartPosition = true;
    }

    /// <summary>
    /// Reload time is fixed at 2 seconds for every weapon; the caller gives the other five values
    /// in parameter order.
    /// </summary>
    private static void Weapon(WeaponTweaks w, float range, float arc, int damage, float delay, int ammo)
    {
        w.awarenessRange = range;
        w.firingArc = arc;
        w.damage = damage;
        w.delayBetweenShots = delay;
        w.reloadTime = 2f;
        w.ammoCount = ammo;
    }

    /// <summary>
    /// The constraint T : Zombie lets AddComponent&lt;T&gt; return a component that is used through
    /// the Zombie base. Only this concrete type differs between the prefabs built here.
    /// </summary>
    private GameObject Zombie<T>(string name, Action<GameObject, Zombie> extra = null) where T : Zombie
    {
        return EngineHost.Prefab(name, go =>
        {
            go.tag = "Zombie";
            go.layer = LayerMask.NameToLayer("zombie");
            Zombie z = go.AddComponent<T>();
            Scenes.Body(go);
            // The capsule's centre, 1 unit up, matches the controller centre that Body sets, so
            // both shapes are centred at the same height.
            CapsuleCollider capsule = go.AddComponent<CapsuleCollider>();
            capsule.center = new Vector3(0, 1, 0);
            GameObject handle = Scenes.Child(go, "zombieHandle", new Vector3(0, 1, 0));
            handle.layer = LayerMask.NameToLayer("PathInput");
            // A radius of 1 around a point 1 unit up gives a grab target 2 units across, centred
            // on the body.
            SphereCollider grab = handle.AddComponent<SphereCollider>();
            grab.isTrigger = true;
            grab.radius = 1f;
            GameObject model = Scenes.Model(go, "walk", "idle", "bonk");
            // The renderer has two material slots, skin then clothes.
            model.AddComponent<SkinnedMeshRenderer>().sharedMaterials = new[] { Scenes.NewMaterial("skin"), Scenes.NewMaterial("clothes") };
            // The head bone uses the same name "Bip01 Head" that every hat's attachNode carries,
            // at 1.8 units up.
            Scenes.Child(model, "Bip01 Head", new Vector3(0, 1.8f, 0));
            z.prefabBonkFX = bonkFX;
            z.prefabStarFX = starFX;
            z.prefabStarDropFX = starDropFX;
            // All five zombie sounds share the half-second placeholder clip.
            z.soundSpawn = z.soundBonk = z.soundEatBrains = z.soundEatBrains2 = z.soundDeath = sound;
            // The extra callback runs last, so it can add to or overwrite anything set above;
            // types that pass none skip it.
            extra?.Invoke(go, z);
        });
    }

    /// <summary>
    /// The weapon defaults to Pistol on the prefab. AddHuman sets each instance's own weapon on the
    /// copy.
    /// </summary>
    private GameObject Human(string name, string tag)
    {
        return EngineHost.Prefab(name, go =>
        {
            go.tag = tag;
            go.layer = LayerMask.NameToLayer("human");
            Human h = go.AddComponent<Human>();
            h.weapon = global::Human.WeaponType.Pistol;
            h.soundAlert = h.soundWeaponFire = h.soundReload1 = h.soundReload2 = h.soundReloaded = h.soundEatenByZombie = sound;
            Scenes.Body(go);
            Scenes.Child(go, "visionCone", new Vector3(0, 1.6f, 0)).AddComponent<DynamicVisionCone>();
            // The awareness child sits at the root's origin on its own layer. It has a trigger
            // sphere left at its default size, a renderer and HumanAwarenessRadius.
            GameObject aware = Scenes.Child(go, "awarenessRadius", Vector3.zero);
            aware.layer = LayerMask.NameToLayer("awareness");
            aware.AddComponent<SphereCollider>().isTrigger = true;
            aware.AddComponent<MeshRenderer>();
            aware.AddComponent<HumanAwarenessRadius>();
            // The human model gets six 1-second clips and, unlike the zombie model, no head bone.
            Scenes.Model(go, "walk", "idle", "fire", "reload", "idle_alert", "idle_scared");
        });
    }

    /// <summary>
    /// The counter adds one child per slot, so AmmoCounter6 gets bullet0 to bullet5. Each child has
    /// its own 0.25-second clips and a GUITexture.
    /// </summary>
    private static GameObject AmmoCounter(string name, int slots, bool grouped)
    {
        return EngineHost.Prefab(name, go =>
        {
            // The counter object is destroyed 3 seconds after it finishes; its own reload clip
            // lasts 0.5 s.
            go.AddComponent<AmmoCounter>().delayBeforeDestroy = 3f;
            Scenes.Clips(go, 0.5f, "UI_reload");
            for (int i = 0; i < slots; i++)
            {
                GameObject bullet = Scenes.Child(go, "bullet" + i, Vector3.zero);
                Scenes.Clips(bullet, 0.25f, "UI_reload_bullet", "UI_reload_show");
                bullet.AddComponent<GUITexture>();
            }
            if (grouped) Scenes.Child(go, "multiplier", Vector3.zero).AddComponent<GUIText>();
        });
    }
}

/// <summary>A level scene's main objects, handed to the populate callback that places its actors.</summary>
public sealed class Level
{
    /// <summary>
    /// BuildLevel fills these fields before it calls populate, so the callback can use the
    /// containers, the HUD objects and prefabs.
    /// </summary>
    public GameObject camera, sceneManagerObject, pathInput, zombieContainer, humanContainer, pause, invulnerableButton, pauseButton, coinsLabel;
    public GameObject[] hudBrains;
    public Prefabs prefabs;

    /// <summary>
    /// Looks the component up on each read, and gets null if the object has no SceneManager.
    /// </summary>
    public SceneManager sceneManager { get { return sceneManagerObject.GetComponent<SceneManager>(); } }

    public GameObject AddZombie(GameObject prefab, Vector3 position)
    {
        // Instantiate appends "(Clone)" to the name, and resetting it keeps the prefab's name. A
        // copy of the creeper prefab is named "Creeper", not "Creeper(Clone)".
        var z = (GameObject)UnityEngine.Object.Instantiate(prefab, position, Quaternion.identity);
        z.name = prefab.name;
        // Setting transform.parent keeps the world position given to Instantiate.
        z.transform.parent = zombieContainer.transform;
        return z;
    }

    /// <summary>
    /// The copy always comes from prefabs.human, never from the tower. A facing of 180 turns it
    /// half round about the vertical axis.
    /// </summary>
    public GameObject AddHuman(Human.WeaponType weapon, Vector3 position, float facingDegrees = 180f)
    {
        var h = (GameObject)UnityEngine.Object.Instantiate(prefabs.human, position, Quaternion.Euler(0, facingDegrees, 0));
        h.name = "Human";
        h.GetComponent<Human>().weapon = weapon;
        h.transform.parent = humanContainer.transform;
        return h;
    }

    /// <summary>
    /// The wall has no container and no renderer, only a box collider of the given size centred at
    /// center.
    /// </summary>
    public GameObject AddWall(Vector3 center, Vector3 size)
    {
        GameObject wall = new GameObject("Wall");
        wall.layer = LayerMask.NameToLayer("wall");
        wall.transform.position = center;
        wall.AddComponent<BoxCollider>().size = size;
        return wall;
    }

    /// <summary>
    /// The trigger sphere is centred 1 unit up. brainTime defaults to 0, and the model child
    /// carries an empty Animation.
    /// </summary>
    public GameObject AddBaitBrain(Vector3 position, float brainTime = 0f)
    {
        GameObject brain = new GameObject("BaitBrain");
        brain.transform.position = position;
        SphereCollider trigger = brain.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.center = new Vector3(0, 1, 0);
        BaitBrain bait = brain.AddComponent<BaitBrain>();
        bait.brainTime = brainTime;
        bait.baitTimerPrefab = prefabs.baitTimer;
        bait.prefabToSpawn = prefabs.effect;
        bait.soundOnPickup = prefabs.sound;
        Scenes.Child(brain, "brainModel", Vector3.zero).AddComponent<Animation>();
        return brain;
    }
}

/// <summary>
/// Helpers shared by Prefabs, Level and Program. Child objects are placed at the given local
/// position under their parent.
/// </summary>
public static class Scenes
{
    public static int Layer(string name) { return LayerMask.NameToLayer(name); }

    /// <summary>Press on the zombie's handle, drag over the floor through the points, release.</summary>
    public static void Drag(GameObject zombie, params Vector3[] floorPoints)
    {
        // The press starts at the handle's world position, which is 1 unit above a zombie root. It
        // is held for one frame before any movement.
        Vector3 at = zombie.transform.Find("zombieHandle").position;
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(at), true);
        EngineHost.Step();
        // Dropping the height to 0 makes the drag run over the floor's top surface from the point
        // under the handle.
        at.y = 0f;
        foreach (Vector3 point in floorPoints)
        {
            // Each segment is cut into steps of at most half a unit, with at least one step. From
            // (-10,0,-4) to (8,0,5) the distance is 20.12, and 20.12 / 0.5 = 40.2, which rounds up
            // to 41 steps.
            int steps = Math.Max(1, (int)Math.Ceiling(Vector3.Distance(at, point) / 0.5f));
            // Starting at 1 skips the point already pressed, and at i = steps the lerp lands
            // exactly on the target.
            for (int i = 1; i <= steps; i++)
            {
                EngineHost.SetMouse(Camera.main.WorldToScreenPoint(Vector3.Lerp(at, point, (float)i / steps)), true);
                EngineHost.Step();
            }
            // The next segment starts from the point just reached.
            at = point;
        }
        // The button is released at the last point, and one more frame is stepped so the release
        // is processed.
        EngineHost.SetMouse(Camera.main.WorldToScreenPoint(at), false);
        EngineHost.Step();
    }

    /// <summary>The longest path line on show, or null.</summary>
    public static VectorLine PathLine()
    {
        // FirstOrDefault gives null when no active line named "Path" exists.
        return Vector.lines.Where(l => l.active && l.name == "Path").OrderByDescending(l => l.points3.Length).FirstOrDefault();
    }

    public static GameObject Child(GameObject parent, string name, Vector3 localPosition)
    {
        var go = new GameObject(name);
        go.transform.parent = parent.transform;
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>A legacy Animation holding placeholder clips of the given length.</summary>
    public static Animation Clips(GameObject go, float length, params string[] names)
    {
        // An existing Animation is reused, so repeated calls add their clips to one component.
        // Each clip has only a name and a length.
        Animation anim = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
        foreach (string n in names) anim.AddClip(new AnimationClip { name = n, length = length }, n);
        return anim;
    }

    public static Material NewMaterial(string name) { return new Material(Shader.Find(name)); }

    /// <summary>A standing character's controller and eyes.</summary>
    public static void Body(GameObject go)
    {
        // An existing controller is reused. Its centre is 1 unit up, and the eyes child sits at
        // 1.6.
        CharacterController cc = go.GetComponent<CharacterController>() ?? go.AddComponent<CharacterController>();
        cc.center = new Vector3(0, 1, 0);
        Child(go, "eyes", new Vector3(0, 1.6f, 0));
    }

    public static GameObject Model(GameObject go, params string[] clips)
    {
        // The model child is tagged AnimatedModel, and every clip passed in is 1 second long.
        GameObject model = Child(go, "model", Vector3.zero);
        model.tag = "AnimatedModel";
        Clips(model, 1f, clips);
        return model;
    }

    /// <summary>
    /// Makes a child at the parent's origin that holds only the component T.
    /// </summary>
    public static T Widget<T>(GameObject parent, string name) where T : Component
    {
        return Child(parent, name, Vector3.zero).AddComponent<T>();
    }

    public static UIButtonMessage Button(GameObject parent, string name, GameObject target, string functionName)
    {
        // The button stores a target object and a function name to send to it.
        UIButtonMessage button = Widget<UIButtonMessage>(parent, name);
        button.target = target;
        button.functionName = functionName;
        return button;
    }

    /// <summary>The camera looking down on the play area: 40 x 30 units of floor around the origin fill the screen.</summary>
    public static GameObject MainCamera()
    {
        var go = new GameObject("Main Camera") { tag = "MainCamera" };
        go.AddComponent<Camera>();
        go.AddComponent<GUILayer>();
        // The camera sits 26 units up and looks straight down. With the default 60-degree vertical
        // field of view, the visible depth at the floor is 2·26·tan 30° ≈ 30 units. At a 4:3
        // aspect the width is about 40 units.
        go.transform.position = new Vector3(0, 26, 0);
        go.transform.rotation = Quaternion.Euler(90, 0, 0);
        return go;
    }

    /// <summary>A scene manager object as every scene holds one; the caller sets the scene's values.</summary>
    public static SceneManager SceneManagerObject(Prefabs prefabs)
    {
        var go = new GameObject("SceneManager");
        // Adding SceneManager also brings the AudioSource that its RequireComponent attribute
        // demands.
        SceneManager sm = go.AddComponent<SceneManager>();
        sm.tweakableDataManager = prefabs.tweakables;
        sm.prefabManager = prefabs.prefabManager;
        // Initialize goes on its own root object, not under the scene manager.
        new GameObject("Initialize").AddComponent<Initialize>();
        return sm;
    }

    /// <summary>The inventory comes with the first scene and survives loads, so only the first build makes it.</summary>
    public static void InventoryOnce(Prefabs prefabs)
    {
        // If an InventoryManager is found anywhere, the method returns early, so a later build
        // keeps the first inventory and its hat list.
        if (UnityEngine.Object.FindObjectOfType(typeof(InventoryManager)) != null) return;
        InventoryManager inventory = new GameObject("InventoryManager").AddComponent<InventoryManager>();
        // The inventory gets a copy of the hat list, so changing one list leaves the other
        // unchanged.
        inventory.prefabs = new List<GameObject>(prefabs.hats);
        inventory.prefabInvulnerable = prefabs.invulnerableFX;
    }

    /// <summary>Builds a level scene: camera, floor, managers, HUD, pause menu and the two
    /// containers; populate places the actors.</summary>
    public static Level BuildLevel(Prefabs prefabs, Action<Level> populate)
    {
        // The camera, managers, floor, HUD, pause menu and containers all exist before populate
        // runs last.
        var level = new Level { prefabs = prefabs };
        level.camera = MainCamera();
        SceneManager sm = SceneManagerObject(prefabs);
        level.sceneManagerObject = sm.gameObject;
        // The human spawner shares the SceneManager's object.
        sm.gameObject.AddComponent<RTDHumanSpawner>();
        InventoryOnce(prefabs);

        // The 1-unit box centred at -0.5 puts its top surface at y = 0, where actors stand and
        // Drag moves. It spans -30 to 30 in x and z, wider than the camera's 40 x 30 view.
        var floor = new GameObject("Floor") { layer = Layer("floor") };
        floor.transform.position = new Vector3(0, -0.5f, 0);
        floor.AddComponent<BoxCollider>().size = new Vector3(60, 1, 60);
        level.pathInput = new GameObject("PathInputManager");
        level.pathInput.AddComponent<PathInputManager>();
        var watcher = new GameObject("zombie_watcher").AddComponent<zombieWatcher>();
        watcher.zombie_apocalypse_prefab = prefabs.zombieApocalypse;

        GameObject hud = new GameObject("HUD");
        level.hudBrains = new GameObject[3];
        // The icons are named HUD_brain1 to HUD_brain3. SceneManager.UpdateBrainIcons shows the
        // first awardedBaitBrains of them and hides the rest.
        for (int i = 0; i < 3; i++) level.hudBrains[i] = Widget<UISprite>(hud, "HUD_brain" + (i + 1)).gameObject;
        sm.brainIcons = level.hudBrains;
        // The click is sent to the scene manager's object, whose SceneManager handles
        // InvulnerableButtonClicked.
        level.invulnerableButton = Button(hud, "invulnerable_button", sm.gameObject, "InvulnerableButtonClicked").gameObject;
        level.invulnerableButton.AddComponent<UISprite>();

        level.pause = PauseMenuObject(sm, hud, out level.pauseButton, out level.coinsLabel);
        level.zombieContainer = new GameObject("ZombieContainer") { tag = "ZombieContainer" };
        // Both containers are tagged, and AddZombie and AddHuman parent their copies under them.
        level.humanContainer = new GameObject("HumanContainer") { tag = "HumanContainer" };
        populate?.Invoke(level);
        return level;
    }

    /// <summary>
    /// The pause button is made under the HUD, not the menu root, but it sends Show to the root.
    /// </summary>
    private static GameObject PauseMenuObject(SceneManager sm, GameObject hud, out GameObject pauseButton, out GameObject coinsLabel)
    {
        var root = new GameObject("Pause");
        PauseMenu menu = root.AddComponent<PauseMenu>();
        Clips(root, 0.5f, "Pause_in", "Pause_default", "Pause_1brain", "Pause_2brain", "Pause_3brain");
        Child(root, "TotalBrainzRoot", Vector3.zero);
        menu.nextLevelObj = Button(root, "Pause_button_next", root, "NextLevel").gameObject;
        menu.closeMenuObj = Button(root, "CloseMenuObj", root, "Hide").gameObject;
        Button(root, "Pause_button_replay", root, "Replay");
        Button(root, "Pause_button_menu", root, "GotoMenu");
        foreach (string label in new[] { "Pause_level_label", "Pause_score_label", "Pause_message_label" }) Widget<UILabel>(root, label);
        Child(root, "Pause_highscore_badge", Vector3.zero);
        Child(root, "Pause_score_items", Vector3.zero);
        coinsLabel = Widget<UILabel>(root, "Pause_coins").gameObject;
        coinsLabel.AddComponent<UpdateCurrency>();
        menu.coinsText = coinsLabel;
        // PauseMenu's own coinIcons and coinAmountLabels arrays are written by index, not
        // replaced, so they must already have at least three slots. brainIcons, by contrast, is
        // created here.
        for (int i = 0; i < 3; i++)
        {
            menu.coinIcons[i] = Child(root, "coin" + i, Vector3.zero);
            menu.coinAmountLabels[i] = Widget<UILabel>(root, "coinLabel" + i).gameObject;
        }
        menu.brainIcons = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            UISprite brain = Widget<UISprite>(root, "Pause_brain" + (i + 1));
            brain.pixelSize = new Vector2(64, 64);
            menu.brainIcons[i] = brain.gameObject;
        }
        // The overlay is a separate root object, outside the menu.
        menu.overlay = new GameObject("Overlay");
        pauseButton = Button(hud, "Pause_button", root, "Show").gameObject;
        // Hiding the HUD on pause also hides the pause button, which lives under it.
        menu.otherObjsToHideOnPause = new[] { hud };

        GameObject popup = new GameObject("Popup");
        Clips(Child(popup, "PopupAnim", Vector3.zero), 0.5f, "Popup_in", "Popup_default");
        menu.popupBodyText = Widget<UILabel>(popup, "PopupBody");
        menu.popupOkRoot = Child(popup, "PopupOk", Vector3.zero);
        // Both the OK and the cancel button send InfoAboutInvincizombieComplete to the scene
        // manager, which only dismisses the popup.
        menu.popupOkHandler = Button(menu.popupOkRoot, "PopupOkButton", sm.gameObject, "InfoAboutInvincizombieComplete").gameObject;
        menu.popupOkText = Widget<UILabel>(menu.popupOkRoot, "PopupOkText");
        menu.popupCancelRoot = Child(popup, "PopupCancel", Vector3.zero);
        Button(menu.popupCancelRoot, "PopupCancelButton", sm.gameObject, "InfoAboutInvincizombieComplete");
        menu.popupCancelText = Widget<UILabel>(menu.popupCancelRoot, "PopupCancelText");
        menu.popupRoot = popup;
        menu.shieldDudSprite = Widget<UISprite>(popup, "ShieldDud").gameObject;

        GameObject info = new GameObject("PopupZombieInfo");
        PopupZombieInfo card = info.AddComponent<PopupZombieInfo>();
        card.ZombieObjectsCamera = Child(info, "ZombieCamera", Vector3.zero);
        card.DialogRoot = Child(info, "Dialog", Vector3.zero);
        Clips(card.DialogRoot, 0.5f, "popup_zombie_in");
        card.headerLabel = Widget<UILabel>(card.DialogRoot, "Header");
        card.zombieNameLabel = Widget<UILabel>(card.DialogRoot, "Name");
        card.bodyTextLabel = Widget<UILabel>(card.DialogRoot, "Body");
        // zombieRoot is the same object as ZombieObjectsCamera. It gets one child each for six
        // zombie types, with no Herder.
        card.zombieRoot = card.ZombieObjectsCamera;
        card.zombieCreeper = Child(card.zombieRoot, "Creeper", Vector3.zero);
        card.zombieChunker = Child(card.zombieRoot, "Chunker", Vector3.zero);
        card.zombieScreamer = Child(card.zombieRoot, "Screamer", Vector3.zero);
        card.zombieHammer = Child(card.zombieRoot, "Hammer", Vector3.zero);
        card.zombieLurker = Child(card.zombieRoot, "Lurker", Vector3.zero);
        card.zombieLunger = Child(card.zombieRoot, "Lunger", Vector3.zero);
        // The close button sends Hide to the info card's own object.
        Button(card.DialogRoot, "Close", info, "Hide");
        menu.zombieInfoRoot = info;
        return root;
    }
}
