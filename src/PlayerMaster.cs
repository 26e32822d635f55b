using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The player's character: controls, fighting, build mode, skills and powder kegs.
/// </summary>
public class PlayerMaster : MonoBehaviour {
	private const float MELEE_RANGE = 2.5f;		// How close a target must be to strike it
	private const float BOW_RANGE = 15.0f;		// How close a target must be to shoot it
	private const float ATTACK_DELAY = 1.0f;	// Minimum time between attacks in seconds

	public enum State { idle, build }

	public State myState = State.idle;
	public Hit baseHit = new Hit(10.0f);
	public WeaponType myWeapon = WeaponType.punch;
	public int arrows = 0;
	public GameObject quickBar;				// Its slots hear OnCast after a cast
	public GameObject kegPrefab;
	public List<Item> items = new List<Item>();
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

	private Health health;
	private Energy energy;
	private AIMovement movement;
	private GameObject target;
	private float baseRegenRate;
	private float meleeBonus;				// The town's bonus now in baseHit
	private float nextAttackTime;
	private float lastKegReload;

	public bool isDead {
		get { return health.isDead; }
	}

	// The town's heal bonus scales regeneration from its base. For example, base 2 with 0.5 gives 3.
	public float bonusHealRate {
		set { health.regenRate = baseRegenRate * (1.0f + value); }
	}

	void Awake() {
		// The saved key map, if any, overrides the defaults.
		RBInput.DefaultButtons();
		RBInput.LoadKeyMap();
		health = GetComponent<Health>();
		energy = GetComponent<Energy>();
		movement = GetComponent<AIMovement>();
		baseRegenRate = health.regenRate;
		baseHit.source = gameObject;
		lastKegReload = Time.time;
	}

	public bool SetBuilding(bool on) {
		if (isDead)
			return false;
		myState = on ? State.build : State.idle;
		return true;
	}

	// As BonusDamage reads the attribute, 0.2 makes the base hit 1.2 times as strong. Only the change in the
	// town's bonus is applied, so a banner's factor on the same hit stays in force.
	public void OnBuilt(Building building) {
		float bonus = TownCenter.Instance.bonusMeleeDamage;
		baseHit.damageArray[0].amount *= (1.0f + bonus) / (1.0f + meleeBonus);
		meleeBonus = bonus;
	}

	void Update() {
		// Below half health the heartbeat grows louder as the wounds deepen: at a quarter it plays at half volume.
		MusicControl.Heartbeat(isDead ? 0.0f : 1.0f - 2.0f * health.current / health.max);
		if (isDead)
			return;
		Controls();
		Fight();

		// Keg ammo count is based on villager population: the delay restarts while at the cap.
		if (KegAmmo + KegCount >= TownCenter.Instance.population) {
			lastKegReload = Time.time;
		} else if (Time.time >= lastKegReload + kegReloadDelay) {
			KegAmmo++;
			lastKegReload = Time.time;
		}
	}

	void Controls() {
		if (RBInput.GetButtonDown("Move") && myState != State.build && UICamera.hoveredObject == null) {
			// A click on an enemy targets it, a click on the ground walks there.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			int terrain = LayerMask.NameToLayer("Terrain");
			if (Physics.Raycast(ray, out hit, 200.0f, (1 << terrain) | (1 << LayerMask.NameToLayer("Agents")))) {
				if (hit.transform.tag == "Enemy") {
					target = hit.transform.gameObject;
				} else if (hit.collider.gameObject.layer == terrain) {
					target = null;
					movement.SetDestination(hit.point);
				}
			}
		}
		if (RBInput.GetButtonDown("Stop"))
			SendMessage("Stop");
		if (RBInput.GetButtonDown("Target Nearest"))
			target = GameObject.Find("MobMaster").GetComponent<MobSpawner>().FindMob(true);
		if (RBInput.GetButtonDown("Weapon Unarmed"))
			myWeapon = WeaponType.punch;
		if (RBInput.GetButtonDown("Weapon Melee"))
			myWeapon = WeaponType.sword;
		if (RBInput.GetButtonDown("Weapon Ranged"))
			myWeapon = WeaponType.bow;
		if (RBInput.GetButtonDown("Powder Keg")) {
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
				PickupKeg();
			else if (isPowderKegsEnabled && KegAmmo > 0) {
				Instantiate(kegPrefab, transform.position, Quaternion.identity);
				KegAmmo--;
				KegCount++;
			}
		}
		if (RBInput.GetButtonDown("Call for Help"))
			TownCenter.Instance.CallForHelp(transform.position);
	}

	void PickupKeg() {
		foreach (Collider col in Physics.OverlapSphere(transform.position, 2.0f, 1 << LayerMask.NameToLayer("Ignore Raycast"))) {
			if (col.GetComponent<PowderKeg>() != null) {
				Destroy(col.gameObject);
				KegAmmo++;
				KegCount--;
				return;
			}
		}
	}

	// Strikes or shoots a living target in reach at most once a second, and follows it otherwise.
	void Fight() {
		if (target == null)
			return;
		Health targetHealth = target.GetComponent<Health>();
		if (targetHealth == null || targetHealth.isDead) {
			target = null;
			movement.Stop();
			return;
		}
		bool isShooting = myWeapon == WeaponType.bow && arrows > 0;
		if (Vector3.Distance(transform.position, target.transform.position) > (isShooting ? BOW_RANGE : MELEE_RANGE)) {
			movement.SetTarget(target.transform);
			return;
		}
		movement.Stop();
		if (Time.time < nextAttackTime)
			return;
		nextAttackTime = Time.time + ATTACK_DELAY;
		if (isShooting) {
			arrows--;
			// The arrow in the quiver, if there is one, flies at the target's chest.
			Arrow arrow = GetComponentInChildren<Arrow>();
			if (arrow != null)
				arrow.Shoot(target.transform.position + Vector3.up);
		}
		target.SendMessage("OnDamage", baseHit);
	}

	void OnKilledTarget(GameObject victim) {
		totalKills++;
		string kind = victim.name.Replace("(Clone)", "");
		int count;
		killStats.TryGetValue(kind, out count);
		killStats[kind] = count + 1;
		if (myWeapon == WeaponType.bow)
			bowKills++;
		else if (myWeapon == WeaponType.sword)
			swordKills++;
		else
			unarmedKills++;
	}

	void OnDie(GameObject killer) {
		deaths++;
		target = null;
		movement.Stop();
		TownCenter.Rebirth();
	}

	void Stop() {
		target = null;
	}

	void OnWaveStart() {
		SetBuilding(false);
		MusicControl.Instance.CrossFadeRandomTrack(MusicControl.TrackType.battle);
	}

	void OnWaveEnd() {
		KegAmmo = Mathf.Max(KegAmmo, TownCenter.Instance.population - KegCount);
		MusicControl.Instance.CrossFadeRandomTrack(MusicControl.TrackType.ambient);
	}

	void OnCast(Skill skill) {
		if (isDead || Time.time < skill.lastCast + skill.cooldown || energy.current < skill.energy)
			return;
		if (skill.canTarget == Skill.TargetTypes.player || skill.canTarget == Skill.TargetTypes.self) {
			skill.SpawnFX(gameObject);
			health.OnDamage(new Hit(gameObject, skill.damage));
		} else if (target == null || Vector3.Distance(transform.position, target.transform.position) > skill.range) {
			return;
		} else if (skill.projectileSpeed > 0) {
			// Fired from chest height at the target's chest.
			Vector3 offset = new Vector3(0.0f, 1.0f, 0.0f);
			skill.SpawnProjectile(gameObject, target.transform.position + offset, offset);
		} else {
			skill.SpawnFX(target);
			if (skill.canTarget == Skill.TargetTypes.enemy && skill.condition != null)
				target.SendMessage("OnApplyCondition", new Condition(skill.condition), SendMessageOptions.DontRequireReceiver);
		}
		energy.current -= skill.energy;
		quickBar.transform.BroadcastMessage("OnCast", skill, SendMessageOptions.DontRequireReceiver);
	}

	void Pickup(GameObject go) {
		Item item = ItemPickup.GetItem(go);
		if (item != null) {
			items.Add(item);
			// Its damages join the player's hit; its other attributes raise the player's values of the same name.
			List<Damage> damages = new List<Damage>(baseHit.damageArray);
			damages.AddRange(item.GetDamageArray());
			baseHit.damageArray = damages.ToArray();
			health.max += item.GetAttribValue(ItemAttribTypes.health);
			energy.max += item.GetAttribValue(ItemAttribTypes.energy);
			movement.speedScale += item.GetAttribValue(ItemAttribTypes.speed);
			foreach (ItemAttrib attrib in item._attribList) {
				if (attrib.type == ItemAttribTypes.resist)
					health.resistances[(int)attrib.damageType] += attrib.amount;
			}
		}
		Destroy(go);
	}
}
