/*
 * Spawns humans at the base in the PurchaseAndDeploy deployment mode and removes itself in any
 * other mode. Every 4 to 8 seconds it places a human prefab under the HumanContainer. With about a
 * 40 percent chance it turns that human into a TowerBuilder on a random tower path. Otherwise the
 * human gets a random patrol path and may have its weapon upgraded in steps.
 */
using System;
using System.Collections;
using UnityEngine;

public class RTDHumanSpawner : MonoBehaviour {
    Transform baseLocation;

    void Start () {
        if (TweakableData.getTweakableData().zombieDeployment !=
                            TweakableData.ZombieDeploymentType.
                                          PurchaseAndDeploy) {
            Destroy(this);
            return;
        }

        // The coroutine waits before its first spawn, so baseLocation, set just below, is ready
        // before it is used.
        StartCoroutine("SpawnHuman");

        baseLocation = GameObject.FindGameObjectWithTag("Floor-Base").
                                  transform;
    }

    IEnumerator SpawnHuman () {
        SceneManager sm = GetComponent<SceneManager>();
        while (true) {
            float randomDelay = UnityEngine.Random.Range(4f, 8f);
            yield return new WaitForSeconds(randomDelay);
            GameObject newHuman = 
                Instantiate(PrefabManager.getPrefabManager().humanPrefab,
                            baseLocation.position,
                            baseLocation.rotation) as
                            GameObject;
            GameObject hContainer =
                GameObject.FindGameObjectWithTag("HumanContainer");
            newHuman.transform.parent = hContainer.transform;
            Path newPath;
            if (UnityEngine.Random.value > 0.6f)
            {
                newPath = sm.towerPaths[UnityEngine.Random.
                                        Range(0, sm.towerPaths.Length)];
                // The Human component is replaced by TowerBuilder, a Human subtype; the Walker,
                // PathFollower and Guard components stay on the object, and TowerBuilder's Awake
                // makes the builder unarmed.
                Destroy(newHuman.GetComponent<Human>());
                newHuman.AddComponent<TowerBuilder>();
                newHuman.GetComponent<TowerBuilder>().SetPath(newPath);
            }
            else
            {
                newPath = sm.patrolPaths[UnityEngine.Random.
                                         Range(0, sm.
                                                    patrolPaths.Length)];
                newHuman.GetComponent<Human>().SetPath(newPath);

                // Upgrades continue while the weapon sits before AutomaticRifle in the enum, each
                // step going ahead on a roll above 0.5. Pistol becomes SemiAutomatic (about 70
                // percent) or Rifle; SemiAutomatic leads to Shotgun and then AutomaticShotgun;
                // Rifle leads to Revolver and then SniperRifle. Example: for a Pistol, rolls of
                // 0.8 and then 0.5 give SemiAutomatic, and a next roll of 0.2 stops there.
                while(newHuman.GetComponent<Human>().weapon < Human.WeaponType.AutomaticRifle) {
                    if (UnityEngine.Random.value > 0.5f)
                    {
                        Human.WeaponType newType = Human.WeaponType.Pistol;
                        switch (newHuman.GetComponent<Human>().weapon)
                        {
                            case Human.WeaponType.Pistol:
                                if (UnityEngine.Random.value > 0.3f) {
                                    newType = Human.WeaponType.SemiAutomatic;
                                } else {
                                    newType = Human.WeaponType.Rifle;
                                }
                                break;
                            case Human.WeaponType.SemiAutomatic:
                                newType = Human.WeaponType.Shotgun;
                                break;
                            case Human.WeaponType.Shotgun:
                                newType = Human.WeaponType.AutomaticShotgun;
                                break;
                            case Human.WeaponType.Revolver:
                                newType = Human.WeaponType.SniperRifle;
                                break;
                            case Human.WeaponType.Rifle:
                                newType = Human.WeaponType.Revolver;
                                break;
                            case Human.WeaponType.AutomaticShotgun:
                                newType = Human.WeaponType.AutomaticRifle;
                                break;
                            case Human.WeaponType.SniperRifle:
                                break;
                            case Human.WeaponType.AutomaticRifle:
                                break;
                        }
                        // The change lands before the new human's Start, which reads weapon to
                        // choose its settings.
                        newHuman.GetComponent<Human>().weapon = newType;
                    } else {
                        break;
                    }
                }
            }
        }
    }

}
