/*
 * Holds designer-tuned gameplay settings as inspector fields on a prefab. These include enum
 * choices for zombie idle, tap, deployment, herding and eat-human outcomes, tuning groups for each
 * zombie type and weapon, and human turn, awareness, scanning and wandering settings. Code reaches
 * the values through getTweakableData, which reads the component from the scene manager's
 * tweakableDataManager object.
 */
using UnityEngine;

public class TweakableData : MonoBehaviour
{
    /// <summary>
    /// Each enum value is chosen in the inspector; the enums themselves hold no logic.
    /// </summary>
    public enum ZombieIdleBehaviorType
    {
        Nothing,
        AttackNearestHuman,
        MoveStraightAhead,
		Wander
    }

    public enum ZombieTapBehaviorType
    {
        Activate,
        PausePath,
    }

    public enum ZombieDeploymentType
    {
        Preplaced,
        AssignRolesToPreplaced,
        PurchaseAndDeploy
    }

    public enum CreeperHerdingType
    {
        NoHerding,
        FollowHerder,
        FollowActivatedHerder,
        FollowHerderFlag,
        FollowClosestCreeper
    }

	public enum EatHumanResultType
	{
		Nothing,
		DeactivateZombie,
		SpawnCreeper,
		SpawnSameZombieType
	}
	
    // Zombie Specific
    //-----------------------------------------
	public EatHumanResultType eatHumanResult;
	
    public ZombieIdleBehaviorType zombieIdleBehavior;
    public ZombieDeploymentType zombieDeployment;
    public ZombieTapBehaviorType zombieTapBehavior;
    public bool usePlanningPhase;
    public CreeperHerdingType creeperHerding;
    public float gridSpacing;
    public float zombiePauseLength;

	
    public float zombieFinalLungeDistance;

	// Zombie Type Variables
    //-----------------------------------------
    public ZombieTweaks creeperTweaks;
    public ZombieTweaks chunkerTweaks;
    public ZombieTweaks lungerTweaks;
	public ZombieTweaks screamerTweaks;
	public ZombieTweaks hammerTweaks;
	public ZombieTweaks lurkerTweaks;
	public ZombieTweaks herderTweaks;
	public float screamerRadius;

    //Weapon Specific
    //-----------------------------------------
    public WeaponTweaks unarmedTweaks;
    public WeaponTweaks pistolTweaks;
    public WeaponTweaks revolverTweaks;
    public WeaponTweaks semiAutomaticTweaks;
    public WeaponTweaks rifleTweaks;
    public WeaponTweaks shotgunTweaks;
    public WeaponTweaks automaticRifleTweaks;
	public WeaponTweaks sniperRifleTweaks;
	public WeaponTweaks automaticShotgunTweaks;
	
    //Character Specific
    //-----------------------------------------
	public float humanTurnRateDPS;
	public bool showAwarenessRadius;
	public bool ignoreAwarenessRadius;
	
	public HumanScanningTweaks humanScanningTweaks;
	public HumanWanderingTweaks wanderingTweaks;
	
    /// <summary>
    /// The component is looked up on every call rather than cached, so it follows whatever object
    /// the scene manager currently holds.
    /// </summary>
    public static TweakableData getTweakableData()
    {
        return SceneManager.getSceneManager().tweakableDataManager.GetComponent<TweakableData>();
    }

    void Start()
    {
        // Start never runs on an uninstantiated prefab, so reaching this line means a live copy
        // exists; the error is only logged and the component keeps working.
        DevConsole.LogError("TweakableDataManager should NOT be placed in a scene or otherwise instantiated. Modify the variables directly on the TweakableDataManager prefab.");
    }
}
