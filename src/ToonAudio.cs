/*
 * Plays character sounds through this object's AudioSource or its parent's, falling back to
 * PlayClipAtPoint, and returns the clip's length, or 0 when nothing plays. SayClip is for speech:
 * the static masterVolume scales it, and SpeakClipTimer keeps isTalking set for the clip's length
 * so overlapping lines are dropped.
 */
using UnityEngine;
using System.Collections;

public class ToonAudio : MonoBehaviour {
	public static float masterVolume = 1.0f;

	public ToonAudioClips clips;

	public AudioSource myAudioSource = null;
	Transform myTransform;

	private bool isTalking = false;

	/// <summary>
	/// Falls back to the parent's source, if there is a parent. If neither has one, clips play at
	/// this position through PlayClipAtPoint.
	/// </summary>
	void Start()
	{
		if(myAudioSource == null)
			myAudioSource = GetComponent<AudioSource>();
		if(myAudioSource == null && transform.parent != null)
			myAudioSource = transform.parent.GetComponent<AudioSource>();
		myTransform = transform;
	}
	
	public float PlayClip(AudioClip clip, float volume = 1.0f)
	{
		if(clip == null)
			return 0f;
		
		if(myAudioSource != null) {
			myAudioSource.PlayOneShot(clip, volume);
		}else{
			AudioSource.PlayClipAtPoint(clip, myTransform.position, volume);
		}
		
		return clip.length;
	}
	
	public float PlayClip(AudioClip[] clipArray, float volume = 1.0f)
	{
		// A source that exists but is disabled makes this return 0, so PlayClipAtPoint is used
		// only when there is no source at all.
		if(clipArray==null || clipArray.Length==0 || (myAudioSource != null && !myAudioSource.enabled))
			return 0f;
		AudioClip clip = clipArray[Random.Range(0, clipArray.Length)];
		if(clip == null)
			return 0f;
		
		if(myAudioSource != null && myAudioSource.enabled)
		{
			myAudioSource.PlayOneShot(clip, volume);
		}else{
			AudioSource.PlayClipAtPoint(clip, myTransform.position, volume);
		}
		
		return clip.length;
	}
	
	public float SayClip(AudioClip clip, float volume = 1.0f)
	{
		if(clip == null || isTalking)
			return 0f;
		
		if(myAudioSource != null) {
			myAudioSource.PlayOneShot(clip, masterVolume * volume);
		}else{
			AudioSource.PlayClipAtPoint(clip, myTransform.position, masterVolume * volume);
		}
		// StartCoroutine runs SpeakClipTimer up to its first wait immediately, so isTalking is
		// already true when this returns.
		StartCoroutine(SpeakClipTimer(clip));
		
		return clip.length;
	}
	
	public float SayClip(AudioClip[] clipArray, float volume = 1.0f)
	{
		// Unlike the single-clip overload, this one needs an enabled source and returns 0
		// otherwise.
		if(clipArray==null || clipArray.Length==0 || myAudioSource==null || !myAudioSource.enabled || isTalking)
			return 0f;
		AudioClip clip = clipArray[Random.Range(0, clipArray.Length)];
		if(clip == null)
			return 0f;
		
		if(myAudioSource != null) {
			myAudioSource.PlayOneShot(clip, masterVolume * volume);
		}else{
			AudioSource.PlayClipAtPoint(clip, myTransform.position, masterVolume * volume);
		}
		StartCoroutine(SpeakClipTimer(clip));
		
		return clip.length;
	}
	
	private IEnumerator SpeakClipTimer(AudioClip clip)
	{
		if(clip == null)
			yield break;
		
		isTalking = true;
		yield return new WaitForSeconds(clip.length);
		isTalking = false;
	}
	
	void OnDisable()
	{
		// Deactivation stops SpeakClipTimer before it clears isTalking.
		isTalking = false;
	}
	
	public AudioClip GetDieClip()
	{
		// Returns null when the die array is empty.
		return clips.RandomClip(clips.die);
	}
}
