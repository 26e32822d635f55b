/*
 * Randomizes a troll once at spawn in the same way as the orc version. It hides child renderers
 * except minimap icons and the goblin warrior mesh, picks one of two bodies with a random
 * material, rolls boots, cloth, helmet or hair and shoulder pads, and adds health for some of
 * them. Next it resolves a weapon, scales, names the AIMind, fills health, broadcasts OnRandomized
 * and SetWeapon, and removes itself.
 */
using UnityEngine;

public class RandomTroll : MonoBehaviour {
	public Material[] bodyMats;
	public GameObject[] voices;
	public Vector3 randomScale = new Vector3 (0.1f, 0.15f, 0.1f);
	public bool hasFlag;
	private Renderer[] meshes;
	private SkinnedMeshRenderer[] skinnedMeshes;
	private Material bodyMat;
	private Material equipmentMat;
	private Health health;
	public WeaponType weapon = WeaponType.random;
	public enum WeaponType { 
		punch, kick, sword, bow, spear, axe, mace, staff, 
		random 
	}
	private string[] prefixNames = new string[] { "Giant","Massive","Strong","Stone","Brutal" };
	private string[] suffixNames = new string[] { "Pounder", "Fist", "Basher" ,"Breaker", "Smasher","Brute"};
	
	void  Start (){
		meshes = transform.GetComponentsInChildren<Renderer>(true);
		skinnedMeshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (Renderer mesh in meshes) {
			if (mesh.tag != "MinimapIcon" && mesh.name != "goblin warrior")
				mesh.enabled = false;
		}
		if (voices.Length > 0) {
			GameObject voice = Instantiate (voices [Random.Range (0, voices.Length)]) as GameObject;
			voice.name = "voice";
			voice.transform.parent = transform;
		}
		
		health = GetComponent<Health> ();
		
		name = "Troll";
		
		// This is a coin flip between body a and body b; only skinned renderers are searched for
		// the material target.
		float rnd = Random.value > 0.5f ? 1 : 0;
		if (rnd == 0) {
			EnableMatch ("troll_body_a", -1);
			FindSkinnedMatch ("troll_body_a").material = bodyMats [Random.Range (0, bodyMats.Length)];
		} else {
			EnableMatch ("troll_body_b", -1);
			FindSkinnedMatch ("troll_body_b").material = bodyMats [Random.Range (0, bodyMats.Length)];
		}
		
		EnableMatch ("boot", 0.8f);
		EnableMatch ("cloth", 0.8f, 10f);
		
		if (weapon == WeaponType.random) {
			// Range(5,8) returns 5, 6 or 7: axe, mace or staff. Staff becomes punch below, so a
			// random troll gets a hammer, a trunk or fists.
			weapon = (WeaponType)(Mathf.Floor(Random.Range(5,8)));
		}
		
		// Helps minimize the number of asset bundles we need to create/manage
		if (weapon == WeaponType.bow)
			weapon = WeaponType.sword;
		
		// Only axe and mace have troll meshes; every other armed type is rewritten to punch before
		// SetWeapon is broadcast.
		switch (weapon) {
		case WeaponType.sword:
			weapon = WeaponType.punch;
			break;
		case WeaponType.axe:
			EnableMatch("troll_hammer", -1);
			break;
		case WeaponType.mace:
			EnableMatch("troll_trunk", -1);
			break;
		case WeaponType.bow:
			weapon = WeaponType.punch;
			break;
		case WeaponType.spear:
			weapon = WeaponType.punch;
			break;
		case WeaponType.staff:
			weapon = WeaponType.punch;
			break;
		}
				
		bool yesHair = false;
		// A 30% helmet adds 50 max health; hair is tried only without one, so hair shows about 0.7
		// × 0.3 = 21% of the time.
		yesHair = EnableMatch("helmet", 0.7f, 50f);
		
		if (!yesHair) yesHair = EnableMatch("hair",0.7f);
		
		// Each pad rolls separately at 30% and adds 20.
		EnableMatch("shoulder pad_R", 0.7f, 20f);
		EnableMatch("shoulder pad_L", 0.7f, 20f);
		
		if (randomScale != Vector3.zero) {
			float x = gameObject.transform.localScale.x * (1 + Random.Range (-randomScale.x, randomScale.x));
			float y = gameObject.transform.localScale.y * (1 + Random.Range (-randomScale.y, randomScale.y));
			gameObject.transform.localScale = new Vector3 (x, y, x);
		}
		
		AIMind aiMind = GetComponent<AIMind>();
		aiMind.myName = prefixNames[Random.Range(0,prefixNames.Length)]+" "+suffixNames[Random.Range(0,suffixNames.Length)];
		
		// This is set last so the cloth, helmet and pad bonuses count.
		health.current = health.max;
		
		BroadcastMessage ("OnRandomized", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetWeapon", (int)weapon, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
	
	/// <summary>
	/// Enables the first name match that beats its own Random.value draw; −1 always takes the first
	/// match.
	/// </summary>
	bool EnableMatch(string match, float chance){
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains (match) && Random.value > chance) {
				mesh.enabled = true;
				return true;
			}
		}
		return false;
	}
	
	SkinnedMeshRenderer FindSkinnedMatch(string match){
		foreach (SkinnedMeshRenderer mesh in skinnedMeshes) {
			if (mesh.name.Contains (match)) {
				return mesh;
			}
		}
		return null;
	}
	
	Renderer FindMatch(string match){
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains (match)) {
				return mesh;
			}
		}
		return null;
	}
	
	bool EnableMatch(string match, float chance, float hp){
		bool val = false;
		val = EnableMatch (match, chance);
		if (val)
			health.max += hp;
		return val;
	}
}
