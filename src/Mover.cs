using UnityEngine;

// Abstract class for things that need to move along a path
// See ProximityMover.cs and VelocityMover.cs for details

public abstract class Mover : MonoBehaviour {

	protected bool hasDestination = false;
	
	protected Vector3 destination;
	
	public float moveSpeed { get; set; }
	
	public abstract float distToDestination { get; }
	
	public float timeToDestination {
		// Gives infinity, or NaN at zero distance, while moveSpeed is zero, since float division
		// does not throw.
		get { return this.distToDestination / this.moveSpeed; }
	}
	
	// Sets new destination position
	public virtual void SetDestination(Vector3 newDest) {
		this.destination = newDest;
		this.hasDestination = true;
	}
}
