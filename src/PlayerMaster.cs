using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's character: controls, fighting, build mode, skills and powder kegs.
/// </summary>
public class PlayerMaster : MonoBehaviour {
	public enum State { idle, build }

	public State myState = State.idle;
	public Hit baseHit = new Hit(10.0f);
	public WeaponType myWeapon = WeaponType.punch;
	public int arrows = 0;
	public float bonusHealRate = 0.0f;
	// The seven kinds the victory screen reads are there from the start.
	public Dictionary<string, int> killStats = new Dictionary<string, int>() {
		{ "Goblin", 0 }, { "Orc", 0 }, { "Troll", 0 }, { "Wolf", 0 }, { "Bear", 0 }, { "Stag", 0 }, { "Boar", 0 }
	};
	public int totalKills = 0;
	public int bowKills = 0;
	public int swordKills = 0;
	public int kegKills = 0;
	public int unarmedKills = 0;
	public int deaths = 0;
	public bool isPowderKegsEnabled = true;
	public float kegReloadDelay = 15.0f;
	public int KegAmmo = 4;
	public int KegCount = 0;

	public bool isDead {
		get { return GetComponent<Health>().isDead; }
	}

	public bool SetBuilding(bool on) {
		if (isDead)
			return false;
		myState = on ? State.build : State.idle;
		return true;
	}

	public void OnBuilt(Building building) {
	}

	void Stop() {
	}

	void OnWaveStart() {
	}

	void OnWaveEnd() {
	}

	void OnCast(Skill skill) {
	}

	void Pickup(GameObject go) {
	}
}
