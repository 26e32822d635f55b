/*
 * Hides the system cursor once it has been shown for autoHideSeconds, and shows it again when the
 * mouse moves more than 30 pixels between frames; the show time is static, so all instances share
 * one timer.
 */
using UnityEngine;

public class AutoHideCursor : MonoBehaviour {
	
	public float autoHideSeconds = 2.0f;
	public bool startHidden = true;
	
	private Vector3 lastPos = Vector3.zero;
	
	private static float shownStartTime = 0;

	void Start() {
		lastPos = Input.mousePosition;
		
		if (startHidden) {
			ShowCursor(false);
		}
	}
	
	public static void ShowCursor(bool isShown) {
		Screen.showCursor = isShown;
		
		if (isShown) {
			shownStartTime = Time.realtimeSinceStartup;
		}
	}

	void OnDestroy() {
		// Always reset the cursor to shown state when leaving level
		ShowCursor(true);
	}

	void Update ()
	{
		if(Vector3.Distance(lastPos, Input.mousePosition) > 30.0f)
		{
			ShowCursor(true);
		}
		
		if (shownStartTime + autoHideSeconds < Time.realtimeSinceStartup)
		{
			ShowCursor(false);
		}
		
		lastPos = Input.mousePosition;
	}
}
