using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The map's ordered objectives (on "TownCenter").
/// </summary>
public class Objectives : MonoBehaviour {

	[System.Serializable]
	public class ObjectiveItem {
		public enum Actions { none, spawnerStop }

		public string title;
		public Actions action;
		public float amount;
		public bool isComplete;
	}

	public static Objectives Instance;

	public List<ObjectiveItem> objectiveList = new List<ObjectiveItem>();
	public int currentID = 0;
	public bool isListChanged = false;

	public ObjectiveItem current {
		get { return currentID < objectiveList.Count ? objectiveList[currentID] : null; }
	}

	public bool isAllCompleted {
		get { return currentID >= objectiveList.Count; }
	}

	void Awake() {
		Instance = this;
	}

	public void CompleteObjective(int id) {
	}
}
