/*
 * Exercises level play end to end. Each test calls LoadLevel with a callback that places zombies,
 * humans and bait brains. It then drives input with Scenes.Drag, Tap and Click and moves time on
 * with EngineHost.Step, StepSeconds and StepUntil. Last, it asserts on components, objects found
 * by name, saved prefs and HUD labels. Values on prefabs.Tweaks and PrefManager are set around
 * LoadLevel to pick the case, events are counted through closures, and the _zombie field carries
 * the placed zombie from the callback into the test body.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1-3, 7, 8 and 12: steering, taps, eating and winning, bait brains, invulnerability, score.</summary>
public class LevelTests : GameTest
{
    /// <summary>
    /// Assigned inside the LoadLevel callbacks; when a level is rebuilt, as on replay or
    /// StartScene, the callback runs again and this field then refers to the new zombie.
    /// </summary>
    private GameObject _zombie;

    [Fact]
    public void SteeringDrawsAPathTheZombieFollows()
    {
        LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-10, 0, 0)));
        // The drag starts on the zombie and passes through the origin to (0,0,8), so the drawn
        // path bends once and must end near (0,0,8).
        Scenes.Drag(_zombie, new Vector3(0, 0, 0), new Vector3(0, 0, 8));

        PathFollower follower = _zombie.GetComponent<PathFollower>();
        Assert.True(follower.hasPath);
        Assert.True(_zombie.transform.Find("model").animation.IsPlaying("walk"));
        Assert.NotNull(follower.destMarker);
        Assert.Equal(_zombie, follower.destMarker.GetComponent<DestinationObject>().objectOnPath);
        // The path line must hold more than 10 points, more than the drag itself supplied, and its
        // last point must lie within 0.6 of the final drag point.
        Vector3[] drawn = Scenes.PathLine().points3;
        Assert.True(drawn.Length > 10);
        Assert.True(Vector3.Distance(drawn.Last(), new Vector3(0, 0, 8)) < 0.6f);

        // StepUntil returns whether the condition came true within its limit of 600, so a zombie
        // that never arrives fails the assert instead of stalling the run.
        Assert.True(EngineHost.StepUntil(() => !follower.hasPath, 600));
        Assert.True(Vector3.Distance(_zombie.transform.position, new Vector3(0, 0, 8)) < 0.3f);
        // Unity's overloaded == treats a destroyed object as null, which Assert.Null would not, so
        // the marker's removal is checked with ==.
        Assert.True(follower.destMarker == null);
        Assert.Null(Scenes.PathLine());
    }

    [Fact]
    public void ThePathStopsGrowingAtTheZombiesPathLength()
    {
        // With the path length capped at 10, a drag from x = -15 to x = 15 yields a line of about
        // 10 (9.5 to 11 allowed), and following it leaves the zombie near x = -5, checked as -5.5
        // to -3.5.
        prefabs.Tweaks.creeperTweaks.zombiePathLength = 10f;
        LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-15, 0, 0)));
        Scenes.Drag(_zombie, new Vector3(15, 0, 0));

        float length = iTween.PathLength(Scenes.PathLine().points3);
        Assert.InRange(length, 9.5f, 11f);
        Assert.True(EngineHost.StepUntil(() => !_zombie.GetComponent<PathFollower>().hasPath, 600));
        Assert.InRange(_zombie.transform.position.x, -5.5f, -3.5f);
    }

    [Fact]
    public void ATapActivatesTheZombieThenCoolsDown()
    {
        // Traces the tap cycle: a first tap activates (speed 6, blue skin); 2.05 s later it is no
        // longer active (speed 1.5, yellow) and a tap is ignored; another 2.05 s gives speed 3 and
        // grey, and then a tap activates again.
        prefabs.Tweaks.zombieTapBehavior = TweakableData.ZombieTapBehaviorType.Activate;
        LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(0, 0, 0)));
        Zombie zombie = _zombie.GetComponent<Zombie>();
        Walker walker = _zombie.GetComponent<Walker>();
        Material skin = _zombie.GetComponentInChildren<SkinnedMeshRenderer>().materials[0];

        Tap(_zombie);
        Assert.True(zombie.IsActivated());
        Assert.Equal(6f, walker.moveSpeed);
        Assert.Equal(Color.blue, skin.color);

        EngineHost.StepSeconds(2.05f);
        Assert.False(zombie.IsActivated());
        Assert.Equal(1.5f, walker.moveSpeed);
        Assert.Equal(Color.yellow, skin.color);
        Tap(_zombie);
        Assert.False(zombie.IsActivated());

        EngineHost.StepSeconds(2.05f);
        Assert.Equal(3f, walker.moveSpeed);
        Assert.Equal(Color.grey, skin.color);
        Tap(_zombie);
        Assert.True(zombie.IsActivated());
    }

    [Fact]
    public void ATapBonksTheZombieUntilThePauseRunsOut()
    {
        int bonks = 0;
        LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(-10, 0, 0)));
        // The handler is added after LoadLevel and counts every ZombieBonk raised from then on.
        Zombie.ZombieBonk += z => bonks++;
        Scenes.Drag(_zombie, new Vector3(10, 0, 0));
        // One second of walking first, so the zombie is moving when tapped and the pause and its
        // end show up as stopped and resumed motion.
        EngineHost.StepSeconds(1f);

        Tap(_zombie);
        float x = _zombie.transform.position.x;
        Assert.Equal(1, bonks);
        Assert.True(_zombie.transform.Find("model").animation.IsPlaying("bonk"));
        Assert.False(_zombie.GetComponent<Walker>().enabled);
        // At the moment of the bonk there is exactly one stars clone, with three children.
        Assert.Equal(3, Named("FX_Stars(Clone)").Single().transform.childCount);
        // 2.5 s into the pause the x position is unchanged to two decimals, and fewer than three
        // objects named Bone01, Bone02 or Bone03 exist.
        EngineHost.StepSeconds(2.5f);
        Assert.Equal(x, _zombie.transform.position.x, 2);
        Assert.True(Named("Bone01").Count + Named("Bone02").Count + Named("Bone03").Count < 3);

        // By 3.2 s after the tap the Walker is enabled again and the stars are gone; half a second
        // later the zombie has moved more than one unit past where the tap stopped it.
        EngineHost.StepSeconds(0.7f);
        Assert.True(_zombie.GetComponent<Walker>().enabled);
        Assert.Empty(Named("FX_Stars(Clone)"));
        EngineHost.StepSeconds(0.5f);
        Assert.True(_zombie.transform.position.x > x + 1f);
    }

    [Fact]
    public void DuringPlanningAPauseAndUnpauseLeaveTheZombieStill()
    {
        // With the planning phase on, two taps in a row must still leave the Walker disabled.
        prefabs.Tweaks.usePlanningPhase = true;
        LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(0, 0, 0)));
        Tap(_zombie);
        Tap(_zombie);
        Assert.False(_zombie.GetComponent<Walker>().enabled);
    }

    [Fact]
    public void ATapWithAnotherTypeSelectedReplacesTheCreeper()
    {
        int bonks = 0;
        // A creeper at (2,0,3) with Hammer selected and one hammer available: the tap swaps it for
        // a Hammer at the same position instead of bonking it, spends the hammer (1 to 0) and
        // resets the selection to Creeper.
        Level level = LoadLevel(l => _zombie = l.AddZombie(prefabs.creeper, new Vector3(2, 0, 3)));
        level.sceneManager.availableHammers = 1;
        level.sceneManager.setZombieType(Zombie.ZombieType.Hammer);
        Zombie.ZombieBonk += z => bonks++;

        Tap(_zombie);
        // Unity destroys objects at the end of a frame, so one Step is needed before the old
        // creeper reads as null.
        EngineHost.Step();
        Assert.True(_zombie == null);
        Assert.Equal(0, bonks);
        Assert.Empty(Named("FX_Stars(Clone)"));
        GameObject hammer = level.zombieContainer.transform.GetChild(0).gameObject;
        Assert.NotNull(hammer.GetComponent<Hammer>());
        Assert.Equal(new Vector3(2, 0, 3), hammer.transform.position);
        Assert.Equal(0, level.sceneManager.availableHammers);
        Assert.Equal(Zombie.ZombieType.Creeper, level.sceneManager.getZombieType());
    }

    [Fact]
    public void EatingTheLastHumanWinsTheLevelAndSavesIt()
    {
        GameObject human = null;
        string won = null;
        int deaths = 0;
        // The LevelWon arguments are joined as name:humans:brains, expected here as Level01:1:2.
        zombieWatcher.LevelWon += (name, humans, brains) => won = name + ":" + humans + ":" + brains;
        zombieWatcher.HumanDeath += z => deaths++;
        Level level = LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-10, 0, -4));
            human = l.AddHuman(Human.WeaponType.Unarmed, new Vector3(8, 0, 5));
            l.AddBaitBrain(new Vector3(-4, 0, -1));
            l.AddBaitBrain(new Vector3(2, 0, 2));
        });
        // One brain saved from an earlier win: only the brain beyond it pays a coin.
        PrefManager prefs = PrefManager.getInstance();
        // With one brain already saved for level index 0 and 10 coins, a two-brain win adds one
        // coin (10 to 11) and raises the saved count to 2; the result screen then shows coin2 but
        // not coin1.
        prefs.levelBrainsCollected[0] = 1;
        prefs.playerCoins = 10;
        Scenes.Drag(_zombie, human.transform.position);
        PauseMenu menu = PauseMenu.getInstance();
        // The win is detected by the pause menu becoming visible; every result of the win is then
        // checked at once.
        Assert.True(EngineHost.StepUntil(() => menu.IsVisible(), 600));

        Assert.True(human == null);
        Assert.Equal(1, deaths);
        Assert.Equal("Level01:1:2", won);
        Assert.Equal(20, level.sceneManager.availableMoney);
        Assert.True(PauseMenu.isPaused);
        // The message label holds a language key rather than text; Language.Get turns it into the
        // sentence checked next.
        string header = LabelText("Pause_message_label");
        Assert.StartsWith("GAMEOVER_2BRAIN_", header);
        Assert.EndsWith("You earned two brains.", Language.Get(header));
        Assert.Equal("5000", LabelText("Pause_score_label"));
        Assert.True(GameObject.Find("Pause_button_next") != null);
        Assert.True(prefs.levelComplete[0]);
        Assert.Equal(11, prefs.playerCoins);
        Assert.Equal(2, prefs.levelBrainsCollected[0]);
        Assert.True(GameObject.Find("coin2") != null);
        Assert.True(GameObject.Find("coin1") == null);
        Assert.Equal(1, SaveData.GetInt("LevelsWon"));
        // The HUD coin label still shows the old 10 right after the win and reaches 11 only after
        // about two seconds.
        UILabel coins = level.coinsLabel.GetComponent<UILabel>();
        Assert.Equal("10", coins.text);
        EngineHost.StepSeconds(2.1f);
        Assert.Equal("11", coins.text);

        // Reading PlayerPrefsX directly after QuitAndRelaunch shows the completion flag was
        // written to storage, not only held in memory.
        QuitAndRelaunch();
        Assert.True(PlayerPrefsX.GetBoolArray("levelComplete", true)[0]);
    }

    [Fact]
    public void EatingAHumanSpawnsWhatTheTweaksSay()
    {
        // With SpawnCreeper, eating a human adds a Creeper as the container's second child; the
        // chunker keeps walking, and the level is not won because the human at x = 12 is still
        // alive.
        prefabs.Tweaks.eatHumanResult = TweakableData.EatHumanResultType.SpawnCreeper;
        GameObject h1 = null;
        Level level = LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.chunker, new Vector3(-6, 0, 0));
            h1 = l.AddHuman(Human.WeaponType.Unarmed, new Vector3(0, 0, 0));
            l.AddHuman(Human.WeaponType.Unarmed, new Vector3(12, 0, 0));
        });
        Scenes.Drag(_zombie, new Vector3(6, 0, 0));
        Assert.True(EngineHost.StepUntil(() => h1 == null, 300));
        EngineHost.Step();

        Assert.Equal(2, level.zombieContainer.transform.childCount);
        Assert.NotNull(level.zombieContainer.transform.GetChild(1).GetComponent<Creeper>());
        Assert.True(_zombie.GetComponent<Walker>().enabled);
        Assert.False(PauseMenu.isPaused);
    }

    [Fact]
    public void BaitBrainsAreCollectedWithRisingPitch()
    {
        Level level = LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-10, 0, 0));
            l.AddBaitBrain(new Vector3(-4, 0, 0));
            l.AddBaitBrain(new Vector3(4, 0, 0));
        });
        // HUD brain icons start hidden and light one per collected brain, in order.
        Assert.False(level.hudBrains[0].activeSelf);
        Scenes.Drag(_zombie, new Vector3(10, 0, 0));

        Assert.True(EngineHost.StepUntil(() => level.sceneManager.awardedBaitBrains == 1, 300));
        Assert.True(level.hudBrains[0].activeSelf);
        Assert.False(level.hudBrains[1].activeSelf);
        // The first pickup's sound plays at pitch 1 and the second's at 1.25; one FX clone exists
        // after the first pickup.
        Assert.Contains(Named("One shot audio"), a => a.GetComponent<AudioSource>().pitch == 1f);
        Assert.Single(Named("FX(Clone)"));

        Assert.True(EngineHost.StepUntil(() => level.sceneManager.awardedBaitBrains == 2, 300));
        Assert.True(level.hudBrains[1].activeSelf);
        Assert.Contains(Named("One shot audio"), a => a.GetComponent<AudioSource>().pitch == 1.25f);
        // One more Step lets Unity's end-of-frame destroy run before no BaitBrain objects may
        // remain.
        EngineHost.Step();
        Assert.Empty(Named("BaitBrain"));
    }

    [Fact]
    public void ATimedBrainExpiresAfterItsUnpausedTime()
    {
        GameObject brain = null;
        // A bait brain with a 2 s timer also spawns a BaitTimer clone; ExpiryCounter sits on the
        // scene manager object to count the BaitBrainExpired message reaching it.
        Level level = LoadLevel(l => brain = l.AddBaitBrain(new Vector3(5, 0, 5), 2f));
        ExpiryCounter expired = level.sceneManagerObject.AddComponent<ExpiryCounter>();
        Assert.Single(Named("BaitTimer(Clone)"));
        EngineHost.StepSeconds(1f);

        // Timeline: 1 s unpaused, then 3 s paused with the collider still on. After unpausing, 1.1
        // s more makes 2.1 s of unpaused time and the collider turns off. A further 1.1 s destroys
        // the brain, and by then the expiry message has arrived once.
        Click(level.pauseButton);
        Assert.True(PauseMenu.isPaused);
        EngineHost.StepSeconds(3f);
        Assert.True(brain.GetComponent<Collider>().enabled);
        Click("CloseMenuObj");
        Assert.False(PauseMenu.isPaused);

        EngineHost.StepSeconds(1.1f);
        Assert.False(brain.GetComponent<Collider>().enabled);
        EngineHost.StepSeconds(1.1f);
        Assert.True(brain == null);
        Assert.Equal(1, expired.count);
    }

    /// <summary>
    /// Receives BaitBrainExpired by method name, as Unity messages are delivered; it only counts
    /// them.
    /// </summary>
    private class ExpiryCounter : MonoBehaviour
    {
        public int count;
        void BaitBrainExpired() { count++; }
    }

    [Fact]
    public void UsingAnOwnedInvincibilityProtectsEveryZombieUntilTheLevelEnds()
    {
        GameObject second = null;
        Level level = LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(3, 0, 0));
            second = l.AddZombie(prefabs.chunker, new Vector3(-8, 0, 8));
            l.AddHuman(Human.WeaponType.Pistol, new Vector3(0, 0, 0), 90f);
        });
        PrefManager prefs = PrefManager.getInstance();
        // purchasedItems holds id:count pairs; with two owned, using one through the popup leaves
        // invincible1:1 and gives both zombies an FX_Invincizombie child.
        prefs.purchasedItems = "invincible1:2";
        Click(level.invulnerableButton);
        Assert.True(PauseMenu.isPaused);
        Assert.Equal("KEY_INGAME_INVINCIZOMBIE", LabelText("PopupBody"));
        Assert.True(GameObject.Find("PopupCancel") != null);

        Click("PopupOkButton");
        Assert.False(PauseMenu.isPaused);
        Assert.Equal("invincible1:1", prefs.purchasedItems);
        Assert.NotNull(_zombie.transform.Find("FX_Invincizombie"));
        Assert.NotNull(second.transform.Find("FX_Invincizombie"));

        Human human = level.humanContainer.GetComponentInChildren<Human>();
        // The pistol human may fire until three or fewer rounds remain, and the nearer zombie must
        // still exist.
        Assert.True(EngineHost.StepUntil(() => human.ammoCount <= 3, 300));
        Assert.True(_zombie != null);

        // A second press while protection is on shows an info popup without Cancel and spends
        // nothing.
        Click(level.invulnerableButton);
        Assert.Equal("KEY_ABOUT_INVINCIZOMBIE", LabelText("PopupBody"));
        Assert.True(GameObject.Find("PopupCancel") == null);
        Click("PopupOkButton");
        Assert.False(PauseMenu.isPaused);
        Assert.Equal("invincible1:1", prefs.purchasedItems);

        // Restarting the level must bring the remaining invulnerable time back to 0.
        StartScene("Level01");
        Assert.Equal(0f, SceneManager.getSceneManager().inventoryManager.invulnerableTime);
    }

    [Fact]
    public void TheScoreCountsHumansBrainsAndSurvivorsAndKeepsTheHighScore()
    {
        GameObject human = null;
        // withBrain is captured by the build callback, so clearing it before the replay builds the
        // second run without the bait brain.
        bool withBrain = true;
        Level level = LoadLevel(l =>
        {
            _zombie = l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 0));
            l.AddZombie(prefabs.creeper, new Vector3(-8, 0, 8));
            human = l.AddHuman(Human.WeaponType.Unarmed, new Vector3(6, 0, 0));
            if (withBrain) l.AddBaitBrain(new Vector3(-1, 0, 0));
        });
        Scenes.Drag(_zombie, human.transform.position);
        Assert.True(EngineHost.StepUntil(() => PauseMenu.isPaused, 600));
        zombieApocalypse scores = GameObject.Find("zombie_apocalypse").GetComponent<zombieApocalypse>();

        Assert.Equal(1, level.sceneManager.awardedBaitBrains);
        // First run: (500 + 1000) * (1 + 2) = 4500, three brains earned and a new high score; the
        // replay without the brain scores 1500, shows no badge and keeps 4500.
        Assert.Equal((500 + 1000) * (1 + 2), scores.getLevelScore());
        Assert.Equal("4500", LabelText("Pause_score_label"));
        Assert.Equal(3, scores.getBrainsEarned());
        Assert.True(GameObject.Find("Pause_highscore_badge") != null);
        Assert.Equal(4500, scores.getHighScore(Application.loadedLevel));
        Assert.Equal(3, scores.getHighScoreBrainsEarned(Application.loadedLevel));

        // Replayed with a worse score: the high score stays and no badge shows.
        withBrain = false;
        // LevelsStarted rising past its value before the click shows the replayed level has
        // loaded.
        int started = LevelsStarted;
        Click("Pause_button_replay");
        Assert.True(EngineHost.StepUntil(() => LevelsStarted > started, 120));
        Scenes.Drag(_zombie, human.transform.position);
        Assert.True(EngineHost.StepUntil(() => PauseMenu.isPaused, 600));
        Assert.Equal("1500", LabelText("Pause_score_label"));
        Assert.True(GameObject.Find("Pause_highscore_badge") == null);
        Assert.Equal(4500, scores.getHighScore(Application.loadedLevel));

        // With numHumansDefeated set to 0, getBrainsEarned yields 0 whatever else was collected.
        scores.numHumansDefeated = 0;
        Assert.Equal(0, scores.getBrainsEarned());
    }
}
