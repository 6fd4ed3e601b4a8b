/*
 * Component that only stores an objectOnPath reference.
 */
using UnityEngine;

public class DestinationObject : MonoBehaviour
{
    public GameObject objectOnPath;
}
