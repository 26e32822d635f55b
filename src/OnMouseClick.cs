using UnityEngine;

/// <summary>
/// Sends functionCall to receiver when its object is clicked.
/// </summary>
public class OnMouseClick : MonoBehaviour {
	public Transform receiver;
	public string functionCall;

	void OnMouseUp() {
		receiver.SendMessage(functionCall);
	}
}
