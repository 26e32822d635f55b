using UnityEngine;

/// <summary>
/// Asks the player to confirm; on confirm it calls confirmFunc by name on receiver.
/// </summary>
public class ConfirmWindow : MonoBehaviour {
	public GameObject receiver;
	public string title;
	public string message;
	public string confirmFunc;

	public void Show() {
	}
}
