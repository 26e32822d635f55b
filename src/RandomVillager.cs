/*
 * Dresses a villager once at spawn. It deactivates the GameObject of each child renderer except
 * minimap icons, chooses gender, voice, body material and name, and rolls the body, hair, hat,
 * beard and boots by name substring. It picks a weapon from town state, shows it and passes it to
 * AIMind, then gives equipment meshes the equipment material. Finally it scales the villager,
 * broadcasts OnRandomized when an AIMind exists, and removes itself.
 */
using UnityEngine;

public class RandomVillager : MonoBehaviour {
	public WeaponType weapon;
	public Material[] maleBodyMats;
	public Material[] femaleBodyMats;
	public Material[] equipmentMats;
	public GameObject[] femaleVoices;
	public GameObject[] maleVoices;
	private Renderer[] meshes;
	public Vector3 randomScale = new Vector3 (0.1f, 0.15f, 0.1f);
	private Material bodyMat;
	private Material equipmentMat;
	public enum Gender { male,female,random }
	public Gender gender = Gender.random;
	
	private string[] maleNames = new string[]{"Merek","Carac","Ulric","Tybalt","Borin","Sadon","Terrowin","Rowan","Althalos","Fendrel","Brom","Hadrian"};
	private string[] femaleNames = new string[]{"Beatrix","Cristiana","Eleanor","Emeline","Isabel","Juliana","Margaret","Matilda","Mirabelle","Helena","Guinevere","Isolde","Maerwynn","Muriel","Winifred","Catrain"};
	
	void  Start (){
		meshes = transform.GetComponentsInChildren<Renderer>(true);
		equipmentMat = equipmentMats[(Random.Range (0, equipmentMats.Length ))];
		foreach (Renderer mesh in meshes) {
			if (mesh.tag != "MinimapIcon") //Don't meddle with minimap stuff.
				mesh.gameObject.SetActive (false);
		}
		bool male = false;
		if (gender == Gender.male)
			male = true;
		else if (gender == Gender.female)
			male = false;
		else
			male = Random.value > 0.5f ? true : false;


		if (male) {
			if (maleVoices.Length > 0) {
				GameObject voice = Instantiate (maleVoices [Random.Range (0, maleVoices.Length)]) as GameObject;
				voice.name = "voice";
				voice.transform.parent = transform;
			}
			
			name = "villager-male";
			bodyMat = maleBodyMats [(Random.Range (0, maleBodyMats.Length ))];
			// Only the male branch re-rolls the equipment material; female villagers keep the
			// first pick.
			equipmentMat = equipmentMats [(Random.Range (0, equipmentMats.Length ))];
			
			
			while (!EnableGenderMatch(true, "body", 0.5f)) ;
			
			EnableMatch ("beard", 0.8f);	
			// The hat path is taken 40% of the time and then succeeds 20%, about 8% overall with
			// one hat mesh; otherwise hair B depends on the material name lacking every listed
			// substring.
			if (Random.value > 0.6f) {
				EnableMatch ("villager_hat", 0.8f);
			} else {
				if (!bodyMat.name.Contains ("01") && !bodyMat.name.Contains ("04") && !bodyMat.name.Contains ("06") && !bodyMat.name.Contains ("13") && !bodyMat.name.Contains ("16"))
					EnableMatch ("villager_hairB", 0.5f);
			}

			EnableMatch ("boot", 0.8f);
			
		} else {
			
			if (femaleVoices.Length > 0) {
				GameObject voice = Instantiate (femaleVoices [Random.Range (0, femaleVoices.Length)]) as GameObject;
				voice.name = "voice";
				voice.transform.parent = transform;
			}
			
			name = "villager-female";
			bodyMat = femaleBodyMats [(Random.Range (0, femaleBodyMats.Length ))];
			
			
			while (!EnableGenderMatch(false, "body", 0.5f)) ;
			
			if (Random.value > 0.6f) {
				EnableMatch ("villager_hat", 0.8f);
			} else {
				// Materials containing one of these substrings get a ponytail at 40%; the rest try
				// a female hair mesh at 50%.
				if (bodyMat.name.Contains ("01") || bodyMat.name.Contains ("02") || bodyMat.name.Contains ("04") || bodyMat.name.Contains ("06") || bodyMat.name.Contains ("07") || bodyMat.name.Contains ("08")) {
					EnableMatch ("ponnytail", 0.6f);
				} else {
					EnableGenderMatch(false, "hair", 0.5f);
				}
			}
			
		}
		AIMind aiMind = GetComponent<AIMind>();
		if (aiMind != null) {
			aiMind.courage = Random.Range( 0.5f, 0.8f);
			if (male) {
				aiMind.myName = maleNames[Random.Range(0,maleNames.Length)];
			} else {
				aiMind.myName = femaleNames[Random.Range(0,femaleNames.Length)];
			}
		}

		// With a fletcher, a random villager becomes an archer about 15% of the time.
		if (weapon == WeaponType.random && TownCenter.Instance.hasFletcher && Random.value > 0.85f) {
			weapon = WeaponType.bow;
		}
		
		if (weapon == WeaponType.random) {
			// rnd 0 and 1 stay punch, while 2–5 map to mace, spear, axe and sword. If
			// GetMaxVillagerWeapon returned 2, rnd would be 0–3: punch 50%, mace 25%, spear 25%.
			int rnd = Random.Range(0, TownCenter.GetMaxVillagerWeapon() + 2);
			weapon = WeaponType.punch;
			if (rnd == 2) {
				weapon = WeaponType.mace;
			} else if (rnd == 3) {
				weapon = WeaponType.spear;
			} else if (rnd == 4) {
				weapon = WeaponType.axe;
			} else if (rnd == 5) {
				weapon = WeaponType.sword;
			}
		}
		
		
		if ((int)weapon > 1) {
			EnableWeapon (weapon);
			if (aiMind != null)
				aiMind.SetWeapon(weapon);
		}

		if (weapon == WeaponType.bow && aiMind != null) {
			aiMind.arrowCount = 6;
		}
		
		// This must follow EnableWeapon, because EnableMatch gave the weapon bodyMat; here it is
		// replaced on names containing _axe, _club, _sword or _spear.
		SetEquipmentMateral ();
		
		if (randomScale != Vector3.zero) {
			float x = gameObject.transform.localScale.x * (1f + Random.Range (-randomScale.x, randomScale.x));
			// Height can only shrink, since the y factor lies in [1 − r, 1], by default 0.85 to 1.
			float y = gameObject.transform.localScale.y * (1f + Random.Range (-randomScale.y, 0));
			gameObject.transform.localScale = new Vector3 (x, y, x);
		}
		
		//Only used to hide generic guard in offline mode.
		if (aiMind != null) BroadcastMessage ("OnRandomized", SendMessageOptions.DontRequireReceiver);
		
		Destroy (this);
	}
	/// <summary>
	/// Activates only the first match beating its draw; hats get equipmentMat, everything else
	/// bodyMat. −1 makes the first match certain.
	/// </summary>
	void  EnableMatch (string match, float chance){
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains (match) && Random.value > chance) {
				mesh.gameObject.SetActive (true);
				if (match.Contains ("villager_hat")) {
					mesh.material = equipmentMat;
				} else {
					mesh.material = bodyMat;
				}
				return;
			}
		}
		return;
	}
	
	/// <summary>
	/// The name must also contain _male_ or _female_, bodyMat is always applied, and success is
	/// returned so callers can retry.
	/// </summary>
	bool  EnableGenderMatch (bool isMale, string match, float chance){
		string genderString = isMale ? "_male_" : "_female_";
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains (genderString) && mesh.name.Contains (match) && Random.value > chance) {
				mesh.gameObject.SetActive (true);
				mesh.material = bodyMat;
				return true;
			}
		}
		return false;
	}
	
	void  SetEquipmentMateral (){
		foreach (Renderer mesh in meshes) {
			if (mesh.name.Contains ("_axe") || mesh.name.Contains ("_club") || mesh.name.Contains ("_sword") || mesh.name.Contains ("_spear"))
				mesh.material = equipmentMat;
		}
	}
	
	void  EnableWeapon (WeaponType weapon){
		switch (weapon) {
		case WeaponType.mace:
			EnableMatch ("villager_club", -1);
			break;
		case WeaponType.spear:
			EnableMatch ("villager_spear", -1);
			break;
		case WeaponType.axe:
			EnableMatch ("villager_axe", -1);
			break;
		case WeaponType.sword:
			EnableMatch ("villager_sword", -1);
			break;
		}
	}
}
