/*
 * Turns the object toward random headings around an anchor direction. While enabled, a coroutine
 * picks a new target after each random delay, and Update rotates toward it at the human turn rate.
 * Other code can move the sweep by setting anchorForward.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Put me on the parent of an anchored gameobject and I'll scan!
/// </summary>
public class Scanner : MonoBehaviour
{
	public Vector3 anchorForward { get; set; }
	Vector3 desiredForward;

	void OnDisable()
	{
		// Stopping by name works because the coroutine is started by name.
		StopCoroutine( "DoScan" );
	}
	
	void OnEnable()
	{
		anchorForward = transform.forward;
		StartCoroutine( "DoScan" );
	}
	
	float rotSpeed;
	void Start()
	{
		rotSpeed = Mathf.Deg2Rad * TweakableData.getTweakableData().humanTurnRateDPS;
	}
	
	/// <summary>
	/// Coroutine that executes periodic scans.
	/// </summary>
	IEnumerator DoScan()
	{
		HumanScanningTweaks tweakables = TweakableData.getTweakableData().humanScanningTweaks;
		while( true )
		{
			float randomDelay = Random.Range( tweakables.minDelayBetweenScans, tweakables.maxDelayBetweenScans );
			yield return new WaitForSeconds( randomDelay );
			
			float randomTurn = Random.Range( 0.0f, tweakables.maxTurnFromAnchor );
			// The sign flips half the time, so a max turn of 30 gives targets from -30 to +30
			// degrees around the anchor.
			if ( Random.value > 0.5f ) { randomTurn *= -1.0f; }
			desiredForward = Quaternion.AngleAxis( randomTurn, Vector3.up ) * anchorForward;
		}
	}
	
	void Update()
	{
		if ( ( transform.forward - desiredForward ).magnitude > 0.1f )
		{
			gameObject.transform.forward =
				Vector3.RotateTowards( gameObject.transform.forward,
							desiredForward,
							Time.deltaTime * rotSpeed,
							0.0f );
		}
	}
}
