using UnityEngine;

/**
 * Uses RBInput rather than tradition Unity Input to match buttons.
 * This allows the button to be triggered based on input from different
 * sources such as Mouse/Key or an Axis from a Gamepad.
 */
[AddComponentMenu("Game/UI/RBInput Button")]
public class UIRBInputButton : MonoBehaviour {

	public enum ButtonCondition
	{
		ButtonDown,
		ButtonUp
	}
	
	public Transform receiver;
	public string recieverParentName;
	public string recieverName;
	public ButtonCondition condition;
	public bool isOnClick;
	public string callFunction = string.Empty;
	public string button = string.Empty;
	
	void Start () {
		// The named lookup runs only when no receiver was assigned. If the lookup fails, this
		// object becomes the receiver.
		if ( receiver == null && recieverParentName != string.Empty && recieverName != string.Empty ) {
			receiver = Recursive.FindTransform (recieverParentName, recieverName);
		}
		if ( receiver == null ) {
			receiver = transform;
		}
	}
	
	void Update () {
		
		if ( UICamera.inputHasFocus ) return;	// no input shenanigans while a UI object has the input focus
		
		if ( RBInput.GetButtonDown(button) ) {
			SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver );
				
			if ( condition == ButtonCondition.ButtonDown && ( ! isOnClick ) && callFunction != string.Empty ) {
				receiver.SendMessage (callFunction);
			}
		}
		
		if ( RBInput.GetButtonUp(button) ) {
			SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver );
			SendMessage("OnClick", SendMessageOptions.DontRequireReceiver );		
			
			// With isOnClick set, callFunction is sent from OnClick instead, so a release does not
			// call it twice.
			if ( condition == ButtonCondition.ButtonUp && ( ! isOnClick ) && callFunction != string.Empty && receiver ) {
				receiver.SendMessage (callFunction, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	/// <summary>
	/// Runs for NGUI clicks and also for the OnClick this script sends itself on button release.
	/// </summary>
	void OnClick() {
		if ( isOnClick && callFunction != string.Empty ) {
			receiver.SendMessage (callFunction);
		}
	}
}
