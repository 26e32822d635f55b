/*
 * Plays a random footstep clip when the base-layer animation reaches set points in its loop. Run
 * steps are pitched higher and played louder than walk steps. Update rearms a shared flag 0.35 s
 * after the last step and picks walk or run from the Animator's speed float. Each sound method
 * checks the loop position and, on a hit, plays a clip and clears the flag, so one step is heard
 * per window.
 */
using UnityEngine;

public class Footsteps : MonoBehaviour
{
	public AudioClip[] footStepClips;
	public AudioSource footStepAudioSource;
	/// <summary>
	/// Update rearms this flag and either sound method clears it, so two nearby checks in the same
	/// frame can't both play.
	/// </summary>
	public bool footStepToogle = false;
    public float volumeLevel = 0.05f;
	
	private float lastFootStepTime;
	private Animator myAnimator;
	
	// Use this for initialization
	void Awake ()
	{
		myAnimator = GetComponent<Animator>();
	}
	
	
	void FootStepSound( float normalizedTime )
	{
		// This is the fractional part of the looping state's normalizedTime, so 2.93 becomes 0.93.
		// Against a 0.95 target that is within 0.1, so a step plays.
		float diffTime = myAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime - Mathf.Floor( myAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime );
		
		if ( ( Mathf.Abs( diffTime - normalizedTime ) < 0.1f ) && footStepToogle )
		{
			// The int overload of Random.Range excludes its upper bound, so any clip can be
			// picked. The array must not be empty.
			int randomIndex = Random.Range( 0, footStepClips.Length );
			footStepAudioSource.clip = footStepClips[randomIndex];
			footStepAudioSource.Play();
			footStepAudioSource.pitch = Random.Range( 0.65f, 0.75f );
			footStepAudioSource.volume = Random.Range( 0.35f, 0.5f ) * volumeLevel;
			lastFootStepTime = Time.time;
			footStepToogle = false;
		}
	}
	void FootStepRunSound( float normalizedTime )
	{
		float diffTime = myAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime - Mathf.Floor( myAnimator.GetCurrentAnimatorStateInfo( 0 ).normalizedTime );
		
		if ( ( Mathf.Abs( diffTime - normalizedTime ) < 0.1f ) && footStepToogle )
		{
			int randomIndex = Random.Range( 0, footStepClips.Length );
			footStepAudioSource.clip = footStepClips[randomIndex];
			footStepAudioSource.Play();
			footStepAudioSource.pitch = Random.Range( 0.75f, 0.85f );
			footStepAudioSource.volume = Random.Range( 0.55f, 0.65f ) * volumeLevel;
			lastFootStepTime = Time.time;
			footStepToogle = false;
		}
	}
	
	void Update(){
		if ( Time.time > lastFootStepTime + 0.35 )
		{
			footStepToogle = true;
		}
		
		if( !footStepToogle ) return;
		
		float speed = myAnimator.GetFloat( "speed" );
		if ( speed > 0.5f )
		{
			FootStepRunSound( 0.95f );
			FootStepRunSound( 0.45f ); // repeating, but sound is knida out of sync,
		}                                   // so this ensures that we get every step
		else           // otherwise we miss step sounds.
		{
			if( speed > 0.1f ){
			FootStepSound( 0.95f );
			FootStepSound( 0.45f ); // repeating, but sound is knida out of sync,
			}                           // so this ensures that we get every step
		}
	}
}
