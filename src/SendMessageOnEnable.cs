/*
 * Each time the object is enabled, sends the configured message to notifyObject, passing text as a
 * string or parsed into an int or float according to variableType.
 */
using UnityEngine;

public class SendMessageOnEnable : MonoBehaviour {

	public enum VarType {
		String,
		Int,
		Float
	}
	
	public GameObject notifyObject;
	public string function;
	public string text;
	public VarType variableType;
	
	void OnEnable() {
		if ( notifyObject != null && function != string.Empty && text != string.Empty ) {
			switch( variableType )
			{
			case VarType.String: notifyObject.SendMessage(function, text); break;
			// A text that does not parse as an integer, such as "1.5", throws here and no message
			// is sent.
			case VarType.Int: notifyObject.SendMessage(function, int.Parse(text)); break;
			case VarType.Float: notifyObject.SendMessage(function, float.Parse(text)); break;
			}
		}
	}
}
