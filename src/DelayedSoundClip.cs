using UnityEngine;
using System.Collections;

public class DelayedSoundClip : MonoBehaviour {
	public AudioClip sound;
	public bool 	 randomize = false;
	public bool 	 loop = false;
	public float 	 delay = 2.0f;
	public float 	 volume = 1.0f;
	
	void Start () {
		if (sound != null)
		{
			StartCoroutine(DelayPlay());
		}
	}
	
	IEnumerator DelayPlay()
	{
		if (delay > 0)
		{
			float wait = delay;
			if(randomize)
			{
				// Each wait is drawn around delay itself, so with loop the waits do not drift. For
				// example, 2 s may become 1.4, then 2.5.
				wait = Random.Range(delay * 0.5f, delay * 1.5f);
			}
			
			yield return new WaitForSeconds(wait);
		}
		
		AudioSource.PlayClipAtPoint(sound, transform.position, volume);

		if (loop)
		{
			// Loops by starting a new coroutine, playing at the object's current position. It waits
			// a frame first, so a delay of 0 plays once a frame instead of recursing without end.
			yield return null;
			StartCoroutine(DelayPlay());
		}
	}
}
