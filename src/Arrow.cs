using UnityEngine;

public class Arrow : MonoBehaviour {
	public GameObject trailPrefab;
	private GameObject trailFX;
	private Vector3 velocity;
	private bool isSpeedSet;
	private float shotTime;
	private const float ARROW_FIRE_SPEED = 70f;
	public bool isAutoReturned; //Overwritten by settings.
	
	private Vector3 originalQuiverPosition;
	private Quaternion originalQuiverRotation;

	public Vector3 targetPoint;//Stored to find where to play hitfx.
	private Transform quiver;
	private Transform myTransform;
	private bool isDisabled = true;
	private float life = 3f;
	public bool doAutoDestroy = true;
	
	void  Awake (){
		// Records the pose relative to the quiver so ReturnToQuiver can restore it. Awake runs before
		// any Shoot, even one on the frame the arrow is made.
		originalQuiverPosition = transform.localPosition;
		originalQuiverRotation = transform.localRotation;
		quiver = transform.parent;
		myTransform = transform;
	}
	
	void  Update (){
		if (!isSpeedSet)
			return;
		
		if (!isDisabled) {
			myTransform.position += (velocity * Time.deltaTime);
			myTransform.LookAt (transform.position + velocity);
			Vector3 rot = myTransform.localRotation.eulerAngles;
			// Turns LookAt's result by 90° on X so the mesh points along its flight.
			rot.x -= 90f;
			myTransform.localRotation = Quaternion.Euler (rot);

			// After life (3 s) the arrow either goes back to the quiver or stops where it is.
			if (Time.time > (shotTime + life)) {
				if (isAutoReturned) {
					ReturnToQuiver ();
				} else {
					isDisabled = true;
				}
			}
		} else {
			// A stopped arrow is destroyed 6 s after the shot. Returned and never-shot arrows are
			// not, because Update exits early while isSpeedSet is false.
			if (doAutoDestroy)
				if (Time.time > (shotTime + life * 2f))
					Destroy (myTransform.gameObject);
		}
	}
	
	public void  Shoot ( Vector3 target ){
		// Shoot can run before Awake on an arrow that has never been active.
		if (myTransform == null)
			myTransform = transform;
		isDisabled = false;
		targetPoint = target;
		isSpeedSet = true;
		// Detached so that quiver movement no longer carries the arrow.
		myTransform.parent = null;
		myTransform.LookAt (target);
		velocity = transform.forward * ARROW_FIRE_SPEED;
		shotTime = Time.time;
		// The trail is made once and destroyed on return.
		if (trailPrefab != null && trailFX == null) {
			trailFX = Instantiate (trailPrefab, transform.position, Quaternion.identity) as GameObject;
			trailFX.transform.parent = transform;
		}
	}
	
	public void  AutoReturnToQuiver (bool isEnabled){
		isAutoReturned = isEnabled;
	}
	
	public void  ReturnToQuiver (){
		// Does nothing for an arrow not shot since its last return.
		if (!isSpeedSet)
			return;
		if (trailFX != null) Destroy (trailFX);
		isDisabled = true;
		isSpeedSet = false;
		myTransform.parent = quiver;
		myTransform.localPosition = originalQuiverPosition;
		myTransform.localRotation = originalQuiverRotation;		
	}	
}
