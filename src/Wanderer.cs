/*
 * Makes the walker roam. While enabled, a coroutine waits a random delay, picks a random point
 * within the wander radius of the start position or the current position, and hands it to Walker
 * unless it lies near the screen edge. On arrival, it passes a WanderComplete message on.
 */
using UnityEngine;
using System.Collections;

public class Wanderer : MonoBehaviour
{
	Vector3 startPos;

	void OnDisable()
	{
		StopCoroutine( "DoWander" );
	}
	
	void OnEnable()
	{
		// The start position is taken again on each enable, so the wander area moves to wherever
		// the object was re-enabled.
		startPos = transform.position;
		StartCoroutine( "DoWander" );
	}
	
	IEnumerator DoWander()
	{
		HumanWanderingTweaks tweakables = TweakableData.getTweakableData().wanderingTweaks;
		while( true )
		{
			float randomDelay = Random.Range(
				tweakables.minDelayBetweenWanders, tweakables.maxDelayBetweenWanders );
			yield return new WaitForSeconds( randomDelay );
			var randomPoint = Random.insideUnitCircle;
			Vector3 destination = tweakables.wanderRadius *
				new Vector3( randomPoint.x, 0, randomPoint.y );
			if ( tweakables.anchorToStartPosition )
			{
				destination += startPos;
			}
			else
			{
				destination += transform.position;
			}

			// Don't wander if we're out of sight!
			Vector3 viewPos = Camera.main.WorldToViewportPoint( destination );
			const float onScreenMargin = 0.05f;
			// Viewport coordinates run from 0 to 1, so with the 0.05 margin a point at x = 0.97 is
			// skipped and the loop waits a new delay.
			if ( viewPos.x < onScreenMargin || viewPos.x > 1.0f - onScreenMargin ||
			    viewPos.y < onScreenMargin || viewPos.y > 1.0f - onScreenMargin )
			{
				continue;
			}
			
			GetComponent<Walker>().SetDestination( destination );
		}
	}

	public void WalkerMoveComplete()
	{
		if ( enabled )
		{
			// We want to resume another wander periodically, but even
			// if we don't wander again, continue on.
			SendMessage( "WanderComplete", SendMessageOptions.DontRequireReceiver );
		}
	}
}
