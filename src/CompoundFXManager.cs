/*
 * Destroys this effect container, when destroyWhenChildrenDestroy is set, in the first Update
 * after its last child is gone; Start logs children lacking an autodestructing ParticleAnimator,
 * as such a child would keep the container alive.
 */
using UnityEngine;

public class CompoundFXManager : MonoBehaviour {

    public bool destroyWhenChildrenDestroy;


    void Start()
    {
        if (destroyWhenChildrenDestroy)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                ParticleAnimator PA = transform.GetChild(i).GetComponent<ParticleAnimator>();
                if (!PA || !PA.autodestruct)
                {
                    DevConsole.LogError("Child FX not set to Autodestruct: " + transform.GetChild(i).gameObject.name);
                }
            }
        }
    }

    void Update()
    {
        if (destroyWhenChildrenDestroy && transform.childCount == 0)
            Destroy(gameObject);
    }
}
