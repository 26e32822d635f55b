/*
 * Each LateUpdate moves this object to stickTransform's world position unless DisableStick was
 * called; DisableStick also restores the local position recorded when the component was last
 * enabled.
 */
using UnityEngine;

public class StickToObject : MonoBehaviour {
	public Transform stickTransform;
	
	private Transform myTransform;
	private bool isDisabled=false;
	private Vector3 resetPosition=Vector3.zero;
	
	void Awake () {
		myTransform = transform;
	}
	
	void OnEnable()
	{
		resetPosition = transform.localPosition;
	}
	
	public void DisableStick()
	{
		isDisabled = true;
		myTransform.localPosition = resetPosition;
	}
	
	public void EnableStick()
	{
		isDisabled = false;
	}
	
	void LateUpdate () {
		if(!isDisabled)
			myTransform.position = stickTransform.position;
	}
}
