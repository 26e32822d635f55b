using UnityEngine;

public class BuildListSelection : MonoBehaviour {
	/*************
	 * Properties
	 ************/
	GameObject mainWin;

	/* Functions */
	/// Unity built in functions
	void OnEnable() {
		mainWin = GameObject.Find( "BuildWindow" );
	}

	/// Messages
	void OnClick() {
		// Passes its own transform; the window reads the list id from its name.
		mainWin.SendMessage( "OnSelectBuilding", transform );
	}
}
