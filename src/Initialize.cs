/*
 * Creates the StringTable singleton in Awake, ahead of any Start call.
 */
using UnityEngine;

public class Initialize : MonoBehaviour {
    void Awake () {
        StringTable.CreateSingleton();
    }
}
