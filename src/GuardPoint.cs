/*
 * Holds a guard's settings for this point: sweep angles, the delay range between sweeps, the sweep
 * count before leaving and the exit paths; in the editor it draws each sweep direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class GuardPoint : MonoBehaviour
{
	public float[] sweepDirections;
	public float minSweepDelay = 2.0f;
	public float maxSweepDelay = 5.0f;
	
	// Exit condition: # sweeps or can be seen
	public int sweepsBeforeExit = 3;
	public List<NetworkedPath> exitPaths;
	
	void OnDrawGizmos()
	{
		Gizmos.DrawIcon( transform.position, "shield.png" );
	
		Gizmos.color = Color.magenta;
		foreach( float sweepDirection in sweepDirections )
		{
			// Each ray is 5 units long and turned from the point's forward, so an angle of 90
			// points it to the right.
			Gizmos.DrawRay( transform.position,
				5.0f * ( Quaternion.AngleAxis( sweepDirection, Vector3.up ) * transform.forward ) );
		}
	}
}
