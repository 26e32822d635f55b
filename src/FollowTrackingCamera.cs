using UnityEngine;

/// <summary>
/// The main camera that follows its target.
/// </summary>
public class FollowTrackingCamera : MonoBehaviour {
	public Transform target;
	public bool hasRotated = false;
	public bool hasZoomed = false;

	public bool ToggleMapCamera() {
		return true;
	}

	void FollowZoomedTarget(GameObject go) {
	}

	void FollowPlayer() {
	}
}
