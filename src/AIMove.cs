/*
 * Steers a Rigidbody toward a destination point and feeds speed and direction values to an
 * Animator. SetDestination stores the point. FixedUpdate calls Move while more than 0.2 units
 * away, and calls Stop once inside that range if the body is still moving. Update handles debug
 * drawing, stuck detection and animator syncing. Stop moves the destination onto the current
 * position, so movement stays idle until a new point is set.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(Rigidbody))]
public class AIMove : MonoBehaviour 
{
	// Private
	private Transform myTransform;
	private Rigidbody myRigidbody;
	private Animator myAnimator;

	// General
	private Vector3 myDestination = Vector3.zero;

	// Debug
	[SerializeField] private bool debug = false;
	/// <summary>
	/// Counts consecutive frames in which the body reports velocity but has shifted less than 0.1
	/// on x and z. Any frame that fails this check resets it.
	/// </summary>
	private int stuckCount = 0;
	private GameObject showClickGO;

	// Parameters
	[SerializeField] private float maxSpeed = 8f;
	[SerializeField] private float force = 8f;
	[SerializeField] private float turnScale = 1f;
	public float scale = 1f;
	private float transformSpeed;
	/// <summary>
	/// Because the check post-increments, Stop fires when the count was already 121, which is the
	/// 122nd consecutive stuck frame.
	/// </summary>
	private int stuckFrames = 120;
	private Vector3 lastPosition = Vector3.zero;

	public Vector3 destination { get{ return myDestination; } }
	public float speed { get; protected set; }
	public float direction { get; protected set; }
	public float velocity 
	{
		get
		{
			if(myRigidbody == null) return 0f;
			return myRigidbody.velocity.magnitude;
		}
	}

	/// <summary>
	/// Velocity above 0.1 counts as moving. Both stuck detection and the in-range Stop in
	/// FixedUpdate depend on this threshold.
	/// </summary>
	public bool isMoving { get{ return velocity > 0.1f ? true : false; } }



	private void Awake() 
	{
		myTransform = transform;
		myRigidbody = rigidbody;
		myAnimator = GetComponent<Animator>();

		// Set defaults
		myDestination = myTransform.position;
		lastPosition = myTransform.position;
		transformSpeed = 0f;
	}

	private void Update() 
	{
		// Debugging
		if(debug && myDestination != myTransform.position)
		{
			Debug.DrawLine(transform.position + new Vector3(0, 1, 0), myDestination, Color.green);
			Debug.Log("Distance: " + Vector3.Distance(myTransform.position, myDestination).ToString("N1") + 
			          " Angle: " + (Vector3.Angle(myDestination - myTransform.position, myTransform.forward).ToString("N1")) +
			          " Speed: " + speed.ToString("N1") + " Velocity: " +velocity.ToString("N1") + " Direction: " + direction.ToString("N1")
			);

			// Draw gizmo
			if(showClickGO == null)
			{
				showClickGO = GameObject.CreatePrimitive(PrimitiveType.Cube);
				Destroy(showClickGO.GetComponent<Collider>());
				showClickGO.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
				showClickGO.renderer.material.color = Color.yellow;
			}
			showClickGO.transform.position = myDestination;
		}

		// Detect stuck
		if(IsClosePoint(lastPosition) && isMoving)
		{
			if(stuckCount++ > stuckFrames)
			{
				if(debug) Debug.Log("Stuck! Count: " + stuckCount + " current: " + myTransform.position + " last: " + lastPosition);
				Stop();
				stuckCount = 0;
			}
		}
		else stuckCount = 0;
		lastPosition = myTransform.position;


		// Sync animation
		if(myAnimator != null) SyncAnimator();
	}


	private void FixedUpdate() 
	{
		// Kinematic bodies skip both steering and the forced vertical velocity below.
		if(myRigidbody.isKinematic) return;

		// Charge the path when destination changes
		if(Vector3.Distance(myTransform.position, myDestination) > 0.2f) 
		{
			if(myDestination != transform.position) Move();
		}
		else if(isMoving) 
		{
			Stop();
		}

		// Pins vertical velocity to -10 on every physics step, pressing the body down. It also
		// overrides the y that Move just wrote.
		myRigidbody.velocity = new Vector3(myRigidbody.velocity.x, -10, myRigidbody.velocity.z);
	}

	// Moves the vehicle
	private void Move() 
	{
		Vector3 dest = myDestination;
		// dest is copied before the flattening, so the angle and distance below still include
		// height on this call. Later calls see the already flattened destination.
		myDestination.y = myTransform.position.y;

		float angle = Vector3.Angle(dest - myTransform.position, myTransform.forward);
		float distance = Vector3.Distance(myTransform.position, dest);

		// Rotate before moving
		if(angle > 45 && distance > 0.5f)
		{
			if(debug) Debug.Log("Move(): Rotate only", gameObject);
			Rotate(myDestination);
			return;
		}

		// Rotate a smaller amount while moving
		if(angle > 2) Rotate(myDestination);

		// Engine revving
		direction = Mathf.Lerp(direction, 0f, 5.0f * Time.deltaTime);

		// Engine stops -> start slow then speed up
		float transformTarget = Mathf.Clamp(distance/2 - myRigidbody.velocity.magnitude, 0f, 1f);
		// The target is half the remaining distance minus the current speed, clamped to 0..1. For
		// example, distance 4 and speed 1 give 1, while distance 1 and speed 0.3 give 0.2.
		transformSpeed = Mathf.Lerp(transformSpeed, transformTarget, 2.0f * Time.deltaTime);

		// Send force
		Vector3 force = Vector3.ClampMagnitude((transformSpeed * transform.forward).normalized * this.force * scale, maxSpeed);
		if(!myRigidbody.isKinematic)
		{
			// The vector is clamped to maxSpeed, then multiplied by 1.5. With force 8, scale 1 and
			// maxSpeed 8, the velocity is 12 and speed becomes 1.
			myRigidbody.velocity = force * 1.5f;
			speed = Mathf.Clamp(force.magnitude / maxSpeed, 0f, 1f);
		}
	}


	// Set the current destination
	public void SetDestination(Vector3 point) 
	{
		myDestination = point;
	}


	// Remove all velocity from the vehicle (extra braking)
	public void Retard() 
	{
		if(debug) Debug.Log("Retard()");
		if(!myRigidbody.isKinematic) 
		{
			// Unlike Stop, this keeps the destination, so the next FixedUpdate resumes moving
			// toward it.
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}
		speed = 0;
		direction = 0;
	}


	public void Stop() 
	{
		if(debug) Debug.Log("Stop", gameObject);
		// Setting the destination here keeps FixedUpdate's 0.2 distance check satisfied, so Move
		// is not called again.
		myDestination = myTransform.position;
		if(!myRigidbody.isKinematic) 
		{
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}
		speed = 0;
		direction = 0;

		if(myAnimator != null) 
		{
			myAnimator.SetFloat("speed", speed);
			myAnimator.SetFloat("direction", direction);
		}
	}


	public void Rotate(Vector3 point) 
	{
		Quaternion orgRotation = myTransform.rotation;
		point.y = myTransform.position.y;
		
		myTransform.LookAt(point);
		// Each call turns 8 * turnScale * deltaTime of the remaining angle. At a 0.02 step with
		// turnScale 1, that is 16 percent.
		myTransform.rotation = Quaternion.Lerp(orgRotation, myTransform.rotation, 8 * turnScale * Time.deltaTime);
		direction = GetDirection(orgRotation, myTransform.rotation);
	}
	
	private float GetDirection(Quaternion rotationA, Quaternion rotationB) 
	{
		// Self rotation
		Vector3 nCross1 = rotationA * Vector3.forward;
		
		// New rotation
		Vector3 nCross2 = rotationB * Vector3.forward;
		float angle1 = Mathf.Atan2(nCross1.x, nCross1.z) * Mathf.Rad2Deg;
		float angle2 = Mathf.Atan2(nCross2.x, nCross2.z) * Mathf.Rad2Deg;
		
		// Headings come from Atan2(x, z) in degrees and are compared by signed shortest
		// difference. A turn of 5 degrees clamps to 1, while 0.4 degrees stays 0.4.
		return Mathf.Clamp(Mathf.DeltaAngle(angle1, angle2), -1f, 1f);
	}

	private void SyncAnimator() 
	{
		// Sync animation
		myAnimator.SetFloat("speed", speed * scale, 0.1f, Time.deltaTime);
		myAnimator.SetFloat("direction", direction, 0.2f, Time.deltaTime);
	}
	
	/// <summary>
	/// Ignores height and tests a 0.1 square on x and z rather than a circle.
	/// </summary>
	private bool IsClosePoint(Vector3 point) 
	{
		if(Mathf.Abs(myTransform.position.x - point.x) < 0.1f) 
		{
			if(Mathf.Abs(myTransform.position.z - point.z) < 0.1f) 
			{
				return true;
			}
		}
		
		return false;
	}
}
