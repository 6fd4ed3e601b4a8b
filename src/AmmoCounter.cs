/*
 * Shows a row of bullet icons that follows a character's eyes on screen and counts down shots.
 * ShowAmmoCounter builds one from a prefab chosen by magazine size and splits the character's ammo
 * into extra clips and bullets shown; Fire and Reload then update that split and play icon
 * animations. Each of them sets timeLastUpdated, and Update destroys the counter once
 * delayBeforeDestroy has passed after it.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(AnimationManager))]
public class AmmoCounter : MonoBehaviour
{
    public float delayBeforeDestroy;

    private GameObject ammoHolder;
    private List<GameObject> bulletObjs = new List<GameObject>();
    private int maxAmmoCount;
    private int bulletsToDisplay;
    private int multiplier;
    private GameObject multiplierObj;
    /// <summary>
    /// Infinity keeps Update from destroying the counter until a caller sets a real time.
    /// </summary>
    private float timeLastUpdated = Mathf.Infinity;

    private void Awake()
    {
        // Children with an Animation become bullet icons in child order; a child with a GUIText
        // shows the extra-clip count.
        foreach (Transform child in transform)
        {
            GameObject childObj = child.gameObject;
            if (childObj.animation) bulletObjs.Add(childObj);
            if (childObj.guiText) multiplierObj = childObj;
        }
        maxAmmoCount = bulletObjs.Count;
    }

    private void Update()
    {
        Vector3 holderPos = Camera.main.WorldToScreenPoint(ammoHolder.transform.FindChild("eyes").position);
        // Pixels divided by screen size give the 0 to 1 coordinates GUI elements use, raised by
        // 0.05 to sit above the eyes.
        transform.position = new Vector3(holderPos.x / Screen.width, 0.05f + holderPos.y / Screen.height, 0);

        if (Time.time > timeLastUpdated + delayBeforeDestroy)
        {
            Destroy(gameObject);
        }
    }

    public static GameObject ShowAmmoCounter(Human h, int maxAmmo)
    {
        GameObject counterObj;
        switch (maxAmmo)
        {
            case 2:
                counterObj = (GameObject) Instantiate(PrefabManager.getPrefabManager().guiAmmoCounter2);
                break;
            case 6:
                counterObj = (GameObject) Instantiate(PrefabManager.getPrefabManager().guiAmmoCounter6);
                break;
            case 12:
            case 20:
                counterObj = (GameObject) Instantiate(PrefabManager.getPrefabManager().guiAmmoCounter4x);
                break;
            // Any other size logs an error and returns null, so the caller gets no counter.
            default:
                DevConsole.LogError("Ammo Counter not defined for this max ammo value");
                return null;
        }
        
        AmmoCounter newAmmoCounter = counterObj.GetComponent<AmmoCounter>();
        newAmmoCounter.ammoHolder = h.gameObject;
        // Full clips beyond the shown one: with 4 icons and 10 ammo, ceil(2.5) - 1 = 2, and the
        // next line shows 10 - 8 = 2 bullets.
        newAmmoCounter.multiplier = Mathf.CeilToInt((float) h.ammoCount / newAmmoCounter.maxAmmoCount) - 1;
        newAmmoCounter.bulletsToDisplay = h.ammoCount - newAmmoCounter.multiplier * newAmmoCounter.maxAmmoCount;
        // Places the counter over the character at once instead of waiting for its first frame.
        newAmmoCounter.Update();

        if (newAmmoCounter.multiplierObj)
        {
            if (newAmmoCounter.multiplier > 0)
                newAmmoCounter.multiplierObj.guiText.text = newAmmoCounter.multiplier.ToString();
            else
                newAmmoCounter.multiplierObj.guiText.text = string.Empty;
        }

        for (int i = 0; i < newAmmoCounter.maxAmmoCount; i++)
        {
            if (i < newAmmoCounter.bulletsToDisplay)
            {
                newAmmoCounter.bulletObjs[i].guiTexture.color = Color.gray;
            }
        }

        newAmmoCounter.timeLastUpdated = Time.time; 

        return counterObj;
    }

    public void Fire()
    {
        // Icons are indexed from 0, so after the decrement this is the index of the spent bullet
        // used below.
        bulletsToDisplay -= 1;

        if (multiplierObj && bulletsToDisplay == 0)
        {
            multiplier -= 1;
            multiplierObj.guiText.text = multiplier > 0 ? multiplier.ToString() : string.Empty;

            // While a further clip is left, the row is refilled and every icon plays its show
            // animation.
            if (multiplier > -1)
            {
                bulletsToDisplay = maxAmmoCount;
                foreach (GameObject bullet in bulletObjs)
                {
                    bullet.animation.Play("UI_reload_show");
                    bullet.animation["UI_reload_show"].speed = 1;
                }
            }
            timeLastUpdated = Time.time;
        }
        else
        {
            Animation anim = bulletObjs[bulletsToDisplay].animation;
            anim.Play();
            AnimationState bulletFireState = anim["UI_reload_bullet"];
            // Starting at the end with speed -1 runs the clip backwards, and the counter stays
            // alive until it finishes.
            bulletFireState.normalizedTime = 1.0f;
            bulletFireState.speed = -1;
            timeLastUpdated = Time.time + bulletFireState.length;
        }
    }

    public void Reload(int newCount)
    {
        multiplier = Mathf.CeilToInt((float) newCount / maxAmmoCount) - 1;
        if (multiplierObj)
        {
            multiplierObj.guiText.text = multiplier > 0 ? multiplier.ToString() : string.Empty;
        }

        bulletsToDisplay = newCount - multiplier * maxAmmoCount;

        GetComponent<AnimationManager>().SetAnimSpeed(1);
        animation.Play();
        // Each pass overwrites the time, so the last state's length decides when the counter
        // expires.
        foreach (AnimationState bulletState in animation)
        {
            timeLastUpdated = Time.time + bulletState.length;
        }
    }
}
