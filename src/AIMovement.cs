/*
 * Moves a Rigidbody toward a destination or a followed target, steering through a front-first
 * waypoint list and driving an Animator's speed and direction. Update does most of the work. It
 * stops steering while airborne, measures flat distance, eases mySpeed toward a target speed,
 * rotates, and applies force through Move. It also inserts escape waypoints when stuck and pops
 * waypoints within 2 units. PlotPath only holds isPathfinding true for pathRecalcTime seconds,
 * which is what isMoving reports. Move may raycast ahead, and AvoidanceRay inserts a sidestep
 * waypoint at the front of myPath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIMovement : MonoBehaviour 
{
	// Private
	private Transform myTransform;
	private Animator myAnimator;
	private float distanceToTarget;

	// Pathfinding
	[SerializeField] private Transform myTarget;
	[SerializeField] private Vector3 myDestination;
	private float direction;
	private float mySpeed;
	private float angleToNext;
	public bool debug = false;

	// Physics
	private Rigidbody myRigidbody;
	private List<Vector3> myPath;
	private bool isPathfinding = false;
	private Vector3 lastPosition;
	private int stuckCount = 0;
	private float myMass = 1f;
	/// <summary>
	/// Bit mask covering the Default and Terrain layers. Both the ground check and the avoidance
	/// ray use it.
	/// </summary>
	private LayerMask layerMask;

	// Parameters
	public float speedScale = 1f;
	[SerializeField] private float speedAccel = 2f;
	[SerializeField] private float moveForce = 15f;	
	public float stoppingDistance = 1.5f;
	[SerializeField] private float sprintDistance = 5f;
	[SerializeField] private float pathRecalcTime = 1f;
	[SerializeField] private bool avoidance = true;
	private float maxVelocityChange = 8f;

	public float speed { get{ return mySpeed; } }
	public float distance { get{ return distanceToTarget; } }
	public bool isMoving { get{ return isPathfinding; } }
	public Vector3 destination { get{ return myDestination; } }


	private void Start() 
	{
		myTransform = transform;
		myAnimator = GetComponent<Animator>();
		myPath = new List<Vector3>();

		myMass = rigidbody.mass;
		// The per-axis velocity change Move may apply scales with mass. For example, mass 50 gives
		// 5.
		maxVelocityChange = myMass / 10f;

		myDestination = myTransform.position;
		myRigidbody = rigidbody;

		// Setup the layer mask
		layerMask = (1 << LayerMask.NameToLayer("Default")) | (1 << LayerMask.NameToLayer("Terrain"));
	}


	private void Update() 
	{
		// Apply gravity
		if(!IsGrounded()) 
		{
			// While airborne, adds only a downward push of 10 times mass, and returns so no
			// steering or movement happens.
			myRigidbody.AddForce(new Vector3(0, -10 * myMass, 0));
			myAnimator.SetFloat("speed", 0, 0.1f, Time.deltaTime);
			return;
		}

		// Update movement speed
		Vector3 d = myDestination;
		d.y = myTransform.position.y;
		distanceToTarget = Vector3.Distance(myTransform.position, d);
		// With stoppingDistance 1.5, the timer restarts whenever the flat distance exceeds 1.6 and
		// no timer is running.
		if(!isPathfinding && distanceToTarget > stoppingDistance + 0.1f) 
		{
			StartCoroutine(PlotPath());
		}

		float target = speedScale;

		// Check angle to next path and slow down to compensate
		if(myPath.Count > 1) 
		{
			Vector3 diff = myPath[0] - myTransform.position;
			angleToNext = Vector3.Angle(diff, myTransform.forward);
			// Full speedScale requires at least two waypoints and the next one within 30 degrees
			// of facing. Otherwise the target is halved, for example 45 degrees off with
			// speedScale 1 gives 0.5.
			if(Mathf.Abs(angleToNext) < 30) target = speedScale;
			else target = speedScale/2;
		}
		else target = speedScale/2;

		// Move the entity
		if(distanceToTarget > stoppingDistance + sprintDistance)
		{
			mySpeed = Mathf.Lerp(mySpeed, target, Time.deltaTime * speedAccel);
			RotateToDestination();
		}
		else if(distanceToTarget > stoppingDistance)
		{
			mySpeed = Mathf.Lerp(mySpeed, target, Time.deltaTime * speedAccel);
			RotateToDestination();
		}
		else if(myDestination != myTransform.position)
		{
			Vector3 diff = myDestination - myTransform.position;
			float angleToTarget = Vector3.Angle(diff, myTransform.forward);
			// Inside stopping range, turns toward the followed target only when nearly stopped and
			// more than 10 degrees off.
			if(Mathf.Abs(angleToTarget) > 10 && mySpeed < 0.1 && myTarget != null) RotateToTarget();

			mySpeed = Mathf.Lerp(mySpeed, 0, Time.deltaTime * speedAccel * 2);
			// Stops only once speed has decayed below 0.1 and the facing is within 10 degrees of
			// the destination. This angle includes height difference.
			if(distanceToTarget <= stoppingDistance && mySpeed < 0.1 && Mathf.Abs(angleToTarget) < 10) 
			{
				Stop();
			}
		}
		else
		{
			if(mySpeed > 0.1) Stop();
			direction = 0;
			myAnimator.SetFloat("direction", 0);
		}
		// The target already carries speedScale, so speedScale 2 at full target gives the animator
		// 4.
		myAnimator.SetFloat("speed", mySpeed * speedScale);

		// Check for possible stuck detection
		if(isPathfinding && IsCloseToPoint(lastPosition)) 
		{
			stuckCount++;
			// lastPosition stays frozen while stuck, so this measures drift from where the stall
			// began. After 61 frames it inserts a waypoint one unit behind and one to the left.
			if(stuckCount > 60) 
			{
				// Add a temporary path
				stuckCount = 0;
				myPath.Insert(0, myTransform.position + myTransform.forward * -1 - myTransform.right);
			}
		}
		else
		{
			lastPosition = myTransform.position;
			stuckCount = 0;
		}

		// Charge the path when destination changes
		if(distance >= stoppingDistance) Move();

		// Remove path step once reached
		if(myPath.Count > 2)
		{
			if(Vector3.Distance(myTransform.position, myPath[0]) <= 2) myPath.RemoveAt(0);
		}
		else if(myPath.Count > 0 && Vector3.Distance(myTransform.position, myPath[0]) <= 2) myPath.RemoveAt(0);
	}



	private IEnumerator PlotPath() 
	{
		if(isPathfinding) yield break;

		isPathfinding = true;
		// isMoving reports true only during this wait, so it reflects recent distance checks
		// rather than actual velocity.
		yield return new WaitForSeconds(pathRecalcTime);
		isPathfinding = false;
	}


	// Move the entity around
	private void Move() 
	{
		if(mySpeed < -0.1) return;

		Vector3 move = new Vector3(0, 0, mySpeed);
		move = myTransform.TransformDirection(move);
		// Magnitude is mySpeed squared times speedScale times moveForce. For example, 0.5, 1 and
		// 15 give 3.75 forward.
		move *= mySpeed * speedScale * moveForce;

		// Apply a force that attempts to reach our target velocity
		Vector3 vel = rigidbody.velocity;
		Vector3 velChange = (move - vel);
		
		// Clamping
		velChange.x = Mathf.Clamp(velChange.x, -maxVelocityChange, maxVelocityChange);
		velChange.z = Mathf.Clamp(velChange.z, -maxVelocityChange, maxVelocityChange);
		// Vertical change is dropped, so height is left to the gravity force and the body's own
		// physics.
		velChange.y = 0;
		
		// Apply movement force
		myRigidbody.AddForce(velChange, ForceMode.VelocityChange);

		// Apply gravity
		myRigidbody.AddForce(new Vector3(0, -10f * myMass, 0));

		if(myPath.Count > 0) 
		{
			// Flattening the next waypoint to current height keeps later 3D distance checks from
			// failing on height alone.
			myPath[0] = new Vector3(myPath[0].x, myTransform.position.y, myPath[0].z);

			// Pathfinding avoidance
			if(avoidance) PathAvoid();
		}
	}


	private void RotateToDestination() 
	{
		// Make sure we aren't at the current position
		if(IsCloseToPoint(myDestination)) return;

		// Get the current look rotation
		Quaternion orgRotation = myTransform.rotation;
		
		Vector3 target;
		if(myPath.Count > 0) target = new Vector3(myPath[0].x, myTransform.position.y, myPath[0].z);
		else target = new Vector3(myDestination.x, myTransform.position.y, myDestination.z);
		myTransform.LookAt(target);
		
		// Each call covers 5 * deltaTime of the remaining turn, so direction feeds the animator
		// small per-frame deltas.
		Quaternion newRotation = Quaternion.Slerp(orgRotation, myTransform.rotation, 5 * Time.deltaTime);
		myTransform.rotation = newRotation;
		
		SetAnimatorDirection(orgRotation, newRotation);
	}


	public void RotateToTarget() 
	{
		if(myTarget == null) return;

		Quaternion orgRotation = myTransform.rotation;
		
		Vector3 target = new Vector3(myTarget.position.x, myTransform.position.y, myTarget.position.z);
		myTransform.LookAt(target);
		
		Quaternion newRotation = Quaternion.Slerp(orgRotation, myTransform.rotation, 5 * Time.deltaTime);
		myTransform.rotation = newRotation;
		
		SetAnimatorDirection(orgRotation, newRotation);
	}


	private void SetAnimatorDirection(Quaternion orgRot, Quaternion newRot)
	{
		// Animate the direction movement
		float diff = AngleDifference(orgRot, newRot);
		// AngleDifference returns signed degrees in -180..180. Any turn of a degree or more
		// saturates at -1 or 1.
		direction = Mathf.Clamp(diff, -1f, 1f);
		myAnimator.SetFloat("direction", direction, 0.5f, Time.deltaTime);
	}

	private float AngleDifference(Quaternion orgRot, Quaternion newRot)
	{
		// Self rotation
		Vector3 nCross1 = orgRot * Vector3.forward;

		// New rotation
		Vector3 nCross2 = newRot * Vector3.forward;
		float angle1 = Mathf.Atan2(nCross1.x, nCross1.z) * Mathf.Rad2Deg;
		float angle2 = Mathf.Atan2(nCross2.x, nCross2.z) * Mathf.Rad2Deg;

		return Mathf.DeltaAngle(angle1, angle2);
	}

	public void Stop() 
	{
		isPathfinding = false;
		myPath.Clear();
		mySpeed = 0f;
		direction = 0f;
		myAnimator.SetFloat("direction", 0);
		myAnimator.SetFloat("speed", 0);

		if(!myRigidbody.isKinematic) 
		{
			myRigidbody.velocity = Vector3.zero;
			myRigidbody.angularVelocity = Vector3.zero;
		}

		// Resetting the destination makes the next Update measure zero distance, so no timer
		// restarts.
		myDestination = myTransform.position;
	}


	/*
	 * Path Related Functions
	 */
	private static int lastClr = 0;
	private void DrawPath() 
	{	
		if(myPath == null || myPath.Count == 0) return;

		Vector3 lastPos = myTransform.position;
		Color[] clrs = new Color[]{Color.red, Color.yellow, Color.green, Color.cyan};
		
		// lastClr is static, so all instances share one colour cycle. It advances once per
		// DrawPath call, and the lines last 10 seconds.
		if(lastClr >= clrs.Length) lastClr = 0;
		for(int i = 0; i < myPath.Count; i++) 
		{
			Debug.DrawLine(lastPos + new Vector3(0, 1, 0), myPath[i] + new Vector3(0, 1, 0), clrs[lastClr], 10);
			lastPos = myPath[i];
		}
		lastClr++;
	}


	// Target management
	public void SetTarget(Transform target) 
	{
		if(target == null) return;

		myTarget = target;

		// Generate a new path based on where the target is about to be
		Vector3 offset = myTarget.GetComponent<Rigidbody>().velocity * (pathRecalcTime/2);
		myDestination = target.transform.position + offset;
	}


	// Set the current destination
	public void SetDestination(Vector3 point) 
	{
		// Clearing the target disables RotateToTarget and lets PathAvoid react to any collider.
		myTarget = null;
		myDestination = point;
	}


	// Check if close to a point
	private bool IsCloseToPoint(Vector3 point) 
	{
		// Get values in 2D offset
		if(Mathf.Abs(myTransform.position.x - point.x) < 0.2) 
		{
			// Ignores height and tests a 0.2 square on x and z.
			if(Mathf.Abs(myTransform.position.z - point.z) < 0.2) 
			{
				return true;
			}
		}
		
		return false;
	}



	// Check if grounded
	private bool IsGrounded() 
	{
		RaycastHit rayHit;
		// The ray starts 0.1 above the pivot and is 0.5 long, so ground up to 0.4 below counts if
		// its tag is listed.
		if(Physics.Raycast(myTransform.position + new Vector3(0, 0.1f, 0), Vector3.down, out rayHit, 0.5f, layerMask)) 
		{
			string tag = rayHit.collider.tag;
			if(tag == "Terrain" || tag == "Walkable" || tag == "Untagged") return true;
		}
		
		return false;
	}

	// Add some variations to the pathfinding
	public void AvoidanceRay(RaycastHit ray) 
	{
		// Get the X direction from self
		Vector3 otherTransfrom = ray.collider.gameObject.transform.position;
		// If the hit point lies further off-axis than the hit object's pivot, it inserts a
		// waypoint 2 units to the right. Otherwise it inserts one 2 units to the left.
		float selfAngle = Vector3.Angle(otherTransfrom - myTransform.position, myTransform.forward);
		float angle = Vector3.Angle(ray.point - myTransform.position, myTransform.forward);

		// Stay within an angle near the path to prevent avoiding turns
		if(angle > selfAngle) 
		{
			if(debug) Debug.Log("Avoid RIGHT");
			myPath.Insert(0, myTransform.position + myTransform.right * 2.0f);
		}
		else 
		{
			if(debug) Debug.Log("Avoid LEFT");
			myPath.Insert(0, myTransform.position + myTransform.right * -2.0f);
		}
	}

	private void PathAvoid()
	{
		// Do a ray cast ahead of the entity to check for obstacles
		RaycastHit rayHit;
		// The ray starts 0.5 ahead and 1 up, reaches 1.5 plus mySpeed, and ignores the followed
		// target.
		Vector3 castPos = myTransform.forward * 0.5f + myTransform.position + new Vector3(0, 1, 0);

		// Only way to hit a target is to scale the ray with our current movement
		if(Physics.Raycast(castPos, myTransform.forward, out rayHit, 1.5f + mySpeed, layerMask) && rayHit.collider.gameObject != null && rayHit.collider.transform != myTarget) 
		{
			AvoidanceRay(rayHit);
		}
	}
}
