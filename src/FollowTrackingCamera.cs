using UnityEngine;

/// <summary>
/// The main camera that follows its target from behind and above. Holding "Rotate Camera" while the
/// mouse moves turns it around the target, and the scroll wheel zooms it.
/// </summary>
public class FollowTrackingCamera : MonoBehaviour {
	public Transform target;
	public bool hasRotated = false;
	public bool hasZoomed = false;

	const float MIN_DISTANCE = 5.0f;
	const float MAX_DISTANCE = 40.0f;
	const float PITCH = 45.0f;
	private float distance = 20.0f;
	private float playerDistance = 20.0f;
	private float yaw = 0.0f;

	void LateUpdate() {
		if (target == null)
			return;

		float turn = Input.GetAxis("Mouse X");
		if (RBInput.GetButton("Rotate Camera") && turn != 0.0f) {
			yaw += turn * 3.0f;
			hasRotated = true;
		}
		// Scrolling over the interface does not zoom.
		float scroll = Input.GetAxis("Mouse ScrollWheel");
		if (scroll != 0.0f && UICamera.hoveredObject == null) {
			distance = Mathf.Clamp(distance - scroll * 10.0f, MIN_DISTANCE, MAX_DISTANCE);
			hasZoomed = true;
		}

		transform.position = target.position + Quaternion.Euler(PITCH, yaw, 0.0f) * new Vector3(0.0f, 0.0f, -distance);
		transform.LookAt(target.position);
	}

	/// <summary>
	/// Shows or hides the "MapShotCamera" and returns whether the interface should show, which it
	/// does only while the map camera is off.
	/// </summary>
	public bool ToggleMapCamera() {
		GameObject mapShot = Recursive.FindFirstOfType("MapShotCamera", typeof(GameObject)) as GameObject;
		mapShot.SetActive(!mapShot.activeSelf);
		return !mapShot.activeSelf;
	}

	/// <summary>
	/// Closes in on a fixed object, as the keg kill camera does; FollowPlayer goes back.
	/// </summary>
	void FollowZoomedTarget(GameObject go) {
		if (target.tag == "Player")
			playerDistance = distance;
		target = go.transform;
		distance = MIN_DISTANCE;
	}

	void FollowPlayer() {
		target = GameObject.Find("Player").transform;
		distance = playerDistance;
	}
}
