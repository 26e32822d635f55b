using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The brain of villagers, wave mobs and (through AIAnimal) animals: roams around its home, walks
/// where it is sent, fights what its "Agro" child reports, and villagers work and run home when hurt.
/// </summary>
public class AIMind : MonoBehaviour {
	public enum State { idle, move, roam, attack, flee, work }

	const float MELEE_RANGE = 2.0f;
	const float ATTACK_DELAY = 1.0f;		// At most one strike or shot a second
	const float HEALTH_PER_LEVEL = 0.1f;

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
	public List<Condition> conditions = new List<Condition>();

	protected NavMeshAgent myAgent;
	private Health myHealth;
	private float baseMaxHealth;
	private float maxSpeed;
	private AiAgro myAgro;
	private GameObject myTarget;
	private float lastAttackTime = -ATTACK_DELAY;
	private float idleUntil;
	private WorkZone myZone;
	private float workEndTime;				// 0 while still walking to the zone
	private float lastImpactTime;
	private float speedFactor = 1.0f;		// The worst movement factor of our conditions

	void Awake() {
		myAgent = GetComponent<NavMeshAgent>();
		myHealth = GetComponent<Health>();
		baseMaxHealth = myHealth.max;
		maxSpeed = myAgent.speed;
		baseHit.source = gameObject;
		Transform agro = transform.FindChild("Agro");
		if (agro != null)
			myAgro = agro.GetComponent<AiAgro>();
	}

	void Start() {
		// A zero homePosition counts as unset, and the place it starts at is home.
		if (homePosition == Vector3.zero)
			homePosition = transform.position;
		SetDestination(homePosition);
	}

	void Update() {
		// Paralysed or frozen stiff, it neither moves nor fights.
		if (myHealth.isDead || speedFactor < 0.01f)
			return;

		if (myState == State.attack) {
			Fight();
			return;
		}
		bool arrived = !(myAgent.remainingDistance > myAgent.stoppingDistance);
		switch (myState) {
		case State.idle:
			if (Time.time > idleUntil && !TakeWork())
				Roam();
			break;
		case State.move:
		case State.roam:
		case State.flee:
			if (arrived) {
				myState = State.idle;
				idleUntil = Time.time + Random.Range(2.0f, 5.0f);
			}
			break;
		case State.work:
			Work(arrived);
			break;
		}
	}

	// Chases the target and strikes it in melee reach, or shoots it from rangedRange with a bow and arrows.
	void Fight() {
		if (myTarget == null || myTarget.GetComponent<Health>().isDead) {
			DropTarget();
			return;
		}
		Vector3 targetPos = myTarget.transform.position;
		bool isRanged = myWeapon == WeaponType.bow && arrowCount > 0;
		if (Vector3.Distance(transform.position, targetPos) > (isRanged ? rangedRange : MELEE_RANGE)) {
			myAgent.speed = maxSpeed * speedFactor;
			myAgent.SetDestination(targetPos);
			return;
		}
		myAgent.SetDestination(transform.position);
		transform.LookAt(new Vector3(targetPos.x, transform.position.y, targetPos.z));
		if (Time.time < lastAttackTime + ATTACK_DELAY)
			return;
		lastAttackTime = Time.time;
		if (isRanged) {
			arrowCount--;
			// The arrow in the quiver, if there is one, flies at the target's chest.
			Arrow arrow = GetComponentInChildren<Arrow>();
			if (arrow != null)
				arrow.Shoot(targetPos + Vector3.up);
		}
		myTarget.SendMessage("OnDamage", baseHit);
	}

	// Walks to the zone's stand point, faces its look-at point and works there for its duration.
	void Work(bool arrived) {
		if (myZone == null || (workEndTime > 0.0f && Time.time > workEndTime)) {
			StopWork();
			Roam();
		} else if (workEndTime == 0.0f) {
			if (arrived) {
				transform.LookAt(new Vector3(myZone.lookAtPoint.x, transform.position.y, myZone.lookAtPoint.z));
				workEndTime = Time.time + myZone.duration;
			}
		} else if (Time.time > lastImpactTime + 1.0f) {
			lastImpactTime = Time.time;
			myZone.Impact();
		}
	}

	// Outside waves a villager takes the first free work zone.
	bool TakeWork() {
		if (tag != "Villager")
			return false;
		foreach (WorkZone zone in workZoneList) {
			if (!zone.InUse && !TownCenter.isUnderAttack) {
				zone.InUse = true;
				myZone = zone;
				workEndTime = 0.0f;
				myState = State.work;
				myAgent.speed = maxSpeed * 0.5f * speedFactor;
				myAgent.SetDestination(zone.standPoint);
				return true;
			}
		}
		return false;
	}

	void StopWork() {
		if (myZone != null)
			myZone.InUse = false;
		myZone = null;
	}

	void Roam() {
		Vector3 point = homePosition;
		point.x += Random.Range(-roamRadius, roamRadius);
		point.z += Random.Range(-roamRadius, roamRadius);
		myState = State.roam;
		myAgent.speed = maxSpeed * 0.5f * speedFactor;
		myAgent.SetDestination(point);
	}

	void DropTarget() {
		myTarget = null;
		Roam();
		// The next living one still in range is taken.
		if (myAgro != null) {
			foreach (GameObject go in myAgro.inRangeList) {
				if (go != null)
					OnAgro(go);
			}
		}
	}

	// A villager hurt past its courage runs home instead of fighting.
	bool IsAfraid() {
		return tag == "Villager" && myHealth.current < myHealth.max * (1.0f - courage);
	}

	public void SetDestination(Vector3 point) {
		myState = State.move;
		myAgent.speed = maxSpeed * speedFactor;
		myAgent.SetDestination(point);
	}

	// Holding a bow means having one.
	public void SetWeapon(WeaponType weapon) {
		myWeapon = weapon;
		if (weapon == WeaponType.bow)
			hasBow = true;
	}

	/// <summary>
	/// Each level adds 10% of the base maximum health, as AiToon does, and heals fully.
	/// </summary>
	public void SetLevel(int level) {
		myLevel = level;
		myHealth.SetMaxHealth(baseMaxHealth + level * HEALTH_PER_LEVEL * baseMaxHealth);
	}

	void OnAgro(GameObject go) {
		if (myTarget != null || go.GetComponent<Health>().isDead || IsAfraid())
			return;
		StopWork();
		myTarget = go;
		myState = State.attack;
	}

	void OnHurt(Hit hit) {
		if (tag != "Villager")
			return;
		TownCenter.Instance.AICallForHelp(transform.position);
		if (IsAfraid()) {
			StopWork();
			myTarget = null;
			SetDestination(homePosition);
			myState = State.flee;
		}
	}

	void OnKilledTarget(GameObject victim) {
		string victimName = victim.name.Replace("(Clone)", "");
		int count;
		killStats.TryGetValue(victimName, out count);
		killStats[victimName] = count + 1;
		DropTarget();
	}

	void OnWaveStart() {
		if (myState == State.work) {
			StopWork();
			myState = State.idle;
		}
	}

	void OnBuilt() {
		if (myState == State.idle)
			TakeWork();
	}

	void GiveBow() {
		SetWeapon(WeaponType.bow);
	}

	// Conditions are taken as AiToon takes them: one whose every damage is within our resistance is ignored,
	// one of a second or less hurts once, and the rest are suffered each second while they last.
	public void OnApplyCondition(Condition cond) {
		if (myHealth.isDead)
			return;
		int count = conditions.Count;
		Damage[] damages = cond.FindDamageEffects();
		if (damages.Length > 0 && System.Array.TrueForAll(damages, d => myHealth.GetResistance(d.type) >= d.amount)) {
			Debug.Log("Resist condition.");
			return;
		}
		if (cond.duration > 1.0f)
			conditions.Add(new Condition(cond));
		else if (!myHealth.OnDamage(new Hit(cond.sourceGO, cond.GetDamageEffects())))
			return;
		SetSpeedFactor(Mathf.Min(speedFactor, cond.GetMovementSpeed()));
		if (count == 0)
			StartCoroutine(SufferConditions());
	}

	// Each second the worst condition of each type hurts, and the worst movement factor of them all holds.
	IEnumerator SufferConditions() {
		while (conditions.Count > 0 && !myHealth.isDead) {
			conditions.RemoveAll(c => !c.IsActive());
			Dictionary<Condition.ConditionType, Condition> worst = new Dictionary<Condition.ConditionType, Condition>();
			foreach (Condition cond in conditions) {
				if (!worst.ContainsKey(cond.conditionType) || cond.amount > worst[cond.conditionType].amount)
					worst[cond.conditionType] = cond;
			}
			float factor = 1.0f;
			foreach (Condition cond in worst.Values) {
				Hit hit = new Hit(cond.sourceGO, cond.GetDamageEffects());
				if (hit.damageArray.Length > 0 && !myHealth.OnDamage(hit))
					yield break;
				factor = Mathf.Min(factor, cond.GetMovementSpeed());
			}
			SetSpeedFactor(factor);
			// The loop ends as soon as none is left, as OnApplyCondition's count of zero assumes.
			if (conditions.Count == 0)
				yield break;
			yield return new WaitForSeconds(1.0f);
		}
	}

	// The agent keeps its pace (half while roaming or going to work) times the factor, and stops under 0.01.
	void SetSpeedFactor(float factor) {
		speedFactor = factor;
		myAgent.speed = maxSpeed * speedFactor * (myState == State.roam || myState == State.work ? 0.5f : 1.0f);
		if (speedFactor < 0.01f)
			myAgent.Stop();
		else
			myAgent.Resume();
	}

	public virtual void OnDie(GameObject killedBy) {
		StopWork();
		myTarget = null;
		myAgent.Stop();
		myAgent.enabled = false;
		collider.enabled = false;
		if (ragdollPrefab != null) {
			GameObject ragdoll = Instantiate(ragdollPrefab, transform.position, transform.rotation) as GameObject;
			ragdoll.GetComponent<RagdollSync>().SyncToObject(transform);
		}
	}
}
