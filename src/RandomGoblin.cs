/*
 * Builds a random goblin look and loadout once at spawn, then removes itself. Start hides every
 * renderer but the minimap icon and body, then re-enables random clothing, weapon, shield,
 * headgear and armour by name substring, each armour piece shown raising the Health maximum. It
 * then randomizes scale, the AIMind name and shield flag, fills health to the new maximum and
 * broadcasts OnRandomized and the weapon index.
 */
using UnityEngine;

public class RandomGoblin : MonoBehaviour {
	
	/// <summary>
	/// The random pick casts whole numbers 0 to 6 to this enum, so it yields punch through mace;
	/// staff appears only when set directly.
	/// </summary>
	public enum WeaponType {
		punch, kick,
		sword, bow, spear, axe, mace, staff,
		random, random_melee
	}
	
	public Material[] bodyMats;
	public GameObject[] voices;
	
	public bool hasFlag = false;
	
	private Renderer[] meshes;
	private SkinnedMeshRenderer[] skinnedMeshes;
	private Material bodyMat;
	private Material equipmentMat;
	
	public Vector3 randomScale = new Vector3(0.1f,0.15f, 0.1f);
	
	public WeaponType weapon = WeaponType.random;
	
	private Health health;
	
	// so randomized orcs don't all have the same name
	private string[] prefixNames = new string[]{ "Evil", "Bloody", "Shadow", "Quick", "Fierce", "Wild", "Rowdy" };
	private string[] suffixNames = new string[]{ "One", "Hack", "Dagger", "Runt", "Bone", "Rascal", "Ripper" };
	
	void Start () {
		meshes = transform.GetComponentsInChildren<Renderer>(true);
		skinnedMeshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		
		bool hasShield = false;
		AIMind aimind = GetComponent<AIMind>();

		//disable all	
		foreach(Renderer rend in meshes) {
			// Everything else starts hidden, so only pieces later picked by EnableMatch show.
			if(rend.tag != "MinimapIcon" && rend.name != "goblin warrior") {
				rend.enabled = false;
			}
		}
		
		// instantiate voices
		if(voices.Length > 0) {
			GameObject voice = Instantiate(voices[Random.Range(0, voices.Length)]) as GameObject;
			voice.name = "voice";
			voice.transform.parent = transform;
		}
		
		// set health
		health = GetComponent<Health>();

		name = "Goblin";

		//random color
		FindSkinnedMatch("goblin warrior").material = bodyMats[Random.Range(0,bodyMats.Length)];
		
		// random items
		EnableMatch("boot", 0.8f);
		
		// random cloth
		EnableMatch("cloth", 0.8f, 2);
		
		// weapon, or melee, or random
		if(weapon == WeaponType.random || weapon == WeaponType.random_melee) {
			// copy over to local, if melee...
			if(weapon == WeaponType.random_melee) { weapon = (WeaponType) Mathf.Floor(Random.Range(0, 7)); if(weapon == WeaponType.bow) weapon = WeaponType.sword; } else {
				// any weapon possible
				weapon = (WeaponType) Mathf.Floor(Random.Range(0, 7));
			}
		}
		
		switch(weapon) {
		case WeaponType.sword:
			// This loop keeps rolling until a war_sword renderer is enabled, each matching
			// renderer having a 40% chance per pass.
			while(!EnableMatch("war_sword", 0.6f)) {}
			// weapons always have shields?
			hasShield = EnableMatch("shield", 0.7f, 10);
			break;
		case WeaponType.axe:
			// A chance of -1 always passes, since Random.value is never below 0, so the first
			// war_axe renderer found is always shown.
			EnableMatch("war_axe", -1);
			hasShield = EnableMatch("shield", 0.7f, 10);
			break;
		case WeaponType.mace:
			while(!EnableMatch("war_club", 0.6f)) {}
			hasShield = EnableMatch("shield", 0.7f, 10);
			break;
		case WeaponType.bow:
			EnableMatch("bow", -1);
			EnableMatch("quiver", -1);
			// Bow goblins get an Agro trigger radius equal to the AIMind ranged range.
			transform.FindChild("Agro").GetComponent<SphereCollider>().radius = aimind.rangedRange;
			break;
		case WeaponType.spear:
			while(!EnableMatch("war_spear", 0.6f)) {}
			hasShield = EnableMatch("shield", 0.7f);
			break;
		case WeaponType.staff:
			break;
		}
		
		// random sprinkle
		EnableMatch("mask", 0.7f);
		
		// the cap takes preference over the helmet, the pony tail only shows without either
		bool hasCap = false;
		hasCap = EnableMatch("cap", 0.7f, 5);
		if(!hasCap) { hasCap = EnableMatch("helmet", 0.8f, 10); }
		if(!hasCap) { EnableMatch("ponny tail", 0.7f); }
		
		// armor - will link to health modifer the better it gets
		// knee armor, elbows, shin guard, wrist, chest, torso, shoulder
		if(Random.value > 0.7f) {
			EnableMatch("knee armor_L", -1, 5);
			EnableMatch("knee armor_R", -1, 5);
		}
		
		// arm, or wrist
		if(Random.value > 0.8f) {
			// About one goblin in five gets both arm guards; otherwise a second roll gives wrist
			// guards half the time, leaving out the left one when a shield was enabled.
			EnableMatch("arm armor_L", -1, 5);
			EnableMatch("arm armor_R", -1, 5);
		}
		else if(Random.value > 0.5) {
			if(!hasShield) {
				EnableMatch("wrist armor_L", -1, 5);
			}
			EnableMatch("wrist armor_R", -1, 5);
		}
		
		EnableMatch("armor pelvis", 0.7f);
		
		// Each side tries piece A, then B, then C, each at 40%, so at most one shows per side and
		// adds 5 health.
		if(!EnableMatch("shoulder armor A_R", 0.6f, 5)) {
			if(!EnableMatch("shoulder armor B_R", 0.6f, 5)) {
				EnableMatch("shoulder armor C_R", 0.6f, 5);
			}
		}
		if(!EnableMatch("shoulder armor A_L", 0.6f, 5)) {
			if(!EnableMatch("shoulder armor B_L", 0.6f, 5)) {
				EnableMatch("shoulder armor C_L", 0.6f, 5);
			}
		}

		if(randomScale != Vector3.zero) {

		// random scale
		float scaleX = gameObject.transform.localScale.x * (1+Random.Range(-randomScale.x, randomScale.x));
		// x is reused for z, so width and depth change together while height varies alone; with
		// the defaults an x scale of 1 ends between 0.9 and 1.1.
		float scaleY = gameObject.transform.localScale.y * (1+Random.Range(-randomScale.y, randomScale.y));
		gameObject.transform.localScale = new Vector3(scaleX,scaleY,scaleX);

		}

		aimind.myName = prefixNames[Random.Range(0,prefixNames.Length)] + " " + suffixNames[Random.Range(0,suffixNames.Length)];

		aimind.hasShield = hasShield;
		
		// Filled only after all armour has raised max, so the goblin starts at full armoured
		// health.
		health.current = health.max;
		
		BroadcastMessage("OnRandomized", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetWeapon", (int)weapon, SendMessageOptions.DontRequireReceiver);
		
		// remove this script
		Destroy(this);
	}
	
	// return true on success
	bool EnableMatch (string match, float chance) {
		// Each renderer whose name contains the text gets its own roll in order and the first to
		// pass is enabled, so several matches raise the overall chance.
		foreach(Renderer rend in meshes) {
			if(rend.name.Contains(match)) {
				if(Random.value > chance) {
					rend.enabled = true;
					return true;
				}
			}
		}
		return false;
	}
	
	SkinnedMeshRenderer FindSkinnedMatch (string match) {
		foreach(SkinnedMeshRenderer mesh in skinnedMeshes) {
			if(mesh.name.Contains(match)) {
				return mesh;
			}
		}
		return null;
	}
	
	Renderer FindMatch (string match) {
		foreach(Renderer rend in meshes) {
			if(rend.name.Contains(match)) {
				return rend;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Adds hp to the maximum only when a piece was enabled, so health must be fetched before any
	/// call passing hp.
	/// </summary>
	bool EnableMatch (string match, float chance, float hp) {
		bool success = false;
		
		success = EnableMatch(match, chance);
		
		if(success) {
			health.max += hp;
		}
		
		return success;
	}
}
