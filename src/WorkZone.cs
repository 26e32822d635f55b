using UnityEngine;
using System.Collections;

/// <summary>
/// A spot where a villager stands and works. It joins AIMind.workZoneList only once its building is
/// in use.
/// </summary>
public class WorkZone : MonoBehaviour {
	/*************
	 * Properties
	 ************/
	public Vector3 standPoint;			// Where the worker should stand
	public Vector3 lookAtPoint;			// Where the worker should look
	public GameObject toolPrefab;		// Tool object that a worker will object

	public int animationID;				// Which animation should the worker do for this worker zone

	// Sounds used when impacting the site
	public AudioClip[] actionSounds;
	public AudioSource myAudio;
	public float randomPitch = 0.0f;

	[SerializeField]
	ParticleEmitter[] FX;					// Particle effects used at the site

	private bool _inUse;				// Prevent multiple users AI agent using this WorkZone

	// Time before the work is considered done (in seconds)
	public float duration = 30.0f;

	// Makes sure this WrokZone isn't added multiple times to the static AIMind
	bool _isWaiting;
	
	// Public getters and setters
	public bool InUse {
		get {
			return _inUse;
		}

		set {
			_inUse = value;
		}
	}

	/***********
	 * Functions
	 ***********/

	// Unity functions
	void Start() {
		UpdatePoints();

		// Get an AudioSource for sound
		if ( myAudio == null ) {
			myAudio = GetComponentInChildren<AudioSource>();
		}

		// Guards against running a second registration coroutine.
		if ( !_isWaiting ) {
			StartCoroutine( "WaitForBuilt" );
		}
	}

	void OnDestroy() {
		// Keeps AIMind from holding a destroyed zone.
		if ( AIMind.workZoneList.Contains( this ) ) {
			AIMind.workZoneList.Remove( this );
		}
	}

	// Current tasks
	public void Impact() {
		// Emit sound
		if ( actionSounds.Length > 0 ) {
			if ( myAudio != null ) {
				myAudio.clip = actionSounds[Random.Range( 0, actionSounds.Length )];
				// Pitch is picked within 1 ± randomPitch. With randomPitch 0.1 it lies between 0.9
				// and 1.1.
				myAudio.pitch = Random.Range( 1.0f - randomPitch, 1.0f + randomPitch );
				myAudio.dopplerLevel = 0.0f;
				myAudio.time = 0.0f;
				myAudio.Play();
			} else {
				// With no AudioSource, the clip plays at the look-at point instead.
				AudioSource.PlayClipAtPoint( actionSounds[Random.Range( 0, actionSounds.Length )], lookAtPoint );
			}
		}

		// Emit particles
		if ( FX.Length > 0 && FX[0] != null ) {
			FX[0].Emit();
		}
	}

	public void Impact( int id ) {
		// Emit sound
		if ( actionSounds.Length > 0 ) {
			if ( myAudio != null ) {
				// id must be a valid index into both actionSounds and FX.
				myAudio.clip = actionSounds[id];
				myAudio.dopplerLevel = 0.0f;
				myAudio.pitch = Random.Range( 1.0f - randomPitch, 1.0f + randomPitch );
				myAudio.time = 0.0f;
				myAudio.Play();
			} else {
				AudioSource.PlayClipAtPoint( actionSounds[id], lookAtPoint );
			}
		}

		// Emit particles
		if ( FX[id] != null ) {
			FX[id].Emit();
		}
	}

	// Called when this worker zone was inserted into the scene
	private IEnumerator WaitForBuilt() {
		// Will be waiting to be registered
		_isWaiting = true;
		yield return new WaitForSeconds( 1.0f );

		// If this workzone isn't in a TownCenter building
		if ( transform.root.name != "TownCenter" ) {
			yield break;
		}

		// else search for the building object
		Transform buildingT = transform;
		// Climbs to the nearest ancestor tagged Building. It stops at the root, whose Building
		// component is then used if it has one.
		while ( buildingT.tag != "Building" ) {
			buildingT = buildingT.parent;
			if ( buildingT == null || buildingT == transform.root ) {
				break;
			}
		}

		// Check if the building is done being built
		Building b = null;
		if ( buildingT != null ) {
			b = buildingT.GetComponent<Building>();
		}
		if ( b != null ) {
			// Registration waits until the building is in use, so AIMind never sends workers to an
			// unfinished site.
			while ( !b.isInUse ) {
				yield return new WaitForSeconds( 1.0f );
			}
		} else {
			yield return new WaitForSeconds( 1.0f );
		}

		// Update the points, in case the workZone was moved since instantiated
		UpdatePoints();

		// Adds itself to the AIMind list of work zones. Preventing AIMind from finding non-built WZ.
		AIMind.workZoneList.Add( this );
		_isWaiting = false;
	}

	// Helpers
	void UpdatePoints() {
		standPoint = transform.position;

		Transform lookTarget = transform.FindChild( "Target" );
		if ( lookTarget != null ) {							// If there is a special lookpoint
			lookAtPoint = lookTarget.position;
		} else {															// else if the work zone is just looking forward
			// With no Target child, the worker looks one unit ahead of the zone.
			lookAtPoint = transform.forward * 1.0f + transform.position;
		}
	}
}
