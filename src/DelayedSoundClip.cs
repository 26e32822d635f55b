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
			if(randomize)
			{
				// Overwrites delay, so with loop each wait is drawn around the previous one. For
				// example, 2 s may become 1.4, then 2.0.
				delay = Random.Range(delay * 0.5f, delay * 1.5f);
			}
			
			yield return new WaitForSeconds(delay);
		}
		
		AudioSource.PlayClipAtPoint(sound, transform.position, volume);

		if (loop)
		{
			// Loops by starting a new coroutine, playing at the object's current position.
			StartCoroutine(DelayPlay());
		}
	}
}
