using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(Health))]

public class MobAI : MonoBehaviour {
	/// <summary>
	/// Seconds without progress toward a roam point before a new point is picked.
	/// </summary>
	const float MAX_TIME_AT_POINT = 2f;

	// Optional custom name, otherwise generated
	public string shortName;
	private bool isDead;

	// HEALTH
	private Health myHealth;
	
	//MOVEMENT, THIS IS HEAVILY DEPENDANT ON THE NAVMESH AI SYSTEM
	private SetAniState myState;
	public Vector3 homePosition = Vector3.zero;
	Vector3 destinationPoint;
	//This is Agro.
	public GameObject myTargetObject;
	NavMeshAgent myAgent;
	float maxSpeed;
	public float roamRadius = 8f;
	public float roamDelay = 5f;
	public float speedFactor = 1.0f;	// Our speed multiplier
	public float turnSpeed = 4.0f;
	float roamTimer;
	float targetedTime;
	public float maxAgroRange = 20.0f;	// If our target gets this far away we stop following them...
	public float meleeRange = 2.0f;
	float lastDistance;
	float timeAtPoint;

	//SOUND
	private ToonAudio myAudio;

	//TRANSFORM, CACHED FOR EFFICIENCY
	private Transform myTransform;
	private GameObject myMinimapIcon;
	private GameObject myAgro;
	private GameObject ignoreTarget;

	//COMBAT
	private string[] prefixNames = new string[] { "Smelly", "Bloody", "Ugly", "Stupid" };
	private string[] suffixNames = new string[] { "One", "Basher", "Clubfoot", "One-eye", "Bigtooth", "Arm", "Legs" };
	MeleeWeaponTrail myWeaponTrail;
	// Melee Damage
	public Hit baseHit = new Hit(10f);
	
	// References
	private Collider myCollider;

	void Start () {
		// Cache our stuff
		myState = GetComponent<SetAniState>();
		myHealth = GetComponent<Health>();
		myAgent = GetComponent<NavMeshAgent>();
		myAudio = GetComponent<ToonAudio>();
		myTransform = transform;
		myWeaponTrail = GetComponent<MeleeWeaponTrail>();
		myCollider = GetComponent<Collider>();
		Transform minimapMarker = myTransform.FindChild("minimap-marker-enemy");
		myMinimapIcon = minimapMarker != null ? minimapMarker.gameObject : null;
		if (myMinimapIcon) {
			myMinimapIcon.transform.position = myMinimapIcon.transform.position + new Vector3(0f, 30f, 0);
			myMinimapIcon.SetActive(true);
		}
		Transform agro = myTransform.FindChild("Agro");
		myAgro = agro != null ? agro.gameObject : null;
		if (myAgro != null) {
			myAgro.SetActive(true);
		}

		// Vector3.zero means "unset", so a mob actually placed at the origin is homed on
		// TownCenter instead.
		if (homePosition == Vector3.zero) {
			homePosition = GameObject.Find("TownCenter").transform.position;
		}

		maxSpeed = myAgent.speed;

		// Use a generic (and random) name if one wasn't provided...
		if (shortName == string.Empty)
			shortName = prefixNames[UnityEngine.Random.Range(0, prefixNames.Length)] + " " + suffixNames[UnityEngine.Random.Range(0, suffixNames.Length)];

		baseHit.source = gameObject;
	}
	
//	This method maps somewhat onto "OnHurt()" elsewhere, it is invoked whenever this MobAI has taken damage
	void OnDamage(Hit hit) {
		// isDead is set from the damage path, and Update stops doing anything from the next frame
		// on.
		if (myHealth.isDead) {
			isDead = true;
		}

		// In case we are roaming, we don't want to lose our agro...
		if (myTargetObject == null && hit.source != null) {
			TargetObject(hit.source);
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Make sure we aren't dead!!!
		if (isDead) {
			return;
		}
		
		// Move to current navigate point if we can...
		if (myAgent.enabled) {
			if (myTargetObject == null) {
				// A target ignored by ReturnToHome can draw aggro again 5 s after it was last
				// targeted.
				if (ignoreTarget != null && Time.time > targetedTime+5f) {
					ignoreTarget = null;
				}
				
				// Check for roaming...
				if (roamTimer <= 0.0f)
					RandomRoam();
				// (If we have reached our roaming destination and we aren't walking
				// to a new random location, then we are idle for some time)
				if (!(myAgent.remainingDistance > myAgent.stoppingDistance)) {
					// See if we should roam
					roamTimer -= Time.deltaTime;
				} else {
					// Check to see if we are stuck
					if (Mathf.Abs(lastDistance - myAgent.remainingDistance) < 0.009f) {
						timeAtPoint += Time.deltaTime;
						if (timeAtPoint > MAX_TIME_AT_POINT) {
							// Try roaming again so we are unstuck!
							RandomRoam();
						}
					}
					else {
						lastDistance = myAgent.remainingDistance;
						timeAtPoint = 0.0f;
					}
				}
			}
			else {
				// Are we going home?
				float distanceFromHome = Vector3.Distance(myTargetObject.transform.position, homePosition);
				// This is a leash. A target more than maxAgroRange from home is dropped, but only
				// after at least 5 s of chase.
				if (distanceFromHome > maxAgroRange && Time.time > targetedTime + 5f) {
					ReturnToHome();
					return;
				}
				
				
				// This uses a strict < where Attack uses >, so the destination does not follow the
				// target in the attackMax state itself.
				if ((int)myState.toonState < (int)ToonState.attackMax)
					myAgent.destination = myTargetObject.transform.position;
				
				
				float distance = Vector3.Distance(myTransform.position, myTargetObject.transform.position);
				if (distance < maxAgroRange) {
					if (distance < meleeRange) {
						float turnDist = Vector3.Angle(myTargetObject.transform.position - myTransform.position, myTransform.forward);
						
						// Check to see if we are aligned to the target for melee attacks
						if (Mathf.Abs(turnDist) > 30) {
							return;
						}
							
						Attack();
						
					}
					else {
						//this is code that causes the Mob to track towards the Agrod player
						myAgent.speed = maxSpeed;
						myAgent.destination = myTargetObject.transform.position;
						Debug.DrawLine(myTransform.position, myTargetObject.transform.position);
					}
				}
				else {
					LostTarget();
				}
			}
		}

	}

	void LostTarget() {
		// We walk to the target's last position at quarter speed and resume roaming after
		// roamDelay.
		myAgent.speed = maxSpeed * 0.25f;
		myAgent.destination = myTargetObject.transform.position;
		timeAtPoint = 0f;
		roamTimer = roamDelay;
		myTargetObject = null;
		ignoreTarget = null;
	}
	
	void ReturnToHome() {
		myAgent.speed = maxSpeed * 0.5f;
		myAgent.destination = homePosition;
		timeAtPoint = 0f;
		roamTimer = roamDelay;
		if (myTargetObject != null) {
			// Remembering the target keeps OnAgro from re-acquiring it at once, until the 5 s
			// check in Update clears it.
			ignoreTarget = myTargetObject;
			myTargetObject = null;
			targetedTime = Time.time;
		}
	}
	
	// Start roaming to a new destination (sets the NavMeshAgent's destination)
	void RandomRoam() {
		if (!myAgent.enabled) // Check to see if the agent is enabled. It will not be enabled when dead.
			return;
		myState.SetState(ToonState.walk);
		Vector3 newDest = homePosition;
		newDest.x += UnityEngine.Random.Range(-roamRadius, roamRadius);
		newDest.z += UnityEngine.Random.Range(-roamRadius, roamRadius);
		myAgent.SetDestination(newDest);
		myAgent.speed = maxSpeed * 0.5f * speedFactor;
		roamTimer = UnityEngine.Random.Range(roamDelay / 2.0f, roamDelay);
	}

	
	// this method maps somewhat to "OnAgro" elsewhere, it is invoked when a player or villager enters the Agrobox
	void OnAgro(GameObject go) {
		// If we are already pursuing someone, ignore other agro
		if (myTargetObject != null)
			return;
		if (go == ignoreTarget)
			return;
		// Only Player and Villager tags cause aggro here. Damage from any source still targets
		// through OnDamage.
		if (go.tag == "Player" || go.tag == "Villager") {
			TargetObject(go);
		}
	}
	
	void TargetObject(GameObject go) {
		myAudio.PlayClip(myAudio.clips.agro, 1f);
		myTargetObject = go;
		myAgent.destination = myTargetObject.transform.position;
		targetedTime = Time.time;
		ignoreTarget = null;
	}

	void Attack () {
		if ((int)myState.toonState > (int)ToonState.attackMax)
			return;
		
		// Setting the destination to our own position halts the agent during the swing.
		myAgent.destination = myTransform.position;
		
		// See if our target is still alive...
		Health targetHealth = myTargetObject.GetComponent<Health>();
		if (targetHealth.isDead) {
			LostTarget();
			return;
		}
		
		float clipLength = myState.RandomMeleeAttack();
		myWeaponTrail.Emit = true;
		myWeaponTrail.emitTime = clipLength;
		
		
		// Damage lands at 80% of the attack clip's length.
		StartCoroutine(DealDamage(myTargetObject, baseHit, clipLength*0.8f)); // 0.8 is the delay factor for animation that seems to work

		myAudio.PlayClip(myAudio.clips.attackMelee, 1f);
		if (Random.value > 0.7f) {
			myAudio.SayClip(myAudio.clips.attackVoiceFast, 1f);
		}
	}

	IEnumerator DealDamage(GameObject go, Hit hit, float delay) {
		
		if (go != null) {
			yield return new WaitForSeconds(delay);
			if (go != null) {
				Health targetHealth = go.GetComponent<Health>();
				// Both sides must still be alive at impact. The target must have a Health
				// component.
				if (!myHealth.isDead && !targetHealth.isDead) {
					go.SendMessage("OnDamage", hit);
				}
			}
		}
	}

	void RotateToTarget() {
		Quaternion rotation = myTransform.rotation;	// remember our rotation;
		myTransform.LookAt(new Vector3(myTargetObject.transform.position.x,
		                               myTransform.position.y,
		                               myTargetObject.transform.position.z));
		// Turning blends by turnSpeed times deltaTime. For example, at 60 fps about 4/60 of the
		// remaining angle is covered each frame.
		myTransform.rotation = Quaternion.Slerp(rotation, myTransform.rotation, turnSpeed * Time.deltaTime);
	}

	void OnKilledTarget(GameObject targetGO) {
		// Check to see if we killed our target
		if (targetGO == myTargetObject) {
			// Targeted object killed so cancel agro
			LostTarget();
		}
	}
	
	void OnDie(GameObject killByObject) {
		myAudio.PlayClip(myAudio.clips.die, 1f);
		myState.SetState(ToonState.die);
		myAgent.Stop();
		myAgent.enabled = false;
		myCollider.enabled = false;
		if (myMinimapIcon != null) {
			Destroy(myMinimapIcon);
		}
	}
}
