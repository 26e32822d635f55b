using UnityEngine;

public class ChildHeldric : MonoBehaviour {

    public GameObject hitFXprefab;
    public AudioClip hitAudioClip;
	public GameObject dummy;

	void Start () {
	    
	}
	
	/// <summary>
	/// Effects spawn 0.75 above the dummy, or above us without one. The push uses the unnormalised
	/// offset, so a farther dummy is pushed harder.
	/// </summary>
	void OnMeleeHit () {
		Vector3 fxpos = ((dummy != null ? dummy.transform : transform).position + new Vector3(0, 0.75f, 0));
        if(hitFXprefab != null)
        Instantiate(hitFXprefab, fxpos, Quaternion.identity);
        if (hitAudioClip != null)
            AudioSource.PlayClipAtPoint(hitAudioClip, fxpos, 0.5f);
		if(dummy != null)
		{
			dummy.rigidbody.AddForceAtPosition((dummy.transform.position - transform.position) * 1000, transform.position);
		}
	}
}
