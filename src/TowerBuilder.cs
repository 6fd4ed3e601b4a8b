/*
 * Makes an unarmed human that walks a path toward a tower site, marked by a ghost prefab at the
 * path's last node. Reaching the end destroys the builder, and OnDestroy then places a Pistol
 * tower there under the HumanContainer. Being destroyed any other way, such as by Kill, leaves
 * destReached false, so no tower appears. Touching an existing Tower instead upgrades it, swapping
 * it for a clone with the next weapon and using up the builder.
 */
using System;
using UnityEngine;

public class TowerBuilder : Human {

    private GameObject towerGhost;  // So we can delete it if the tower
                                        // builder is killed.
    private Vector3 destination;

    /// <summary>
    /// Set only by PathFollowerMoveComplete; OnDestroy builds a tower only when it is true.
    /// </summary>
    private bool destReached;

    void Awake() {
        // Set in Awake so Human.Start sees Unarmed: no vision cone is set up and AttemptToShoot
        // never fires.
        weapon = Human.WeaponType.Unarmed;
    }

    void OnDestroy () {
        if (destReached) {
            GameObject newTower =
                    Instantiate(PrefabManager.getPrefabManager().towerPrefab,
                                destination,
                                transform.rotation) as
                                GameObject;
            newTower.GetComponent<Human>().weapon = Human.WeaponType.Pistol;
            //add new tower to proper spot
            GameObject hContainer =
                GameObject.FindGameObjectWithTag("HumanContainer");
            newTower.transform.parent = hContainer.transform;
        }
        Destroy(towerGhost);
    }

    public override void SetPath(Path newPath) {
        // The last node of the path is the tower site.
        destination = newPath.nodes.ToArray()[newPath.nodes.ToArray().Length -
                                              1];
        //display the ghost
        towerGhost = Instantiate(PrefabManager.getPrefabManager().
                                               towerGhostPrefab,
                                 destination,
                                 transform.rotation) as
                                 GameObject;
        base.SetPath(newPath);
    }

    public override void PathFollowerMoveComplete () {
        destReached = true;
        Destroy(gameObject);
    }

    /// <summary>
    /// Called when this builder's character controller bumps a collider; only objects tagged Tower
    /// react. The upgrade chain matches the spawner's, except that AutomaticShotgun also moves on
    /// to AutomaticRifle here.
    /// </summary>
    public virtual void OnControllerColliderHit(ControllerColliderHit collision) {
        Collider other = collision.collider;
        Human.WeaponType newType = Human.WeaponType.Pistol;
        if (other.gameObject.CompareTag("Tower")) {
            switch (other.gameObject.GetComponent<Human>().weapon)
            {
                case Human.WeaponType.Pistol:
                    if (UnityEngine.Random.value > 0.3)
                    {
                        newType = Human.WeaponType.SemiAutomatic;
                    }
                    else
                    {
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
                // Towers already at SniperRifle or AutomaticRifle are left as they are, and the
                // builder is simply removed.
                case Human.WeaponType.SniperRifle:
                    Destroy(this.gameObject);
                    return;
                case Human.WeaponType.AutomaticRifle:
                    Destroy(this.gameObject);
                    return;
            }
            // The clone replaces the touched tower and reads its new weapon in its own Start.
            // Destroying the builder runs OnDestroy, which only clears the ghost because
            // destReached is false.
            GameObject tower = Instantiate(other.gameObject) as GameObject;
            tower.GetComponent<Human>().weapon = newType;
            //add new tower to proper spot
            GameObject hContainer =
                GameObject.FindGameObjectWithTag("HumanContainer");
            tower.transform.parent = hContainer.transform;
            Destroy(other.gameObject);
            Destroy(this.gameObject);
        }
    }
}
