/*
 * On click, sends textString to the method named function on notifyObject, but only when all three
 * are set.
 */
using UnityEngine;

public class ButtonMessageString : MonoBehaviour {

	public GameObject notifyObject;
	public string function;
	public string textString;

	void OnClick () {
		if (notifyObject != null && function != string.Empty && textString != string.Empty)
			notifyObject.SendMessage(function, textString);
	}
}
