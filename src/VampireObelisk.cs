using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Drains enemies into storedHealth, which never exceeds maxStoredHealth. While any is stored, it
/// heals the non-enemy in range with the lowest health ratio.
/// </summary>
public class VampireObelisk : MonoBehaviour {
	[System.Serializable]
	class Beam {
		/* Editable properties */
		public GameObject beamGO;					// GameObject of the laser beam

		/* Hide but internal properties */
		[HideInInspector]
		public Transform myTransform;				// Transform of the beamGO
		[HideInInspector]
		public bool isVisible = false;				// Is this laser beam visible
		[HideInInspector]
		public GameObject myTargetGO = null;		// GameObject of currently targeted enemy
		[HideInInspector]
		public Health myTargetHealth;				// Health of target
	}

	/*************
	 * Properties
	 ************/

	/* Editable properties */
	[SerializeField]
	Beam[] beams;				// Array of Beam objects
	[SerializeField]
	Beam healBeam;				// Beam used to heal targets

	/* Hidden properties */
	bool isActive = false;			// is this obelisk's laser beams active
	bool canHeal = false;			// is this obelisk able to heal targets
	AiAgro myAgro;					// AiAgro of this obelisk
	Health targetHealth;			// Health of the current AI selected target
	Transform myTransform;			// Transform of this gameObject
	float disableTime = 0.0f;		// Time when vampire obelisk should disable its beams (not including the healing beam)
	List<GameObject> targets = new List<GameObject>();		// List of targeted enemies
	
	float cooldownTime = 5.0f;			// how long to be active
	float damage = 0.5f;				// damage per second done
	
	public float storedHealth = 0.0f;			// amount of HP stored by the vampire obelisk
	float maxStoredHealth = 100.0f;	// maximum amount of HP that can be stored

	GameObject cooldownBar;
	Damage killDamage;

	/********
	 * Logic
	 *******/

	/* Unity built in functions */
	void Start() {
		// set properties
		myTransform = transform;
		myAgro = GetComponentInChildren<AiAgro>();
		killDamage = new Damage( 1f, gameObject );

		// set beams
		foreach ( Beam beam in beams ) {
			beam.myTransform = beam.beamGO.transform;
		}
		healBeam.myTransform = healBeam.beamGO.transform;

		// Attributes
		Building b = GetComponent<Building>();
		myAgro.Radius = b.GetAttribute( BuildingAttribute.AttributeType.range );
		cooldownTime = b.GetAttribute( BuildingAttribute.AttributeType.cooldown );
		damage = b.GetAttribute( BuildingAttribute.AttributeType.damage );

		cooldownBar = Recursive.Find( this.gameObject, "CooldownBar" );
	}

	/// <summary>
	/// Healing runs every frame, whatever the beam cooldown. Attack beams alternate between on and
	/// off: on for half of cooldownTime, then off for a full cooldownTime. With cooldownTime 4 that
	/// is 2 s on and 4 s off.
	/// </summary>
	void Update() {
		// healing
		if ( storedHealth > 0.0f ) {
			// AllyHeals sets canHeal before its first yield, so only one healing cycle runs at a
			// time.
			if ( !canHeal ) {
				StartCoroutine( AllyHeals() );
			}

			// if healing beam should be currently doing something
			if ( healBeam.myTargetGO != null && healBeam.myTargetHealth.current < healBeam.myTargetHealth.max ) {
				EmitHealBeam();
			} else {
				CancelHealBeam();
			}
		} else {
			if ( healBeam.beamGO.activeSelf ) {
				CancelHealBeam();
			}
		}

		// targeting/beam logic
		if ( isActive ) {	// if actively attacking
			if ( Time.time > disableTime ) {		// time to cool down
				// disable beams
				for ( int i = 0; i < beams.Length; i++ ) {
					if ( beams[i].isVisible ) {	// if this beam is visible, cancel
						CancelBeam( i );
					}
				}

				disableTime = Time.time + cooldownTime;

				// update the cooldown bar
				if ( cooldownBar != null ) {
					cooldownBar.SendMessage( "ShowCooldown", disableTime );
				}

				isActive = false;
				return;
			}
		} else if ( Time.time < disableTime ) {		// If still cooling down
			return;
		}

		for ( int i = 0; i < beams.Length; i++ ) {
			// if currently targeting something on this beam
			if ( beams[i].myTargetGO != null ) {
				// Beams
				if ( !beams[i].isVisible ) {
					if ( !isActive ) {
						isActive = true;
						disableTime = Time.time + ( cooldownTime / 2 );	// active for half of the cooldown time
					}

					beams[i].beamGO.SetActive( true );
					beams[i].isVisible = true;
				}

				// Beam emitter update
				EmitBeam( i );
			} else {
				// find new target
				TargetInRange( i );


				if ( beams[i].myTargetGO == null && beams[i].isVisible ) {	// no viable targets
					CancelBeam( i );
				}
			}
		}
	}

	/* Triggers/messages */
	void OnAgro( GameObject go ) {
		// Once storage is full, enemies entering range here are ignored.
		if ( storedHealth < maxStoredHealth && go.tag == "Enemy" ) {
			TargetObject( go );

		}
	}

	/* Beam calculations and helper functions */
	void TargetObject( GameObject go ) {
		// An object already held by a beam is not targeted again.
		if ( targets.Contains( go ) ) {
			return;
		}

		Health h = go.GetComponent<Health>();
		if ( h == null || h.isDead ) {
			return;
		}

		// Check if any beam targets are available
		for ( int i = 0; i < beams.Length; i++ ) {
			if ( beams[i].myTargetGO == null ) {
				beams[i].myTargetHealth = h;
				beams[i].myTargetGO = go;
				targets.Add( go );
				break;
			}
		}
	}

	/* Message from enemy, when it dies */
	void OnKilledTarget( GameObject go ) {
		// id follows the foreach position so CancelBeam gets the matching index.
		int id = 0;
		foreach ( Beam beam in beams ) {
			if ( beam.myTargetGO == go ) {
				CancelBeam( id );
			}
			id++;
		}
	}

	void EmitBeam( int beamID ) {
		Vector3 t = beams[beamID].myTargetGO.transform.position + Vector3.up;

		float dist = Vector3.Distance( beams[beamID].myTransform.position, t );

		// Allows one unit beyond the agro radius before the beam is dropped.
		if ( dist > myAgro.Radius + 1.0f ) {		// if beam out of range
			CancelBeam( beamID );
			return;
		}
		beams[beamID].myTransform.LookAt( t );
		// Z scale grows by 1 per 5 units of distance. A target 10 units away gives a z scale of 2.
		beams[beamID].myTransform.localScale = new Vector3( beams[beamID].myTransform.localScale.x, beams[beamID].myTransform.localScale.y, dist / 5.0f );

		// While healing, stored health goes to the heal target instead of draining the enemy. The
		// rate is the stored amount per second, capped at 5/s. With 40 stored it is 5/s; with 2
		// stored it is 2/s.
		if ( storedHealth > 0.0f && healBeam.myTargetGO != null ) {		// if we have some health stored and are healing we allies
			float healAmount = Mathf.Min( storedHealth * Time.deltaTime, 5.0f * Time.deltaTime );
			storedHealth -= healAmount;
			healBeam.myTargetHealth.Heal( healAmount );
		} else if ( storedHealth < maxStoredHealth ) {		// do this if we can store more damage
			float dmgValue = damage * Time.deltaTime;
			// Clamped so storedHealth never passes the maximum. With 99.8 stored and 0.5 drained,
			// only 0.2 is taken.
			dmgValue = Mathf.Min( maxStoredHealth - storedHealth, dmgValue );			// take only what can be stored
			storedHealth += dmgValue;
			// Health is lowered directly. Death is reported separately below, through OnDamage.
			beams[beamID].myTargetHealth.current -= dmgValue;
			
		}
		// A Hit built from killDamage lets the target run its own death handling, and the beam is
		// released.
		if ( beams[beamID].myTargetHealth.current <= 0.0f ) {	// if the target died
			beams[beamID].myTargetHealth.OnDamage( new Hit( killDamage ) );
			CancelBeam( beamID );
		}
	}

	void CancelBeam( int beamID ) {
		// Removing it from targets lets the object be picked again later.
		targets.Remove( beams[beamID].myTargetGO );
		beams[beamID].myTargetGO = null;
		beams[beamID].beamGO.SetActive( false );
		beams[beamID].isVisible = false;
	}

	void EmitHealBeam() {
		Vector3 t = healBeam.myTargetGO.transform.position + Vector3.up;
		float dist = Vector3.Distance( healBeam.myTransform.position, t );

		if ( !healBeam.beamGO.activeSelf ) {
			healBeam.beamGO.SetActive( true );
		}

		// The beam is switched on first and turned off again in the same frame if any of these
		// checks fail.
		if ( dist > myAgro.Radius + 1.0f || storedHealth <= 0.0f || healBeam.myTargetHealth == null || healBeam.myTargetHealth.isDead ) {		// if beam out of range, has no health, or target is no more
			CancelHealBeam();
			return;
		}

		healBeam.myTransform.LookAt( t );
		healBeam.myTransform.localScale = new Vector3( healBeam.myTransform.localScale.x, healBeam.myTransform.localScale.y, dist / 5.0f );

		if ( storedHealth > 0.0f && healBeam.myTargetHealth != null ) {
			// Never takes more than what is stored.
			float healAmount = Mathf.Min( storedHealth, 0.5f * Time.deltaTime ); //0.5hp/second
			storedHealth -= healAmount;
			healBeam.myTargetHealth.Heal( healAmount );
		}
	}

	void CancelHealBeam() {
		healBeam.myTargetGO = null;
		healBeam.beamGO.SetActive( false );
		healBeam.isVisible = false;
	}

	/// <summary>
	/// Picks the nearest object in range that no beam holds yet, skipping the Player and Villager
	/// tags.
	/// </summary>
	void TargetInRange( int beamID ) {
		float bestDist = Mathf.Infinity;
		GameObject bestObject = null;

		if ( myAgro.inRangeList.Count > 0 ) {
			foreach ( GameObject go in myAgro.inRangeList ) {
				if ( go == null || go.tag == "Player" || go.tag == "Villager" || targets.Contains( go ) ) {		// Don't target allies, the player or empty entries
					continue;
				}

				float dist = Vector3.Distance( myTransform.position, go.transform.position );

				if ( dist < bestDist ) {
					bestObject = go;
					bestDist = dist;
				}
			}
		}

		if ( bestObject != null ) {
			TargetObject( bestObject );
		}
	}

	void HealTargetAllyInRange() {
		// Starting at 1.0 means only objects below full health are chosen. If none is injured, the
		// heal target stays as it was.
		float bestHealthRatio = 1.0f;			// This is the highest health ratio, the lower the better
		GameObject bestObject = null;
		Health bestObjectHealth = null;

		if ( myAgro.inRangeList.Count > 0 ) {
			foreach ( GameObject go in myAgro.inRangeList ) {
				if ( go == null ) {		// Skip empty entries
					continue;
				}

				if ( go.tag == "Enemy" ) {
					continue;
				}

				Health h = go.GetComponent<Health>();
				float ratio = h.current / h.max;

				if ( ratio < bestHealthRatio ) {
					bestObjectHealth = h;
					bestObject = go;
					bestHealthRatio = ratio;
				}
			}
		}

		if ( bestObject != null ) {
			healBeam.myTargetGO = bestObject;
			healBeam.myTargetHealth = bestObjectHealth;
		}
	}

	// Coroutine used to manage healing cycles for vamire obelisk
	IEnumerator AllyHeals() {
		canHeal = true;

		// While having stored HP
		while ( storedHealth > 0.0f ) {
			// Start healing with healing beam for 5 secs
			float start = Time.time;
			while ( Time.time < start + 5.0f ) {
				HealTargetAllyInRange();
				yield return new WaitForSeconds( 0.5f );
			}

			// Wait for 5 secs cooldown before checking for more healing
			yield return new WaitForSeconds( 5.0f );
		}

		canHeal = false;

	}
}
