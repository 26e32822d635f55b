/*
 * Spins the object about its local up axis at _rotateSpeed degrees per second. SetRotate(false)
 * stops it and restores the local rotation captured in Start.
 */
using UnityEngine;

public class RotateY : MonoBehaviour {

	private Quaternion startRot;
	public float _rotateSpeed = 15.0f;
	private bool isEnabled = true;
	
	void Start () {
		startRot = transform.localRotation;		
	}

	void Update () {
		if ( isEnabled ) {
			transform.Rotate(Vector3.up, _rotateSpeed * Time.deltaTime);
		}
	}

	public void SetRotate(bool isActive) {
		isEnabled = isActive;
		if ( ! isActive ) {
			Reset();
		}
	}

	public void Reset() {
		transform.localRotation = startRot;
	}
}
