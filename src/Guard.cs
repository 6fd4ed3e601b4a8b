using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PathFollower))]
public class Guard : MonoBehaviour
{
	Vector3 desiredForward;
	float rotSpeed;
	int sweepCount;
	GuardPoint destGuardPoint;
	Task guardTask;
	WrappableInt patrolIndex;
	WrappableInt sweepIndex;
	public GuardPoint[] patrolSequence;
	
	void OnDisable()
	{
		guardTask.Pause();
	}
	
	void OnEnable()
	{
		sweepCount = 0;
		
		// Guards against an out-of-range or empty patrol slot before reading its sweep list.
		if ( patrolSequence.Length > 0 &&
		    patrolIndex.val >= 0 &&
		    patrolIndex.val < patrolSequence.Length &&
		    patrolSequence[patrolIndex.val] != null )
		{
			sweepIndex = new WrappableInt(
				0, 0,							// Start at beginning
				patrolSequence[patrolIndex.val].sweepDirections.Length - 1 );
		}
		
		guardTask.Unpause();
	}
	
	void Awake()
	{
		rotSpeed  = Mathf.Deg2Rad * TweakableData.getTweakableData().humanTurnRateDPS;
		// Built before the length check, so an empty sequence gives an upper bound of -1.
		patrolIndex = new WrappableInt( 0, 0, patrolSequence.Length - 1 );
		// Created before the disable below, so OnDisable can pause it.
		guardTask = new Task( DoGuard(), true );
		
		if ( patrolSequence.Length == 0 )
		{
			enabled = false;
		}
	}
	
	/// <summary>
	/// Called by PathFollower or Walker on path finished.
	/// We are guaranteed to be enabled when we get this and NOT paused.
	/// </summary>
	public virtual void PathFollowerMoveComplete()
	{
		if ( patrolSequence.Length == 0 ) { return; }
		
		// Re-enabling resumes DoGuard, which skips its work while the guard is disabled.
		enabled = true;
		
		// Get back to our guarding loop!
		GetComponent<Walker>().SetDestination(
			patrolSequence[patrolIndex.val].transform.position );
	}
	
	/// <summary>
	/// Coroutine that executes guarding.
	/// </summary>
	IEnumerator DoGuard()
	{
		while( true )
		{
			// Destroyed objects compare equal to null in Unity, so the loop keeps yielding safely
			// after destruction.
			if ( this != null && gameObject != null && enabled == true )
			{
				GuardPoint currentGuardPoint = ( patrolIndex.val < patrolSequence.Length ) ? patrolSequence[patrolIndex.val] : null;
				
				// Drop out if we run out of sequence
				if ( currentGuardPoint != null )
				{
					// Wait for sec
					float randomDelay = Random.Range( currentGuardPoint.minSweepDelay,
					                                 currentGuardPoint.maxSweepDelay );
					yield return new WaitForSeconds( randomDelay );
				} else {
					// An empty slot at the current patrol index ends guarding for good.
					yield break;
				}
				
				// Check sweep counter!
				++sweepCount;
				// A sweepsBeforeExit of zero or less means the guard never leaves this point.
				if ( currentGuardPoint.sweepsBeforeExit > 0 &&
				    sweepCount > currentGuardPoint.sweepsBeforeExit )
				{
					// We should move on to the next guard point
					++patrolIndex.val;
					
					// Find path to the next point! Yikes, but no choice.
					bool exitFound = false;
                    // A shared path may be listed from either end, so it is reversed when the next
                    // point is its start.
                    foreach ( NetworkedPath exitPath in currentGuardPoint.exitPaths )
					{
                        if (exitPath.startPoint == patrolSequence[patrolIndex.val])
						{
                            GetComponent<PathFollower>().SetPath(exitPath.ToReversedArray(), false);
							exitFound = true;
							break;
                        } else if (exitPath.endPoint == patrolSequence[patrolIndex.val]) {
                            GetComponent<PathFollower>().SetPath(exitPath.ToArray(), false);
							exitFound = true;
							break;
						}
					}
					
					if ( !exitFound )
					{
                        DevConsole.LogError("Exit path to next Guard Point (" + patrolSequence[patrolIndex.val].name + ") not found!");
					}
					
					// Guarding stays disabled while the path is walked; PathFollowerMoveComplete
					// enables it again.
					enabled=false;
				} else {
					
					// Look in current guardpoint if we can't leave.
					++sweepIndex.val;
					// sweepIndex was bounded using the previous point's list, so its length must
					// match or the index can fall outside this one.
					float sweepDir = currentGuardPoint.sweepDirections[sweepIndex.val];
					desiredForward = Quaternion.AngleAxis( sweepDir, Vector3.up ) *
						currentGuardPoint.transform.forward;
					
					// Used scanner, wait for condition (forward match) to resume loop.
					if ( this != null && gameObject != null )
					{
						if ( gameObject != null )
						{
							Scanner s = GetComponent<Scanner>();
							if ( s != null )
							{
								// When a Scanner exists it does the turning, and this only moves
								// its anchor.
								s.anchorForward = desiredForward;
							}
						}
						
						// Waits until the facing is within 0.1 of the target before the next delay
						// starts.
						while ( this != null && gameObject != null &&
						       transform != null &&
						       ( transform.forward - desiredForward ).magnitude > 0.1f )
						{
							yield return null;
						}
					}
				}
			}
			
			yield return null;
		}
	}
	
	void Update()
	{                          
		if ( PauseMenu.isPaused ) { return; }
		
		// Yields to the Scanner so that two components do not both rotate the transform.
		Scanner s = GetComponent<Scanner>();
		if ( s != null )
		{
			// Don't overlap with Scanner
			return;
		}
		
		if ( ( transform.forward - desiredForward ).magnitude > 0.1f )
		{
			transform.forward =
				Vector3.RotateTowards( transform.forward,
				                      desiredForward,
				                      Time.deltaTime * rotSpeed,
				                      0.0f );
		}
	}
}
