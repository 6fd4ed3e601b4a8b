/*
 * Outside the editor, spawns the prefab when this object is destroyed, at the named child if a
 * name is set and otherwise at the object itself, keeping its rotation.
 */
using UnityEngine;
using System;

public class SpawnPrefabOnDestroy : MonoBehaviour
{
	public GameObject prefabToSpawn;
	public string nodeToSpawnOn;

	void OnDestroy()
	{
		if ( Application.isEditor )
		{
			return;
		}

		if ( nodeToSpawnOn != String.Empty )
		{
			GameObject.Instantiate( prefabToSpawn,
				transform.FindChild( nodeToSpawnOn ).position,
				transform.rotation );
		} else {
			GameObject.Instantiate( prefabToSpawn,
				transform.position,
				transform.rotation );
		}
	}
}
