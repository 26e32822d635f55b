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
		gameObject.SetActive(true);
		Search.FindTransform(transform, "Title").GetComponent<UILabel>().text = title;
		Search.FindTransform(transform, "Message").GetComponent<UILabel>().text = message;
		WindowManager.Instance.Open(gameObject);
	}

	/// <summary>
	/// The confirm button: the window closes, then the receiver is called.
	/// </summary>
	void OnConfirm() {
		WindowManager.Instance.Close(gameObject);
		receiver.SendMessage(confirmFunc);
	}

	/// <summary>
	/// The cancel button.
	/// </summary>
	void OnCancel() {
		WindowManager.Instance.Close(gameObject);
	}
}
