using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows one row per achievement and refreshes them each time the window is enabled.
/// </summary>
public class AchievementsWindow : MonoBehaviour {
	/*************
	 * Properties
	 ************/
	// Prefab used to display single acheivement
	[SerializeField]
	GameObject achievementItemPrefab;

	GameObject table;

	// List of achievements
	// key - displayed the achievement
	// value - grid go used to display the aciement
	Dictionary<Achievement, GameObject > achievementsDic = new Dictionary<Achievement, GameObject>();

	/***********
	 * Functions
	 ***********/

	/* Unity built in functions */
	void Start() {
		Setup();
	}

	/* Private functions */
	void Setup() {
		// Dictionary.Add throws on a duplicate key, so the map is emptied first.
		achievementsDic.Clear();

		// Get a list of all acheivmenets
		Achievement[] achievements = AchievementMaster.GetAchievments();

		foreach ( Achievement a in achievements ) {
			// OnEnable runs before Start, so UpdateAchievements has already looked up table by
			// this point.
			GameObject go = NGUITools.AddChild( table, achievementItemPrefab );
			go.name = a.title;
			achievementsDic.Add( a, go );
		}

		UpdateAchievements();
	}

	void OnEnable() {
		UpdateAchievements();
	}

	/* Members */
	void UpdateAchievements() {
		foreach ( Achievement a in achievementsDic.Keys ) {
			GameObject go = achievementsDic[a];

			UILabel title = Recursive.Find( go, "Title" ).GetComponent<UILabel>();
			UILabel desc = Recursive.Find( go, "Description" ).GetComponent<UILabel>();
			UISprite icon = Recursive.Find( go, "Icon" ).GetComponent<UISprite>();

			title.text = a.title;
			desc.text = a.description;
			icon.spriteName = a.iconName;

			if ( a.isComplete ) {
				icon.color = Color.white;
			} else {
				// Incomplete achievements get a dark red icon tint.
				icon.color = new Color( 0.6f, 0.0f, 0.0f, 1.0f );
			}
		}

		if ( table == null ) {
			table = Recursive.Find( gameObject, "Table" );
		}
		if ( table != null ) {
			table.GetComponent<UITable>().Reposition();
		}
	}

	void Update() {
		// If in dev mode, allow player to press backspace to reset their achievments
		if ( MasterPlayerPrefs.isDevMode && Input.GetKeyDown( KeyCode.Backspace ) ) {
			AchievementMaster.ResetAll();
			UpdateAchievements();
		}
	}
}
