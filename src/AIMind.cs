using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The brain of villagers, wave mobs and (through AIAnimal) animals.
/// </summary>
public class AIMind : MonoBehaviour {
	public enum State { idle, move, roam }

	// The seven kinds the victory screen reads are there from the start.
	public static Dictionary<string, int> killStats = new Dictionary<string, int>() {
		{ "Goblin", 0 }, { "Orc", 0 }, { "Troll", 0 }, { "Wolf", 0 }, { "Bear", 0 }, { "Stag", 0 }, { "Boar", 0 }
	};
	public static List<WorkZone> workZoneList = new List<WorkZone>();

	public string myName;
	public State myState = State.idle;
	public Hit baseHit = new Hit(5.0f);
	public int coinValue = 0;
	public GameObject ragdollPrefab;
	public Vector3 homePosition;
	public float roamRadius = 10.0f;
	public float rangedRange = 15.0f;
	public float courage = 0.5f;
	public bool hasShield = false;
	public bool hasBow = false;
	public int arrowCount = 0;
	public WeaponType myWeapon = WeaponType.punch;
	public int myLevel = 1;

	protected NavMeshAgent myAgent;

	void Awake() {
		myAgent = GetComponent<NavMeshAgent>();
	}

	public void SetWeapon(WeaponType weapon) {
		myWeapon = weapon;
	}

	public void SetLevel(int level) {
		myLevel = level;
	}

	public void SetDestination(Vector3 point) {
	}

	public virtual void OnDie(GameObject killedBy) {
	}
}
