/*
 * Tracks open UI windows through a lazily created shared instance. It keeps a list of GameObjects
 * in opening order, plus real-time stamps of the last open and close. Open appends, Close
 * deactivates and removes, UnRegister removes without deactivating, and CloseLast closes the
 * newest entry, so the list behaves like a stack. The static count lets callers check whether any
 * window is up, as TutorialHelp does before opening.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindowManager {

	static private WindowManager instance;
	private float lastOpen;
	private float lastClose;
	private List<GameObject> _openWindowList = new List<GameObject>();
	
	/// <summary>
	/// The guard only logs, so new WindowManager() still builds a separate empty list; only
	/// Instance returns the shared one.
	/// </summary>
	public WindowManager() {
		if ( instance != null ) {
			UnityEngine.Debug.LogError ("Cannot have two instances of singleton. Self destruction in 3...");
			return;
		}
	}
	
	public static float lastOpenTime {
		get { return Instance.lastOpen; }
	}
	
	public static float lastCloseTime {
		get { return Instance.lastClose; }
	}
	
	/// <summary>
	/// Returns the integer size of the list, exposed as a float.
	/// </summary>
	public static float count {
		get { return Instance.GetWindowCount(); }
	}
	
	/// <summary>
	/// Real time keeps the stamps advancing while Time.timeScale is zero, as it is during the
	/// tutorial.
	/// </summary>
	public static float timeNow {
		get { return Time.realtimeSinceStartup; }
	}

	public static WindowManager Instance
	{
		get
		{
			if ( instance == null ) {
				instance = new WindowManager();
			}
			return instance;
		}		
	}
	
	public void Open( GameObject windowObject ) {
		if ( windowObject == null ) return;
		
		lastOpen = timeNow;
		// Duplicates are not checked: opening the same object twice lists it twice, and one Close
		// removes only the first entry.
		_openWindowList.Add( windowObject );
	}
	
	public bool CloseLast() {
		// lastClose is stamped even when the list is empty and nothing is closed.
		lastClose = timeNow;
		if ( _openWindowList.Count > 0 ) {
			return Close (_openWindowList[_openWindowList.Count-1]);
		}
		return false;
	}
	
	public bool Close( GameObject windowObject ) {
		if ( windowObject == null || _openWindowList.IndexOf(windowObject) == -1 ) return false;
		
		lastClose = timeNow;
		windowObject.SetActive( false );
		_openWindowList.Remove( windowObject );
		
		return true;
	}
	
	/* Stops monitoring without deactivating the object */
	public bool UnRegister( GameObject windowObject ) {
		if ( windowObject == null || _openWindowList.IndexOf (windowObject) == -1 ) return false;
		
		lastClose = timeNow;
		_openWindowList.Remove(windowObject);
		return true;
	}
	
	public void UnRegisterAll() {
		// Iterates a copy because entries are removed inside the loop, destroyed ones too.
		foreach ( GameObject windowObject in _openWindowList.ToArray() ) {
			_openWindowList.Remove (windowObject);
		} 
		// No object's active state changes here; the entries are only forgotten.
		lastClose = timeNow;
	}
	
	public GameObject GetLastWindow() {
		if ( _openWindowList.Count == 0 ) return null;
		return _openWindowList[_openWindowList.Count-1]; 
	}
	
	public bool IsOpen( GameObject window ) {
		if ( _openWindowList.IndexOf( window ) >= 0 ) return true;
		return false;
	}
	
	public int GetWindowCount() {
		return _openWindowList.Count;
	}
}
