using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lists the buildings that fit the selected plot, previews the chosen one and charges its
/// discounted cost on build.
/// </summary>
public class BuildWindow : MonoBehaviour {
	public static bool autoRotatePreview = true;
	public static bool rotateOnBuild = true;

	/*************
	 * Properties
	 ************/
	public GameObject BuildingListPrefab;
	public GameObject ConfirmWindow;

	public AudioClip openClip;

	// all personal book-keeping
	Transform buildListTransform;				// The transform of the buildList area where this window contains the list of big buttons
	Transform selected;					// The currently selected transform

	GameObject buildButton;
	GameObject previewPrefab;
	Transform previewCamTransform;
	Camera previewCamera;

	// Quick access
	Building.BuildingClass filterClass;
	public PlayerMaster player;
	Plot selectedPlot;
	Transform previewBase;
	bool isUpdating = false;

	UILabel buildingDescription;
	UILabel buildingCostLabel;
	UILabel buildingClassLabel;
	UILabel builtCountLabel;

	TownCenter townCenter;

	// List of instantiated GameObjects in the build area, so we can delete them without clearing whole table
	List<GameObject> buildingList = new List<GameObject>();
	
	/* Preview Camera Zoom */
	float minZoon = 2.2f;
	float maxZoom = 6.0f;

	/***********
	 * Functions
	 ***********/

	/// Unity built in functions
	void Awake() {
		// Get values once
		buildListTransform = transform.FindChild( "BuildAreaPanel/Table" );
		previewCamTransform = GameObject.Find( "PreviewCam" ).transform;
		previewCamera = Recursive.Find( previewCamTransform, "Camera" ).GetComponent<Camera>();

		buildingDescription = Search.FindTransform( transform, "DescriptionText" ).GetComponent<UILabel>();
		buildingCostLabel = Search.FindTransform( transform, "CostLabel" ).GetComponent<UILabel>();
		buildingClassLabel = Search.FindTransform( transform, "ClassLabel" ).GetComponent<UILabel>();
		builtCountLabel = Search.FindTransform( transform, "BuiltCount" ).GetComponent<UILabel>();

		// The Loading placeholder is tracked so the first ClearList destroys it.
		buildingList.Add( transform.FindChild( "BuildAreaPanel/Table/Loading" ).gameObject );

		buildButton = transform.FindChild( "BuildButton" ).gameObject;

		townCenter = GameObject.Find( "TownCenter" ).GetComponent<TownCenter>();
		player = GameObject.Find( "Player" ).GetComponent<PlayerMaster>();

		previewBase = Recursive.FindTransform( previewCamTransform, "Base" );
	}

	void OnEnable() {
		if ( !isUpdating ) {
			StartCoroutine( ProcessBuildList() );
		}

		WindowManager.Instance.Open( gameObject );
		NGUITools.PlaySound( openClip );

		previewCamera.enabled = true;
		previewCamTransform.FindChild( "Camera Pivot" ).GetComponent<RotateY>().SetRotate( autoRotatePreview );

		StartCoroutine( AutoRefreshWindow() );
	}

	IEnumerator AutoRefreshWindow() {
		// Refreshes once per second until CloseWindow disables the preview camera.
		while ( previewCamera.enabled ) {
			yield return new WaitForSeconds( 1.0f );
			if ( !isUpdating ) {
				RefreshList();
			}
		}
	}

	void OnDisable() {
		// Deactivating stops ProcessBuildList, so the next OnEnable must be free to start it again.
		isUpdating = false;
		WindowManager.Instance.Close( gameObject );

		CloseWindow();
	}



	/// Coroutines
	IEnumerator ProcessBuildList() {
		// Wait for it to be complete
		if ( isUpdating ) {
			yield break;
		}
		isUpdating = true;		// prevent recalling the function
		// Waits frame by frame until BuildList has entries.
		while ( BuildList.buildingList.Count <= 0 ) {
			yield return null;
		}
		isUpdating = false;

		UpdateBuildList();
	}

	/// Public functions
	public void CloseWindow() {
		// Delete preview prefab object
		if ( previewPrefab != null ) {
			Destroy( previewPrefab );
		}
		previewCamera.enabled = false;

		ClearList();

		gameObject.SetActive( false );
	}

	public void UpdateBuildList() {
		if ( isUpdating ) {
			Debug.LogError( "Already updating" );
			return;
		}
		// If we don't know which plot has been clicked, we can't show the list
		if ( selectedPlot == null ) {
			return;
		}

		// Reset lists and vars
		ClearList();
		ChangePreviewObject( null );
		UpdateDescription( null );

		int itemCount = 0;
		bool selectedPositioned = false;

		foreach ( int id in BuildList.buildingList.Keys ) {
			GameObject go = BuildList.buildingList[ id ];
			Building building = go.GetComponent<Building>();
			// Only base-level buildings whose tech is unlocked are listed.
			if ( building.upgradeLevel > 1 || building.techLevel > TownCenter.Instance.techLevel ) {		// Hide upgrades or locked building tech
				continue;
			}
			if ( filterClass != Building.BuildingClass.All && filterClass != building.buildingClass ) {
				continue;
			}

			// Filter out building by plot type
			if ( selectedPlot.plotSize != building.plotSize ) {
				continue;
			}

			// Re-instantiate list objects
			GameObject li = NGUITools.AddChild( buildListTransform.gameObject, BuildingListPrefab );
			// Names read "shortName:id", and data[1] is parsed later. A shortName containing ':'
			// would break that parsing.
			li.name = building.shortName + ":" + id;	// Attach data from BuildList
			li.transform.parent = buildListTransform;

			// First item should be selected
			if ( itemCount++ > 0 ) {
				GameObject selectedSprite = li.transform.Find( "Selected" ).gameObject;
				selectedSprite.SetActive( false );
			} else {
				OnSelectBuilding( li.transform );
			}

			// Update individual building list item
			bool isEnabled = SetBuildingItem( li );

			// Update the first enabled building in the list
			if ( !selectedPositioned ) {
				if ( isEnabled ) {
					OnSelectBuilding( li.transform );
					selectedPositioned = true;
				}

			}

			// Add instantiated object into list
			buildingList.Add( li );
		}

		buildListTransform.GetComponent<UITable>().Reposition();
	}

	public void OnSelectBuilding( Transform newSelection ) {
		if ( selected == newSelection ) {		// Don't process if nothing is to change
			return;
		}

		// Update sprites
		if ( selected != null ) {
			selected.FindChild( "Selected" ).gameObject.SetActive( false );
		}
		selected = newSelection;
		selected.FindChild( "Selected" ).gameObject.SetActive( true );

		// Update building preview model
		ChangePreviewObject( GetPreviewPrefab() );
	}

	// Helpers
	GameObject GetPreviewPrefab() {
		if ( selected == null ) {
			return null;
		}
		// Get the newly selected prefab from the BuildList static data
		string[] data = selected.name.Split( ':' );
		int idFromList = int.Parse( data[1] );

		return BuildList.buildingList[ idFromList ];
	}

	void ChangePreviewObject( GameObject newPrefab ) {
		// De-instantiate object if it exists
		if ( previewPrefab != null ) {
			Destroy( previewPrefab );
		}

		if ( newPrefab == null ) {		// No building selected
			return;
		}

		GameObject go = Instantiate( newPrefab ) as GameObject;
		// Put on the PreviewCam layer so only the preview camera renders it.
		Recursive.SetLayers( go, LayerMask.NameToLayer( "PreviewCam" ) );			// set to specified layer, show only in preview camera
		previewPrefab = go;
		go.transform.parent = previewCamTransform;
		go.transform.position = previewCamTransform.position;
		Building building = go.GetComponent<Building>();
		building.EnableLights( true );
		go.SendMessage( "EnableEmitters", true );
		
		// Update preview camera zoom to match plot size
		int zoomLevel = (int)building.plotSize + 1;
		if ( zoomLevel >= 10 ) {
			zoomLevel = 5;
		}
		float camZoom = minZoon + ( (float)zoomLevel / 6.0f * ( maxZoom - minZoon ) );
		previewCamera.orthographicSize = camZoom;

		// Update preview base
		float scale = 40.0f * ( zoomLevel / 5.0f ) + 5.0f;
		previewBase.localScale = new Vector3( scale, scale, scale );

		// Update description
		UpdateDescription( building );
	}

	void UpdateDescription( Building newBuilding ) {
		string text = string.Empty;
		buildingDescription.text = "No building selected.";
		buildingCostLabel.text = "[FFFFFF]Cost[-] N/A";

		if ( newBuilding == null || selectedPlot == null ) {		// If building was destroyed, just clear the text field
			buildButton.SetActive( false );
			return;
		}

		int count = TownCenter.Instance.BuildingCount( newBuilding.shortName, 0 );
		builtCountLabel.text = "[FFFFFF]Built: [-]" + count.ToString();

		buildingClassLabel.text = "Class: [fff000]" + newBuilding.buildingClass.ToString();

		// Literal backslash-n sequences become line breaks.
		text += newBuilding.description.Replace( "\\n", "\n" );

		// Add building attributes
		if ( newBuilding.attributes.Count > 0 ) {
			text += "[-]\n";
			foreach ( BuildingAttribute attribute in newBuilding.attributes ) {
				text += attribute.ToString() + "\n";
			}
		}

		buildingDescription.text = text;

		// The discounted cost is truncated to an int. A cost of 99 with a 0.15 discount gives 84.
		int cost = (int)( newBuilding.cost * ( 1.0f - TownCenter.Instance.BuildDiscount ) );
		if ( townCenter.coins >= cost ) {	// happy Cost color
			buildingCostLabel.text = "[FFFFFF]Cost[-] " + cost.ToString("N0") + " coins";
		} else {
			buildingCostLabel.text = "[CC6666]Cost " + cost.ToString("N0") + " coins[-]";
		}

		// If plot is not compatible
		if ( selectedPlot.plotSize != newBuilding.plotSize || townCenter.coins < cost ) {
			buildButton.SetActive( false );
		} else {
			buildButton.SetActive( true );
		}
	}

	/// Messages
	public void OnChangeFilter( Building.BuildingClass filter ) {
		filterClass = filter;
		UpdateBuildList();
	}

	public void OnSelectPlot( Plot plot ) {
		selectedPlot = plot;
		UpdateBuildList();
	}

	public void OnBuild() {
		GameObject toSpawn = GetPreviewPrefab();
		
		selectedPlot.Build( toSpawn );

		// Wall plots skip the confirm window and finish at once.
		if ( rotateOnBuild && selectedPlot.plotSize != Building.PlotSize.wall ) {		// Wall mod lock
			ConfirmWindow.SetActive( true );
			ConfirmWindow.SendMessage( "Confirm", selectedPlot );
		} else {
			TownCenter.Instance.OnFinishBuilt( selectedPlot );
		}

		// Uses the same discounted formula as the displayed cost.
		townCenter.coins -= (int)( toSpawn.GetComponent<Building>().cost * ( 1.0f - TownCenter.Instance.BuildDiscount ) );		// take building cost

		CloseWindow();
	}

	// Helper functions
	/// Garbage collect unused GameObjects
	void ClearList() {
		if ( buildingList.Count > 0 ) {
			foreach ( GameObject child in buildingList.ToArray() ) {
				NGUITools.Destroy( child );
			}
			buildingList.Clear();
		}
	}

	void RefreshList() {
		foreach ( GameObject go in buildingList ) {
			SetBuildingItem( go );
		}

		// update prefab
		Building preview = null;
		GameObject prefab = GetPreviewPrefab();
		if ( prefab != null ) {
			preview = prefab.GetComponent<Building>();
		}
		UpdateDescription( preview );
	}

	/// Updates info on individual building
	bool SetBuildingItem( GameObject go ) {
		UILabel label = go.GetComponentInChildren<UILabel>();

		// Read data from GO to get ID of BuildList GO
		string[] data = go.name.Split( ':' );
		int id = int.Parse( data[1] );
		Building building = BuildList.buildingList[ id ].GetComponent<Building>();

		// An item is enabled when the plot fits, or the building takes any plot, and the
		// undiscounted cost is affordable.
		if ( ( selectedPlot.plotSize == building.plotSize || building.plotSize == Building.PlotSize.any ) && townCenter.coins >= building.cost ) {
			if ( building.techLevel == TownCenter.Instance.techLevel ) {
				// '*' marks buildings at the current tech level.
				label.text = building.shortName + '*';
			} else {
				label.text = building.shortName;
			}

			return true;
		}

		// Disabled label formatting
		if ( building.techLevel == TownCenter.Instance.techLevel ) {
			// [999999] greys out a disabled item in NGUI markup.
			label.text = "[999999]" + building.shortName + "*[-]";
		} else {
			label.text = "[999999]" + building.shortName + "[-]";
		}

		return false;
	}

	/// Input
	void Update() {
		// With an empty list or nothing selected there is nothing to move between.
		if ( buildingList.Count == 0 || selected == null ) {
			return;
		}
		if ( RBInput.GetButtonDown( "Up" ) ) {
			// Selection wraps around. If the selection is not in the list, IndexOf gives -1, so Up
			// goes to the last item and Down to the first.
			int index = buildingList.IndexOf( selected.gameObject );

			if ( index > 0 ) {
				OnSelectBuilding( buildingList[index - 1].transform );
			} else {
				OnSelectBuilding( buildingList[buildingList.Count - 1].transform );
			}
		} else if ( RBInput.GetButtonDown( "Down" ) ) {
			int index = buildingList.IndexOf( selected.gameObject );

			if ( index + 1 >= buildingList.Count ) {
				OnSelectBuilding( buildingList[0].transform );
			} else {
				OnSelectBuilding( buildingList[index + 1].transform );
			}
		}
	}
}
