using UnityEngine;

public class ChangeBuildFilter : MonoBehaviour {
	/*************
	 * Properties
	 ************/
	public Building.BuildingClass filterClass;		// Filter to change to
	GameObject window;

	/***********
	 * Functions
	 ***********/

	// Unity built in functions
	void Start() {
		// Method to get the main window
		window = transform.parent.parent.gameObject;
	}

	// Messages
	void OnClick() {
		// The window two levels up gets the filter, and OnChangeFilter rebuilds the list.
		window.SendMessage( "OnChangeFilter", filterClass );
	}
}
