using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class Walker : Mover
{
	private GameObject animator;
	float currSpeed;
	float rotSpeed = 360.0f;

	public bool lookDownPath { get; set; }

	public override float distToDestination
	{
		get { return VectorXZ.Distance( transform.position, destination ); }
	}

	public override void SetDestination( Vector3 newDest )
	{
		// Destinations outside the camera viewport (0..1 on both axes) are silently dropped, and
		// any current destination and speed are kept.
		Vector3 screenPoint = Camera.main.WorldToViewportPoint( newDest );
		if ( screenPoint.x < 0.0f || screenPoint.x > 1.0f ||
		    screenPoint.y < 0.0f || screenPoint.y > 1.0f )
		{
			return;
		}
	
		base.SetDestination( newDest );
		// Speed is reset on every new destination because Update may have raised it to cover the
		// last step.
		currSpeed = moveSpeed;

		if ( animator )
		{
			// Fire off our walk
			animator.GetComponent<Animation>().CrossFade( "walk" );
		}
	}
	
	void OnEnable()
	{
		if ( animator )
		{
			// Queued rather than immediate, so any clip already playing finishes before walk or
			// idle starts.
			animator.GetComponent<Animation>().CrossFadeQueued( hasDestination ? "walk" : "idle" );
		}
	}

	public void Bonk()
	{
		if ( animator )
		{
			animator.GetComponent<Animation>().CrossFade( "bonk" );
		}
	}

	void Awake()
	{
		// Revert speed to something sane.
		moveSpeed = 1.0f;

		// Enable/disable reorienting to destination!
		lookDownPath = true;

		animator = GameObjectUtil.FindChildWithTag( gameObject, "AnimatedModel" );
	}

	void Update()
	{
		if ( PauseMenu.isPaused ) { return; }
		
		if ( !hasDestination )
		{
			return;
		}
		
		// Move or stop based on time to destination
		if ( timeToDestination < Time.deltaTime )
		{
			// If time to dest is less than a frame, just do some fake
			// velocity to get us there.
			currSpeed = distToDestination / Time.deltaTime;
			hasDestination = false;
			if ( animator ) { animator.GetComponent<Animation>().CrossFade("idle"); }
			// Sent after hasDestination is cleared, so a receiver may set a new destination in
			// this same frame.
			SendMessage( "WalkerMoveComplete" );
		}

		// Calculate actual motion
		Vector3 movement = VectorXZ.VectorTo( transform.position, destination ).normalized * currSpeed;
		
		Ray lookRay = new Ray(
			transform.FindChild( "eyes" ).position,
			0.25f * movement );
		const float lookLength = 1.0f;
		
		RaycastHit lookHit = new RaycastHit();
		if ( Physics.Raycast( lookRay,
				out lookHit, lookLength,
				1 << gameObject.layer ) )
		{
		}

		// Rotate if we're not warping around (because of a path)
		if ( lookDownPath )
		{
			// The turn rate is in degrees per second and RotateTowards takes radians, so 360 gives
			// one full turn per second.
			transform.forward = Vector3.RotateTowards( transform.forward,
				movement,
				Time.deltaTime * rotSpeed * Mathf.Deg2Rad,
				0.0f );
		}

		// Move the controller
		GetComponent<CharacterController>().SimpleMove( movement );
	}

	void OnControllerColliderHit( ControllerColliderHit hit )
	{
		Rigidbody body = hit.collider.attachedRigidbody;

		//dont want to move kinematic objects
		if ( body == null || body.isKinematic )
			return;

		Vector3 dir = VectorXZ.VectorTo(
			transform.position,
			hit.transform.position ).normalized;

		// Pushes the body horizontally away from the walker at a fixed speed of 5, ignoring the
		// walker's own speed.
		body.velocity = dir * 5f;
		body.angularVelocity = Random.onUnitSphere * 7f;
	}
}
