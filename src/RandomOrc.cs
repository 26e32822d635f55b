/*
 * Randomizes an orc once at spawn. It hides every child renderer except minimap icons, then uses
 * name-substring rolls to turn back on a body, gear, weapon, shield, flag and armor, adding to
 * health.max for some pieces. meshes and health must be set before the first roll, and
 * health.current is filled only after all bonuses. It ends by scaling, naming the AIMind,
 * broadcasting OnRandomized and SetWeapon, and removing this component.
 */
using UnityEngine;

public class RandomOrc : MonoBehaviour {
	public Material[] bodyMats;
	public GameObject[] voices;
	public Vector3 randomScale = new Vector3 (0.1f, 0.15f, 0.1f);
	public bool hasFlag;
	private Renderer[] meshes;
	private Material bodyMat;
	private Material equipmentMat;
	private Health health;
	private bool hasShield;
	public WeaponType weapon = WeaponType.random;
	public enum WeaponType { 
		punch, kick, sword, bow, spear, axe, mace, staff, 
		random 
	}
	private string[] prefixNames = new string[] { "Smelly","Bloody","Ugly","Stupid","Cruel","Hairy","Rough","Grisly" };
	private string[] suffixNames = new string[] { "One","Basher", "Clubfoot"  ,"One-eye", "Bigtooth","Arm","Legs","Cutter","Goon" };
	
	void  Start (){
		meshes = transform.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer mesh in meshes) {
			if (mesh.tag != "MinimapIcon")
				mesh.enabled = false;
		}
		if (voices.Length > 0) {
			GameObject voice = Instantiate (voices [Random.Range (0, voices.Length)]) as GameObject;
			voice.name = "voice";
			voice.transform.parent = transform;
		}
		
		health = GetComponent<Health> ();
		
		name = "Orc";
		EnableMatch (" body",-1);
		// With chance -1, EnableMatch enables the first renderer containing the text, which is the
		// one FindMatch returns, so the material lands on the visible body.
		FindMatch (" body").material = bodyMats [Random.Range (0, bodyMats.Length)];

		// Generic gear
		if (!EnableMatch ("boot", 0.8f))
			EnableMatch ("shoe", 0.8f);
		// AddHealth returns 5 only when a cloth piece was enabled.
		health.max += AddHealth(EnableMatch ("cloth", 0.8f), 5f);

		if (weapon == WeaponType.random) {
			// The integer Random.Range excludes 7, so this yields punch through mace; staff only
			// comes from a preset value.
			weapon = (WeaponType)(Mathf.Floor(Random.Range(0,7)));
		}

		// We do not yet make orc asset bundles with many weapon types, so just use sword.
		if (weapon == WeaponType.bow)
			weapon = WeaponType.sword;


		switch (weapon) {
		case WeaponType.sword:
			while (!EnableMatch ("orc_sword",0.6f));
			// A 30% shield adds 10 max health; the spear's shield adds none.
			hasShield = EnableMatch ("shield",0.7f,10);
			break;
		case WeaponType.axe:
			EnableMatch("orc_axe", -1);
			hasShield = EnableMatch ("shield",0.7f,10);
			break;
		case WeaponType.mace:
			while (!EnableMatch ("orc_mace",0.6f));
			hasShield = EnableMatch("shield", 0.7f, 10);
			break;

		case WeaponType.bow:
			EnableMatch("Bow", -1);
			EnableMatch("quiver", -1);
			break;

		case WeaponType.spear:
			while (!EnableMatch("orc_spear", 0.6f)) ;
			hasShield = EnableMatch("shield", 0.7f);
			break;
		case WeaponType.staff:
			while (!EnableMatch("orc_staff", 0.6f)) ;
			break;
		}

		if (hasFlag) {
			while (!EnableMatch("orc_flag", 0.6f)) ;
		}

		EnableMatch ("mask",0.7f);
		EnableMatch ("cap",0.7f,5f);
		
		EnableMatch ("ponny tail", 0.7f);
		
		if (Random.value > 0.7f){
			EnableMatch ("knee armor_L",-1,5f);
			EnableMatch ("knee armor_R",-1,5f);	
		}
		// Arm armor appears about 20% of the time; failing that, a second draw gives wrist armor
		// about 40% overall (0.8 × 0.5).
		if (Random.value > 0.8f) {
			EnableMatch ("arm armor_L",-1,5f);
			EnableMatch ("arm armor_R",-1,5f);
		} else if (Random.value > 0.5) {
			EnableMatch ("wrist armor_L",-1,5f);
			EnableMatch ("wrist armor_R",-1,5f);
		}
		EnableMatch ("armor pelvis", 0.7f);
		// Tries A, then B, then C, each at 40%, so with one renderer per name a piece appears 1 −
		// 0.6³ ≈ 78% of the time.
		if (!EnableMatch ("shoulder armor A_R", 0.6f, 5f))
			if (!EnableMatch ("shoulder armor B_R", 0.6f, 5f))
				EnableMatch ("shoulder armor C_R", 0.6f, 5f);
		if (!EnableMatch ("shoulder armor A_L", 0.6f, 5f))
			if (!EnableMatch ("shoulder armor B_L", 0.6f, 5f))
				EnableMatch ("shoulder armor C_L", 0.6f, 5f);
		
		if (randomScale != Vector3.zero) {
			// Each axis gets its own factor in [1 − r, 1 + r], and z reuses x; (1,1,1) with draws
			// 0.05 and −0.1 becomes (1.05, 0.9, 1.05).
			float x = gameObject.transform.localScale.x * (1 + Random.Range (-randomScale.x, randomScale.x));
			float y = gameObject.transform.localScale.y * (1 + Random.Range (-randomScale.y, randomScale.y));
			gameObject.transform.localScale = new Vector3 (x, y, x);
		}		
		AIMind aiMind = GetComponent<AIMind>();
		aiMind.myName = prefixNames[Random.Range(0,prefixNames.Length)]+" "+suffixNames[Random.Range(0,suffixNames.Length)];
		aiMind.hasShield = hasShield;
		
		health.current = health.max;
		
		BroadcastMessage ("OnRandomized", SendMessageOptions.DontRequireReceiver);
		BroadcastMessage("SetWeapon", (int)weapon, SendMessageOptions.DontRequireReceiver);
		Destroy(this);
	}
	
	bool EnableMatch(string match, float chance, float hp){
		bool val = false;
		val = EnableMatch (match, chance);
		if (val)
			health.max += hp;
		return val;
	}
	
	/// <summary>
	/// Draws Random.value for each renderer whose name contains match and enables the first to beat
	/// chance; −1 always wins. Two candidates at 0.8 give 20% and 16%.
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
	
	Renderer FindMatch(string match){
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains (match)) {
				return mesh;
			}
		}
		return null;
	}
	
	private float AddHealth(bool isAdded, float amount)
	{
		if (isAdded)
			return amount;
		return 0;
	}
}
