/*
 * Turns a Unity axis-button into NGUI-style press and click events on its own object. A press
 * whose axis value points in the isPositive direction sends OnPress(true). A matching release
 * sends OnPress(false) and then OnClick. callFunction goes to receiver on the press or the
 * release, as condition selects, and receiver falls back to this transform.
 */
using UnityEngine;

[AddComponentMenu("Game/UI/Input Button Axis Binding")]
public class UIInputAxisButton : MonoBehaviour {

	public enum ButtonCondition
	{
		ButtonDown,
		ButtonUp
	}
	
	public Transform receiver;
	public ButtonCondition condition;
	public string callFunction = string.Empty;
	
	public string button = string.Empty;
	public bool isPositive = true;
	
	void Start () {
		if ( receiver == null )
		{
			receiver = transform;
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		if ( UICamera.inputHasFocus ) return;	// no input shenanigans while a UI object has the input focus
		
		if ( Input.GetButtonDown(button) ) {
			// With isPositive false, only a reading below zero counts, so the positive half of the
			// axis is ignored.
			if ( ( isPositive && Input.GetAxis(button) > 0f ) || ( ! isPositive && Input.GetAxis(button) < 0f ) ) {
				SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver );
				
				if ( condition == ButtonCondition.ButtonDown && callFunction != string.Empty ) {
					receiver.SendMessage (callFunction);
				}
			}
		}
		
		if ( Input.GetButtonUp(button) ) {
			if ( ( isPositive && Input.GetAxis(button) > 0f ) || ( ! isPositive && Input.GetAxis(button) < 0f ) ) {
				SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver );
				SendMessage("OnClick", SendMessageOptions.DontRequireReceiver );			
				
				if ( condition == ButtonCondition.ButtonUp && callFunction != string.Empty ) {
					receiver.SendMessage (callFunction);
				}
			}
		}
	}
}
