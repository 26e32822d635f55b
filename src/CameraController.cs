using UnityEngine;

public class CameraController : MonoBehaviour {

	//This is the player.
	public GameObject target;
	public Transform minimapCamera;
	//This is to position the camera focus above the base of the player.
	public Vector3 offset = new Vector3(0f,0.8f,0f);
	
	//Controlling the angle at which we view things.
	public Vector3 bestPos = new Vector3( 5f, 6f,-4f);
	
	//Camera view overview
	public float zoom = 1;
	public float minZoom = 0.1f;
	public float maxZoom = 1.5f;
	public float zoomSpeed = 0.05f;
	
	public float smoothFactor = 5f;	// Used to lerp to where the camera should be.

	public bool zoomRotates = true;
	public bool syncRotateMinimap = true;

	private Vector3 originalCamRot;

	void  Awake (){
		if (target == null)
			target = GameObject.FindWithTag ("Player");
		// Needs a target or an object tagged "Player", or this throws.
		transform.position = target.transform.position + bestPos;
		originalCamRot = transform.rotation.eulerAngles;
	}
	
	public void  LateUpdate (){
		//Get the time-corrected zoom from mScroll wheel input.
		if (Input.GetAxis("Mouse ScrollWheel") < 0f || Input.GetKey(KeyCode.KeypadMinus)){
			// Zoom input is ignored while an NGUI object is hovered.
			if (UICamera.hoveredObject == null)
				//If maximum zoom not reached
				if (zoom + zoomSpeed < maxZoom)
					// Then increment zoom
					zoom += zoomSpeed;
		}

		if (Input.GetAxis("Mouse ScrollWheel") > 0f || Input.GetKey(KeyCode.KeypadPlus)){
			if (UICamera.hoveredObject == null)
				//If minimum zoom not reached
				if (zoom - zoomSpeed > minZoom)
					// Then drecement zoom
					zoom -= zoomSpeed;
		}

		// The target is moved and turned only to work out the camera spot, and is restored before
		// anyone else reads it.
		Quaternion originalRotation = target.transform.rotation;
		Vector3 originalPos = target.transform.position;
		target.transform.position += offset;

		//Rotate the camera around the player to a new rotation set by us.
		if (zoomRotates) {
			target.transform.LookAt (target.transform.position + bestPos * zoom);
		} else {
			target.transform.LookAt (target.transform.position + bestPos);
		}
		//Zoom the camera out by only a fraction of how it really wants to zoom.
		Vector3 newPos = target.transform.forward * 10f * zoom + target.transform.position;
		
		//Return the target to it's old rotation.
		target.transform.rotation = originalRotation;
		//Put the previously saved position back where it should be.
		target.transform.position = originalPos;
		
		// Lerp to position
		transform.position = Vector3.Lerp (transform.position, newPos, Time.deltaTime * smoothFactor);
		
		//Optional Electives Allow Rotate Camera Angles
		if (zoomRotates) {		
			// Pitch follows zoom. For example, an original X of 40 at zoom 1 gives 40 × 0.5 + 20 =
			// 40°.
			Quaternion newRot = Quaternion.Euler (originalCamRot.x * (zoom / 2f) + 20f, originalCamRot.y, originalCamRot.z);
			transform.rotation = Quaternion.Slerp (transform.rotation, newRot, Time.deltaTime * smoothFactor);
		}

	
	}
	
		
}
