using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The map's ordered objectives (on "TownCenter"). current is the first one not complete (a blank one
/// once all are, so endless mode reads no objective); the list window shows them all, and the victory
/// window opens when the last one completes.
/// </summary>
public class Objectives : MonoBehaviour {

	[System.Serializable]
	public class ObjectiveItem {
		// none completes only through CompleteObjective. build needs buildingName and level,
		// waves and spawnerStop count finished waves, kegKills counts keg kills made since the
		// objective became current.
		public enum Actions { none, build, waves, kegKills, spawnerStop }

		public string title;
		public Actions action;
		public float amount;
		public string buildingName;
		public int level;
		public bool isComplete;
	}

	public static Objectives Instance;

	public List<ObjectiveItem> objectiveList = new List<ObjectiveItem>();
	public int currentID = 0;
	public bool isListChanged = false;
	public GameObject listWindow;
	public GameObject victoryWindow;

	private MobSpawner spawner;
	private PlayerMaster player;
	private int startKegKills;

	public ObjectiveItem current {
		get { return currentID < objectiveList.Count ? objectiveList[currentID] : new ObjectiveItem(); }
	}

	public bool isAllCompleted {
		get { return currentID >= objectiveList.Count; }
	}

	void Awake() {
		Instance = this;
	}

	IEnumerator Start() {
		spawner = GameObject.Find("MobMaster").GetComponent<MobSpawner>();
		player = GameObject.Find("Player").GetComponent<PlayerMaster>();
		// Challenge mode plays without tips, as if they were declined.
		if (CampaignMap.gameMode == CampaignMap.GameMode.Challenge) {
			OnDisableTips();
		}
		// Once a second the current objective is checked against what has happened in play.
		while (!isAllCompleted) {
			if (IsDone(current)) {
				CompleteObjective(currentID);
			}
			yield return new WaitForSeconds(1);
		}
	}

	bool IsDone(ObjectiveItem item) {
		switch (item.action) {
		case ObjectiveItem.Actions.build:
			return TownCenter.Instance.BuildingCount(item.buildingName, item.level) >= item.amount;
		case ObjectiveItem.Actions.waves:
		case ObjectiveItem.Actions.spawnerStop:
			return spawner.wave >= item.amount;
		case ObjectiveItem.Actions.kegKills:
			return player.kegKills - startKegKills >= item.amount;
		}
		return false;
	}

	/// <summary>
	/// Completing an objective ahead of the current one only marks it; current moves on past
	/// every completed objective.
	/// </summary>
	public void CompleteObjective(int id) {
		objectiveList[id].isComplete = true;
		int lastID = currentID;
		while (!isAllCompleted && current.isComplete) {
			currentID++;
		}
		if (currentID == lastID) {
			return;
		}
		isListChanged = true;
		startKegKills = player.kegKills;
		if (isAllCompleted) {
			victoryWindow.SetActive(true);
		}
	}

	/// <summary>
	/// The tips question's No button also sends OnDisableTips here: without tips the tutorial does
	/// not complete its two guidance objectives, so they complete here and the rest carry on.
	/// </summary>
	void OnDisableTips() {
		CompleteObjective(0);
		CompleteObjective(1);
	}

	/// <summary>
	/// The objective button: opens the list with each title and its state, or closes it.
	/// </summary>
	void ToggleObjectiveList() {
		if (listWindow.activeSelf) {
			listWindow.SetActive(false);
			return;
		}
		string text = "";
		for (int i = 0; i < objectiveList.Count; i++) {
			string color = objectiveList[i].isComplete ? "[00FF00]" : (i == currentID ? "[FFFF00]" : "[808080]");
			text += color + objectiveList[i].title + "[-]\n";
		}
		listWindow.SetActive(true);
		listWindow.GetComponentInChildren<UILabel>().text = text.TrimEnd('\n');
		isListChanged = false;
	}

	/// <summary>
	/// The victory window's endless button sends EndlessMode to this object, so the window closes
	/// as the town center starts the spawner again.
	/// </summary>
	void EndlessMode() {
		victoryWindow.SetActive(false);
	}
}
