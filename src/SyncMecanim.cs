/*
 * Drives an Animator's speed and direction floats from how the object actually moved and turned
 * since the last frame, whatever moved it.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class SyncMecanim : MonoBehaviour {
	private Animator myAnim;
	private Transform myTrans;
	private float maxSpeed=1;
	private Vector3 lastPoint;
	private Quaternion lastRot=Quaternion.identity;
	[SerializeField] private float  animationScale=1;
	
	public float speed { get; protected set; }
	public float direction { get; protected set; }
	public bool isMoving {
		get { return Mathf.Abs(speed) > 0.1f ? true : false; }
	}

	void Awake () {
		myAnim = GetComponent<Animator>();
		myTrans = transform;
		lastPoint = myTrans.position;
		speed = 0;
		direction = 0;
		
		// Speed is normalized against the NavMeshAgent's speed when one is present, otherwise
		// against 7.
		maxSpeed = 7;
		NavMeshAgent navAgent=GetComponent<NavMeshAgent>();
		if(navAgent != null)
		{
			maxSpeed = navAgent.speed;
		}
	}
	
	public void Stop() {
		speed = 0;
		direction = 0;
		
		if(myAnim != null)
		{
			myAnim.SetFloat("direction", 0);
			myAnim.SetFloat("speed", 0);
		}
	}
	
	void Update () {
		float deltaSpeed=0;
		if(Time.deltaTime>0)
		{
			// For example, 0.07 units in a 0.02 s frame is 3.5 per second, which with maxSpeed 7
			// gives 0.5; the value turns negative when moving against the facing.
			deltaSpeed = (myTrans.position - lastPoint).magnitude/Time.deltaTime;
		}
		deltaSpeed /= maxSpeed;
		
		int dir=1;
		// Dot product. Is this agent moving towards or away from the target?
		Vector3 heading=(myTrans.position - lastPoint).normalized;
		if( Vector3.Dot(heading, myTrans.forward) < 0 )
		{
			dir = -1;
		}
		else
		{
			dir = 1;
		}
		
		// Eases 10 × deltaTime of the gap toward the new value each frame.
		speed = Mathf.Lerp(speed, deltaSpeed*dir, 10*Time.deltaTime);
		myAnim.SetFloat("speed", speed*animationScale, 0.05f, Time.deltaTime);
		SetAnimatorDirection(lastRot, myTrans.rotation);
		
		lastPoint = myTrans.position;
		lastRot = myTrans.rotation;
	}

	private void SetAnimatorDirection (Quaternion orgRot, Quaternion newRot) {
		float angle=AngleDifference(orgRot, newRot);
		// The yaw change per frame, in signed degrees between -180 and 180, is clamped so that any
		// turn of 1 degree or more per frame reads as a full turn either way.
		direction = Mathf.Clamp(angle, -1, 1);
		myAnim.SetFloat("direction", direction, 0.5f, Time.deltaTime);
	}

	private float AngleDifference (Quaternion orgRot, Quaternion newRot) {
		Vector3 dir1=orgRot*Vector3.forward;
		Vector3 dir2=newRot*Vector3.forward;
		
		float angle1=Mathf.Atan2(dir1.x, dir1.z)*Mathf.Rad2Deg;
		float angle2=Mathf.Atan2(dir2.x, dir2.z)*Mathf.Rad2Deg;
		return (Mathf.DeltaAngle(angle1, angle2));
	}
}
