/*
 * Detaches a debris piece on start, flings it upward with random spin, and destroys it after
 * delayBeforeDestroy seconds when positive.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(Rigidbody))]
public class Debris : MonoBehaviour
{
    public float delayBeforeDestroy;
    
    // Use this for initialization
    void Start()
    {
        transform.parent = null;
        rigidbody.velocity = Random.insideUnitSphere + Vector3.up * 5.0f;
        rigidbody.angularVelocity = Random.onUnitSphere * 15.0f;
        if (delayBeforeDestroy > 0)
        {
            Object.Destroy(gameObject, delayBeforeDestroy);
        }
    }
}
