using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// An AI controlled toon. This AI will wander its home position, attacking
// when an enemy is within aggro range.
[RequireComponent(typeof(AudioSource))]
public class AiToon : MonoBehaviour {
	private const float HEALTH_PER_LEVEL = 0.1f;
	private const float ROAM_SPEED = 0.1f;

	public int experence;
	public int level;
	public int levelMax;
	public ToonAudioClips soundFXs;

	public string mobName;
	public MobType mobType;

	public enum MobType {
		Hostile,
		Undead,
		Demon,
		Animal,
		Human
	}

	// groupID is used to identify a Toon as a member of a group fighting a NPC
	public int groupID;

	public GameObject bloodPrefab;

	public float turnSpeed = 10.0f;		// How quickly we turn to face our target in degrees per second
	public float dieSinkDelay = 10.0f;	// How many seconds to wait after dying before sinking
	public float dieDestroyDelay = 15.0f;	// How many seconds to wait before destroying our body

	public float attackRange = 1.4f;		// How close we have to be to attack
	public float attackDelay = 1.0f;		// Minimum time between attack in seconds

	public Hit baseHit = new Hit(5.0f);			// Essentially our attack strength
	public float criticalHitChance = 0.05f;		// How often to deal critical damage
	public float criticalHitBonus = 2.0f;		// How much extra critical damage to deal

	// Roaming variables
	public float roamRange = 5.0f;			// The range we can walk when roaming
	public float roamDelay = 5.0f;			// Time in seconds between roams
	private Vector3 homePosition;			// Our center position when roaming
	private float roamTimer;				// When our next roam will occur

	private SFX _sfx;
	private Health _health;
	private Energy _energy;

	private AudioSource _toonAudioSource;
	private ToonState _toonState;
	private Animation _animation;
	private bool isDead;

	private Collider _collider;

	private Transform _myTrans;				// Useful to cache the transform
	private GameObject targetGO;

	private NavMeshAgent _agent;			// The NavMeshAgent used for moving the toon
	private float maxSpeed;					// Max speed, used to ajust agent when following
	private float maxTurn;					// Max turn, used to ajust agent when following

	public List<Condition> conditions = new List<Condition>();
	[HideInInspector]
	public Condition worstCondition;		// The current worst condition
	// The current worst conditions, one per condition type
	[HideInInspector]
	public Dictionary<Condition.ConditionType, Condition> worstConditions = new Dictionary<Condition.ConditionType, Condition>();

	private float speedFactor = 1.0f;		// Movement speed adjustment based on conditions

	void Awake() {
		_collider = GetComponent<Collider>();
		if (mobName == string.Empty)
			mobName = gameObject.name;

		// Pick a random level
		if (levelMax > level) {
			// The int overload of Random.Range excludes its upper bound, so the +1 lets levelMax
			// itself be rolled.
			level = Random.Range(level, levelMax + 1);
			// Experience is jittered by about ±10%, then scaled by level. For example, 100 becomes
			// 90..109, and at level 2 of levelMax 4 it is multiplied by 3/5, so 100 gives 60.
			int variance = (int)(experence * 0.1f);
			experence = Random.Range(experence - variance, experence + variance);
			experence = (int)(experence * ((level + 1.0f) / (levelMax + 1)));
		}

		_health = GetComponent<Health>();
		// Each level adds 10% of the base maximum health. For example, a base of 100 at level 3
		// gives 130.
		_health.max = _health.max + (level * (HEALTH_PER_LEVEL * _health.max));
		_health.current = _health.max;

		_sfx = GameObject.Find("SFXObject").GetComponent<SFX>();

		_toonAudioSource = GetComponent<AudioSource>();							// Cache the toon's audio source component

		_myTrans = transform;													// Cache the transform for efficiency

		_animation = animation;													// Cache the animation
		_toonState = ToonState.alert;											// Start off in an alert state

		_agent = GetComponent<NavMeshAgent>();					// Get our NavMeshAgent
		baseHit.source = gameObject;												// The object that creates the Hit
		homePosition = transform.position;										// Our home position
		maxSpeed = _agent.speed;												// Save our default speed
		maxTurn = _agent.angularSpeed;												// Save our default angular speed
	}

	void OnHurt(Hit hit) {
		if (!isDead)
			_toonAudioSource.PlayOneShot(soundFXs.RandomClip(soundFXs.takeDamage));
		if (bloodPrefab != null)
			Instantiate(bloodPrefab, _myTrans.position, Quaternion.identity);
		// Being hurt only picks a new target when we are not already chasing one.
		if (targetGO == null && hit.source != null)
			Pursue(hit.source);
	}

	void OnAgro(GameObject go) {
		// If we are already pursuing someone, ignore other agro
		if (isDead)
			return;
		if (targetGO != null)
			return;

		// Make sure player is not already dead
		Health particpanent = go.GetComponent<Health>();
		if (particpanent == null || particpanent.isDead)
			return;
		
		Pursue(go);
	}

	void Pursue(GameObject target) {
		_toonAudioSource.PlayOneShot(soundFXs.RandomClip(soundFXs.agro));
		targetGO = target;

		// Set agent's speed based on our speedFactor
		_agent.speed = maxSpeed * speedFactor;
		_agent.destination = target.transform.position; // Set the NavMeshAgent's destination
	}

	void OnAgroExit(GameObject go) {
		// Our target went out of agro range
		if (targetGO != null && go == targetGO) {
			// Losing a target moves the roaming centre to where the target was, so we wander
			// around that spot from now on.
			homePosition = targetGO.transform.position;
			targetGO = null;
		}
	}

	// If the target we are following dies, stop following and attacking...
	void OnKilledTarget() {
		targetGO = null;

		// NavMeshAgent is disabled if dead, so check
		if (_agent.enabled)
			_agent.Stop();
		RandomRoam();
	}

	void OnDie(GameObject killer) {
		// Make sure our conditions don't falsely effect a dead object
		conditions.Clear();
		// With the list emptied, this pass resets speedFactor to 1 and calls AdjustSpeeds while
		// the agent is still enabled. It must run before the agent is disabled below.
		ApplyConditonsEffects();

		animation.CrossFade("die");

		// Disable NavMeshAgent
		_collider.enabled = false;
		_agent.enabled = false;
		_animation.enabled = true;	// Critical for the body decay (i.e. animating off the ground)

		// Play sound effect
		_toonAudioSource.PlayOneShot(soundFXs.RandomClip(soundFXs.die));

		// Set dead flag
		isDead = true;

		StartCoroutine(DelayedDestroySelf());
	}

	IEnumerator DelayedDestroySelf() {
		// startTime is taken before the sink delay, so sinking lasts dieDestroyDelay minus
		// dieSinkDelay (5 s with the defaults). If dieDestroyDelay is not larger, the body is
		// destroyed without sinking.
		float startTime = Time.time;

		// Sink body after a delay...
		yield return new WaitForSeconds(dieSinkDelay);
		while (Time.time < startTime + dieDestroyDelay) {
			transform.Translate(new Vector3(0, -1f * Time.deltaTime, 0));
			yield return new WaitForSeconds(0.05f);
		}
		Destroy(gameObject);
	}

	void Update() {
		if (isDead)
			return;

		// Choose what to do...
		if (targetGO != null) {
			Health targetHealth = targetGO.GetComponent<Health>();
			// A target with no Health component counts the same as a dead one. It is dropped and
			// we go back to roaming.
			if (targetHealth == null || targetHealth.isDead) {
				targetGO = null;
				RandomRoam();
				return;
			} else {
				// Rotate to face our target (but not on the y axis)
				Vector3 targetPos = targetGO.transform.position;		// Temporary variable for efficiency
				Vector3 myPos = transform.position;						// Temporary variable for efficiency
				targetPos.y = myPos.y;			// Make sure our target is on our same Y axis (we want to rotate on
												// our Y axix only
				// Only rotate if we aren't already looking at the target (or else we get strange errors)
				if ((targetPos - myPos) != Vector3.zero) {
					Quaternion targetRotation = Quaternion.LookRotation(targetPos - myPos);
					// Turning scales with speedFactor, so a fully slowed toon (factor 0) does not
					// turn at all.
					_myTrans.rotation = Quaternion.Slerp(_myTrans.rotation, targetRotation, Time.deltaTime * turnSpeed * speedFactor);
				}
				
				// See if we want to attack
				float distance = Vector3.Distance(targetPos, _myTrans.position);
				// This relies on the ToonState order: states above attackMax are busy states. They
				// block new attacks and new destinations until SetAnimationState returns us to
				// alert.
				if (distance <= attackRange && (int)_toonState<= (int)ToonState.attackMax) {
					if (!targetHealth.isImmune) {
						// For some reason our Agent is still moving during the attack,so turn it off!
						_agent.Stop();
						RandomAttack();
					}
				} else if ((int)_toonState <= (int)ToonState.attackMax) {
					_agent.SetDestination(targetGO.transform.position);
				}
			}
		} else {
			// Not pursuing anyone, so do whatever

			// Check for roaming...
			if (roamTimer <= 0.0f)
				RandomRoam();

			// (If we have reached our roaming destination and we aren't walking
			// to a new random location, then we are idle for some time)
			if (!(_agent.remainingDistance > _agent.stoppingDistance)) {
				// See if we should roam
				roamTimer -= Time.deltaTime;
			}
		}

		// Set animation state based on velocity
		SetAnimationState();
	}

	public void OnApplyCondition(Condition cond) {
		// The count is taken before the new condition is added. Zero means the SufferConditions
		// loop is not running and has to be started.
		int count = conditions.Count;
		if(IsResistCondition(cond)) {
			Debug.Log("Resist condition.");
			return;
		}
		NewCondition(cond);
		//if condition.count == 0 then the IE that iterates and applies is not running
		if (count == 0) {
			StartCoroutine(SufferConditions());
		}
	}
	/// <summary>
	/// A condition is resisted only when every damage effect is at or below our resistance for its
	/// type. A condition with no damage effects is never resisted.
	/// </summary>
	bool IsResistCondition(Condition cond) {
		Damage[] damageStats = cond.FindDamageEffects();
		// Does this condition have any damage conditions?
		if(damageStats.Length == 0) {
			return false;
		}
		// Now check the resistance levels of the hit
		foreach(Damage damage in damageStats) {
			if (_health.GetResistance(damage.type) < damage.amount) {
				return false;
			}
		}
		return true;
	}
	// Repeatedly apply the condition effects until we are dead or all conditions are gone
	IEnumerator SufferConditions() {
		// The first tick happens immediately, and later ticks follow every 1 s.
		while (conditions.Count > 0) {
			ApplyConditonsEffects();
			// The loop ends as soon as none is left, as OnApplyCondition's count of zero assumes.
			if (conditions.Count == 0)
				yield break;
			yield return new WaitForSeconds(1.0f);
			if (_health.isDead) {
				conditions.Clear();
				speedFactor = 1.0f;	// Reset the speed factor (since we aren't doing our worst anymore)
				yield break;
			}
		}
	}
	
	private void NewCondition(Condition cond) {
		// If this condition doesn't have a duration, just apply the damage and be done...
		if (cond.duration <= 1.0f) {
			Hit hit = new Hit(cond.sourceGO, cond.GetDamageEffects());
			if(!_health.OnDamage(hit)) {
				return;
			}
		} else {
			conditions.Add(new Condition(cond));
		}
		// Do we need to update our speed?
		float newSpeedFactor = Mathf.Min(speedFactor, cond.GetMovementSpeed());
		if (newSpeedFactor != speedFactor) {
			speedFactor = Mathf.Min(speedFactor, newSpeedFactor);
		}
		AdjustSpeeds();
		
		// Any new conditions modify our worst condition stats
		UpdateWorstCondition();
	}
	
	/// <summary>
	/// The strongest condition per type is chosen by amount, and on ties the earlier one is kept.
	/// worstCondition stays null unless some amount is above 0.
	/// </summary>
	private void UpdateWorstCondition() {
		worstCondition = null;
		worstConditions.Clear();
		// Get the worst conditions, one per type of condition
		float worstConditionDamage = 0.0f;
		foreach (Condition cond in conditions) {
			// Since not all conditions have damage effects, we need to hold their worst affect value as a speed
			// reduction.
			if (worstConditions.ContainsKey(cond.conditionType)) {
				// This condition type already has a condition, compare it to the current condition.
				if (cond.amount > worstConditions[cond.conditionType].amount) {
					worstConditions[cond.conditionType] = cond;
				}
			} else {
				// This is the first instance of this type of condition.
				worstConditions.Add(cond.conditionType, cond);
			}
			// Of all the conditions, we need the most powerful for the worstCondition for damage taken.
			if (worstConditionDamage < cond.amount) {
				worstConditionDamage = cond.amount;
				worstCondition = cond;
			}
		}
	}
	
	private void ApplyConditonsEffects() {
		// Iterating over a copy lets expired conditions be removed without invalidating the
		// enumerator.
		foreach (Condition cond in conditions.ToArray()) {
			if (!cond.IsActive()) {
				conditions.Remove(cond);
			}
		}
		UpdateWorstCondition();
		
		// Apply effects of our conditions
		float newSpeedFactor = 1.0f;
		// Only the strongest condition of each type deals damage and slows us, so several
		// conditions of one type do not stack.
		foreach (Condition cond in worstConditions.Values) {
			// First check for things that do damage...
			Hit hit = new Hit(cond.sourceGO, cond.GetDamageEffects());
			// Returning here skips the speed update for this tick.
			if (!(hit.damageArray.Length == 0) && !_health.OnDamage(hit))
				return;
			
			// Now check for things that change our speed...
			newSpeedFactor = Mathf.Min(newSpeedFactor, cond.GetMovementSpeed());
		}
		// Do we need to update our speed?
		if (newSpeedFactor != speedFactor) {
			speedFactor = newSpeedFactor;
			AdjustSpeeds();
		}
	}

	// Start roaming to a new destination (sets the NavMeshAgent's destination)
	private void RandomRoam() {
		if (!_agent.enabled) // Check to see if the agent is enabled. It will not be enabled when dead.
			return;
		Vector3 newDest = homePosition;
		// Offsets are picked independently on X and Z, so roam targets fall in a square of side 2
		// × roamRange around home.
		newDest.x += UnityEngine.Random.Range(-roamRange, roamRange);
		newDest.z += UnityEngine.Random.Range(-roamRange, roamRange);
		_agent.SetDestination(newDest);
		// Roaming uses 10% of the pursuit speed. For example, a maxSpeed of 3.5 gives 0.35, before
		// speedFactor.
		_agent.speed = maxSpeed * ROAM_SPEED * speedFactor;
		// The idle time is uniform between half of roamDelay and the full roamDelay. It only
		// counts down once the agent has arrived.
		roamTimer = UnityEngine.Random.Range(roamDelay / 2.0f, roamDelay);
	}
	
	void RandomAttack() {
		// When speedFactor is below 0.1, no attack is made at all.
		if (speedFactor < 0.1) // Terrible conditions, attack nothing
			return;
		if (nextAttackTime > Time.time)
			return;
		
		// The cooldown grows as we slow. For example, with attackDelay 1 and speedFactor 0.5, the
		// next attack waits 1.5 s.
		nextAttackTime = Time.time + attackDelay + (attackDelay * (1f-speedFactor));
		
		bool attack = true;
		float clipLength = 0.5f;
		
		float criticalFactor = 1.0f;
		// Random.value lies in [0, 1], so with the default 0.05 about 5% of attacks are critical.
		if(UnityEngine.Random.value >= (1d-criticalHitChance))
			criticalFactor = criticalHitBonus;
		
		// This picks 0, 1 or 2, since the int upper bound is excluded.
		int randomInt = UnityEngine.Random.Range(0, 3);
		switch (randomInt) {
		case 0:	// Melee: 1 long strike
			_animation.CrossFade("attack1");
			clipLength = PlayRandomClip(_sfx._fastAttackMelee);
			_toonState = ToonState.attack;
			// Damage lands at 85% of the sound clip's length, so it lines up with the swing.
			StartCoroutine(DealDamage(targetGO, baseHit*criticalFactor, clipLength*0.85f)); // 0.85 is the delay factor for animation that seems to work
			break;
		case 1:	// Melee: 2 quick strikes
			_animation.CrossFade("attack2");
			clipLength = PlayRandomClip(_sfx._slowAttackMelee);
			StartCoroutine(DelayedPlayRandomClip(_sfx._slowAttackMelee, clipLength));
			_toonState = ToonState.attack;
			// Two hits of 0.6 each, 1.2× in total. For example, a baseHit of 5 gives 3 and then 3
			// more 0.25 s later, both times criticalFactor.
			StartCoroutine(DealDamage(targetGO, baseHit*criticalFactor*0.6f, clipLength));
			StartCoroutine(DealDamage(targetGO, baseHit*criticalFactor*0.6f, clipLength+0.25f));
			break;
		case 2:	// Melee: 1 medium strike
			_animation.CrossFade("attack3");
			_toonState = ToonState.attack;
			clipLength = PlayRandomClip(_sfx._fastAttackMelee);
			StartCoroutine(DealDamage(targetGO, baseHit*criticalFactor, clipLength*0.85f));
			break;
		}
		
		if (attack) {
			PlayRandomClip(soundFXs.attackMelee);
		} else {
			PlayRandomClip(soundFXs.attackRanged);
		}
		
		// Randomly play a voice clip
		if (Random.value > 0.7f) {
			if (attack) {
				PlayRandomClip(soundFXs.attackVoiceFast);
			} else {
				PlayRandomClip(soundFXs.attackVoiceSlow);
			}
		}
	}

	// Wait delay seconds then apply the hit on the game object
	IEnumerator DealDamage(GameObject go, Hit hit, float delay) {

		if (go != null) {
			yield return new WaitForSeconds(delay);
			if (go != null) {
				// Unity's == reports a destroyed object as null, so a target removed during the
				// wait takes no damage. An attacker that has died meanwhile deals none either.
				if (!_health.isDead)
					go.SendMessage("OnDamage", hit);
			}
		}
	}

	float PlayRandomClip(AudioClip[] clipArray) {
		// With an empty array this returns 0, so the delayed damage based on the clip length lands
		// almost at once.
		if (clipArray.Length == 0)
			return 0.0f;
		AudioClip ac = clipArray[Random.Range(0, clipArray.Length)];
		_toonAudioSource.PlayOneShot(ac);
		return ac.length;
	}

	IEnumerator DelayedPlayRandomClip(AudioClip[] clipArray, float delaySecs) {
		if (delaySecs > 0)
			yield return new WaitForSeconds(delaySecs);
		PlayRandomClip(clipArray);
	}




	private float nextAttackTime;		// How soon we can attack

	private void SetAnimationState() {
		// Only non-busy states are driven by velocity. Busy attack states wait below for their
		// animation to finish.
		if ((int)_toonState <= (int)ToonState.attackMax) {
			// Half of maxSpeed or more plays run, more than 0.2 plays walk, and anything else is
			// idle.
			if (_agent.velocity.magnitude >= maxSpeed * 0.5f) {
				if (_toonState != ToonState.run) {
					GetComponent<Animation>().CrossFade("run");
					_toonState = ToonState.run;

				}
				// Run playback follows the actual speed. For example, a velocity of 3 with an
				// agent speed of 3 and speedFactor 1 plays at 1.1.
				animation["run"].speed = (_agent.velocity.magnitude / _agent.speed) + (ROAM_SPEED * speedFactor);
			} else if (_agent.velocity.magnitude > 0.2f) {
				if (_toonState != ToonState.walk) {
					_toonState = ToonState.walk;
					GetComponent<Animation>().CrossFade("walk");
				}
				// (We want the 'walk' to show a little even if we are traveling really slow (i.e. hit by an ice spell)
				animation["walk"].speed = 0.5f + ((_agent.velocity.magnitude / _agent.speed) * speedFactor);
			} else {
				_toonState = ToonState.idle;
				GetComponent<Animation>().CrossFade("alert");
			}
		} else if (!_animation.isPlaying && !isDead) {
			_animation.Play("alert");
			_toonState = ToonState.alert;
		}
	}

	// Called to adjust our move speed / turn speed and also to freeze us (i.e. DOT slow / freeze spells or frozen terrain)
	private void AdjustSpeeds() {
		// If we are pursuing, use our original speed update our movement speed factors with that
		if (targetGO != null) {
			_agent.speed = maxSpeed * speedFactor;
			_agent.angularSpeed = maxTurn * speedFactor;
		} else {
			// Not pursuing, so make sure to adjust our movement speed to our maxed roaming speed
			_agent.speed = maxSpeed * ROAM_SPEED * speedFactor;
			_agent.angularSpeed = maxTurn * ROAM_SPEED * speedFactor;
		}

		// Check to see if we should freeze us in place (i.e. frozen terrain)
		if (speedFactor < 0.01){
			if (_agent.enabled)
				_agent.Stop(true);
			_animation.enabled = false;
		} else {
			if (_agent.enabled)
				_agent.Resume();
			_animation.enabled = true;
		}
	}
}
