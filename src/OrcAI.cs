using UnityEngine;
using System.Collections;

[RequireComponent(typeof(NavMeshAgent))]
[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Health))]
public class OrcAI : MonoBehaviour {
	public float roamRadius = 8;
	public float roamDelay = 5;
	public Vector3 homePosition = Vector3.zero;
	public float speedFactor = 1;
	public float turnSpeed = 4f;
	public float maxAgroRange = 20;
	public float meleeRange = 2;
	public string shortName;
	
	// so randomized orcs don't all have the same name
	private string[] prefixNames = new string[]{ "Smelly", "Bloody", "Ugly", "Stupid" };
	private string[] suffixNames = new string[]{ "One", "Basher", "Clubfoot", "One-eye", "Bigtooth", "Arm", "Legs" };
	
	public Hit baseHit = new Hit(10);

	private const float MAX_TIME_AT_POINT = 2;
	
	private float currentSpeed;

	private bool isDead = false;
	private Health myHealth;
	private Animator myAnimator;
	public GameObject myTargetObject;
	private NavMeshAgent myAgent;
	private float maxSpeed;
	private float roamTimer;
	/// <summary>
	/// Set when a target is picked or dropped. Both 5-second windows in Update are measured from
	/// it.
	/// </summary>
	private float targetedTime;
	
	// used for unstucking
	private float lastDistance;
	/// <summary>
	/// Adds up while remainingDistance barely changes. Past MAX_TIME_AT_POINT a new roam point is
	/// picked.
	/// </summary>
	private float timeAtPoint;
	
	private ToonAudio myAudio;
	private Transform myTransform;
	
	// invisible game objects with special components on
	private GameObject myMinimapIcon;
	/// <summary>
	/// Switched off while a target is held, so OnAgro cannot switch targets, and switched on again
	/// when the orc gives up.
	/// </summary>
	private GameObject myAgro;
	
	// object we ignore because we killed
	private GameObject ignoreTarget;
	
	// for random weapon stuff
	private WeaponType weapon;
	private MeleeWeaponTrail myWeaponTrail;
	
	// used for agro checking distances
	private Collider myCollider;

    void Awake() {
		myAnimator = GetComponent<Animator>();
		myHealth = GetComponent<Health>();
		myAgent = GetComponent<NavMeshAgent>();
		myAudio = GetComponent<ToonAudio>();
		
		myTransform = transform;
		
		myWeaponTrail = GetComponent<MeleeWeaponTrail>();
		myCollider = GetComponent<Collider>();
    }
	
	void Start() {
		
		// calculate invisible child gameobjects
		Transform minimapMarker = myTransform.FindChild("minimap-marker-enemy");
		myMinimapIcon = minimapMarker != null ? minimapMarker.gameObject : null;
		// only show them if we have them
		if (myMinimapIcon) {
			myMinimapIcon.transform.position += new Vector3(0, 30, 0);
			myMinimapIcon.SetActive(true);
		}
		
		myAgro = myTransform.FindChild("Agro").gameObject;
		if(myAgro != null) { 
			myAgro.SetActive(true); 
		}
		
		// find the homeTown
		if(homePosition == Vector3.zero) {
			homePosition = GameObject.Find("TownCenter").transform.position;
		}
		
		// keep initial speed, for restore from slowage etc.
		maxSpeed = myAgent.speed;
		
		// name the orc
		if(shortName == string.Empty) {
			shortName = prefixNames[Random.Range(0,prefixNames.Length)] + " " + suffixNames[Random.Range(0,suffixNames.Length)];
		}
		
		baseHit.source = this.gameObject;
	}
	
	/// <summary>
	/// A killing hit sets isDead so Update stops. An idle orc turns on whoever hit it.
	/// </summary>
	void OnDamage(Hit hit) {
		// check if dead
		if(myHealth.isDead) {
			isDead = true;
		}
		
		// if idle
		if(myTargetObject == null) {
			TargetObject(hit.source);
		}
		
		// flinch had 50% chance
		if(Random.value > 0.5f) {
			StartCoroutine(ToggleBoolFlag("hit"));
		}
	}
	
	void Update () {
		
		if(isDead) { return; }
		
		// off mesh link animation is broken, so disabled agent will have to do!
		if(myAgent.enabled == false) { return; }
		
		float degrees = 0;
		// act depending on target
		// no target, roam around
		if(myTargetObject == null) {
			// recently killed our target?
			if(ignoreTarget != null && Time.time > targetedTime + 5) {
				ignoreTarget = null;
			}
			
			// start moving once timer has expired
			if(roamTimer <= 0) {
				RandomRoam();
			}
			
			// decrease timer once at roam position
			if(myAgent.remainingDistance <= myAgent.stoppingDistance) {
				roamTimer -= Time.deltaTime;
			}
			// stuck? try reset every MAX_TIME_AT_POINT
			else if(Mathf.Abs(lastDistance - myAgent.remainingDistance) < 0.009f) {
				timeAtPoint += Time.deltaTime;
				if(timeAtPoint > MAX_TIME_AT_POINT) {
					RandomRoam();
				}
			}
			else {
				lastDistance = myAgent.remainingDistance;
				timeAtPoint = 0;
			}
		}
		// have target, walk in that direction
		else {
			float travelDistance = Vector3.Distance(myTargetObject.transform.position, homePosition);
			// The leash checks the target's distance from home, not the orc's. It applies only 5
			// seconds after targeting, so a fresh target is not dropped at once.
			if(travelDistance > maxAgroRange && Time.time > targetedTime + 5) {
				ReturnToHome();
				return;
			}
			float distance = Vector3.Distance(myTransform.position, myTargetObject.transform.position);
			// target within range
			if(distance < maxAgroRange) {
				myAgent.destination = myTargetObject.transform.position;
				if(distance < meleeRange) {
					// rotate to face target always - not with melee attacks
					RotateToTarget();
					
					// Eases speed toward zero, about 8% of the rest per frame at 60 fps.
					float newSpeed = Mathf.Lerp(myAgent.speed, 0, Time.deltaTime * 5);
					myAgent.speed = newSpeed;
					
					myAnimator.SetFloat("speed", newSpeed);
					
					degrees = Vector3.Angle(myTargetObject.transform.position-myTransform.position, myTransform.forward);
					
					// not facing target
					if(Mathf.Abs(degrees) > 30) { 
						return; 
					}
					
					// attack
					if(myAnimator.GetCurrentAnimatorStateInfo(0).IsTag("idle")) {
						myAgent.speed = 0;
						myAnimator.SetFloat("speed", 0);
						myAgent.destination = myTransform.position;
						StartCoroutine(Attack());
					}
				}
				// walk to
				else {
					myAgent.speed = Mathf.Lerp(myAgent.speed, maxSpeed, Time.deltaTime * 5);
					RotateToPath();
					
					Debug.DrawLine(myTransform.position, myTargetObject.transform.position);
				}
			}
			// target left agro range
			else {
				LostTarget();
			}
		}
		// set rotating speed
		if(myTargetObject != null) {
			degrees = Vector3.Angle(myTargetObject.transform.position-myTransform.position, myTransform.forward);
		}
		else {
			degrees = Vector3.Angle(myAgent.destination-myTransform.position, myTransform.forward);	
		}
		
		// choose how to angle the turn animation
		float currentAngle = myAnimator.GetFloat("direction");
		float directionAngle = 0;
		// Vector3.Angle is unsigned (0 to 180). For example 45 degrees gives a target of 0.5, and
		// anything past 90 gives 1.
		if(degrees > 0 && degrees < 180) {
			directionAngle = Mathf.Lerp(currentAngle, Mathf.Min(degrees, 90) / 90, Time.deltaTime*2);
		}
		else if(degrees > 180) {
			directionAngle = Mathf.Lerp(currentAngle, Mathf.Max(degrees, 270) / 360 * -1f, Time.deltaTime*2);
		}
		myAnimator.SetFloat("direction", directionAngle);
		
		// set speed for animation
		myAnimator.SetFloat("speed", myAgent.speed / maxSpeed);
	}
	
	// on target death
	void LostTarget() {
		
		if(isDead) { return; }
		
		// at least check a last known direction
		if(myTargetObject != null) {
			myAgent.destination = myTargetObject.transform.position;
		}
		else {
			myAgent.destination = myTransform.position;
		}
		myAgent.speed = 0.3f * maxSpeed * speedFactor;
		timeAtPoint = 0f;
		roamTimer = roamDelay;
		
		myTargetObject = null;
		ignoreTarget = null;
		myAgro.SetActive(true);
	}

	/// <summary>
	/// Walks home at half speed. The old target is ignored for 5 seconds, so OnAgro cannot take it
	/// straight back.
	/// </summary>
	void ReturnToHome() {
		myAgro.SetActive(true);
		myAgent.speed = maxSpeed * 0.5f;
		myAgent.destination = homePosition;
		timeAtPoint = 0;
		roamTimer = roamDelay;
		
		if(myTargetObject != null) {
			ignoreTarget = myTargetObject;
			myTargetObject = null;
			targetedTime = Time.time;
		}
	}
	
	void RandomRoam() {
		// and Agent is not off mesh link
		if(myAgent.enabled == false) { return; }
	
		// The point lies in a square around home with y unchanged. With roamRadius 8, x and z
		// shift by -8 to 8.
		Vector3 newRoamPosition = homePosition;
        newRoamPosition.x += Random.Range(-roamRadius, roamRadius);
        newRoamPosition.z += Random.Range(-roamRadius, roamRadius);
		
		myAgent.SetDestination(newRoamPosition);
        myAgent.speed = maxSpeed * 0.3f * speedFactor;
		
		// seem to have alot of trouble finding valid roam places :/
       	roamTimer = Random.Range(roamDelay / 2, roamDelay);
	}
	
	void OnAgro (GameObject go) {
		if(myTargetObject != null || go == ignoreTarget) { return; }
		
		if(go.tag == "Player" || go.tag == "Villager") {
			TargetObject(go);
		}
	}
	
	void TargetObject (GameObject go) {
		if(myTargetObject == go || isDead) { return; }
		
		// just in case, verify
		Health targetHealth = go.GetComponent<Health>();
		if(targetHealth.isDead) {
			ignoreTarget = go;
			myTargetObject = null;
			targetedTime = Time.time;
			return; 
		}
		
		myAudio.SayClip(myAudio.clips.agro);
		myTargetObject = go;
		myAgent.destination = myTargetObject.transform.position;
		targetedTime = Time.time;
		ignoreTarget = null;
		myAgro.SetActive(false);
	}
	
	/// <summary>
	/// The attack bool stops a second swing starting while one is running.
	/// </summary>
	IEnumerator Attack () {
		if(myAnimator.GetBool("attack")) {
			yield break;
		}
		
		// verify next frame target health
		Health targetHealth = myTargetObject.GetComponent<Health>();
		if(targetHealth.isDead || targetHealth.isImmune) {
			GameObject oldTarget = myTargetObject;
			LostTarget();
			ignoreTarget = oldTarget;
			targetedTime = Time.time;
			yield break;
		}
		
		myAnimator.SetFloat("randomValue", Random.value);
		myAnimator.SetBool("attack", true);
		
		// get some info about the length of this animation before hitting target
		yield return null;
		float length = myAnimator.GetCurrentAnimatorStateInfo(0).length;
		length = Mathf.Min(length, 0.5f);
		
		// if we have a weapon animation, time out the trail to match
		if(weapon == WeaponType.sword || weapon == WeaponType.axe || weapon == WeaponType.mace) {
			myWeaponTrail.Emit = true;
			myWeaponTrail.emitTime = length;
		}
		
		myAudio.PlayClip(myAudio.clips.attackMelee);
		if(Random.value > 0.7f) {
			myAudio.SayClip(myAudio.clips.attackVoiceFast);
		}
		
		// Damage lands at 80% of the length, e.g. 0.4 s for a 0.5 s clip.
		yield return new WaitForSeconds(length*0.8f);
		
		// check target is still around
		if(myTargetObject != null && !targetHealth.isDead) {
			myTargetObject.SendMessage("OnDamage", baseHit);
		}
		
		myAnimator.SetBool("attack", false);
	}
	
	/// <summary>
	/// Delayed damage. It is skipped if the target was destroyed or either side is dead.
	/// </summary>
	IEnumerator DealDamage(GameObject go, Hit hit, float delay = 0) {
		if(go != null) {
			yield return new WaitForSeconds(delay);
			
			// check if target still exists
			if(go == null) {
				yield break;
			}
			
			Health targetHealth = go.GetComponent<Health>();
			
			// if this target is dead but we are not, get a new target
			if(!myHealth.isDead && !targetHealth.isDead) {
				go.SendMessage("OnDamage", hit);
			}
		}
	}
	
	void RotateToTarget() {
		Quaternion oldRotation = myTransform.rotation;
		// Looks at the target at its own height so the orc stays upright.
		myTransform.LookAt(new Vector3(myTargetObject.transform.position.x, myTransform.position.y, myTargetObject.transform.position.z));
		// With turnSpeed 4 at 60 fps, it covers about 7% of the remaining turn each frame.
		myTransform.rotation = Quaternion.Slerp(oldRotation, myTransform.rotation, turnSpeed * Time.deltaTime);
	}
	
	void RotateToPath() {
		Quaternion oldRotation = myTransform.rotation;
		myTransform.LookAt(myAgent.nextPosition);
		myTransform.rotation = Quaternion.Slerp(oldRotation, myTransform.rotation, turnSpeed * Time.deltaTime);
		
		// Clamped to 45 degrees, and both directions map to 0 to 1. For example 22.5 gives 0.5.
		float turnAmount = myTransform.rotation.eulerAngles.y - oldRotation.eulerAngles.y;
		if(turnAmount > 0) {
			myAnimator.SetFloat("direction", Mathf.Min(turnAmount,45)/45);
		}
		else {
			myAnimator.SetFloat("direction", Mathf.Max(turnAmount,-45)/-45);
		}
	}
	
	void OnKilledTarget (GameObject targetGO) {
		if(targetGO == myTargetObject) {
			LostTarget();
		}
	}
	
	/// <summary>
	/// Disabling the agent makes Update return early from now on.
	/// </summary>
	void OnDie(GameObject killByObject) {
		myAudio.PlayClip(myAudio.clips.die);
		
		myAnimator.SetBool("isDead", true);
		myAgent.Stop();
		myAgent.enabled = false;
		gameObject.tag = "DeadBody";
		
		myCollider.enabled = false;
		rigidbody.isKinematic = true;
		
		if(myMinimapIcon != null) {
			Destroy(myMinimapIcon);
		}
	}
	
	/// <summary>
	/// weaponID is cast directly, so its numbering must follow WeaponType's order.
	/// </summary>
	public void SetWeapon (int weaponID) {
		weapon = (WeaponType) weaponID;
		myAnimator.SetInteger("weapon", weaponID);
	}
	
	private IEnumerator ToggleBoolFlag (string name) {
		myAnimator.SetBool(name, true);
		yield return null;
		myAnimator.SetBool(name, false);
	}
}
