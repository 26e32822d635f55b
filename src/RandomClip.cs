/*
 * Plays a clip chosen at random from _audioClips on the required AudioSource when the object
 * starts.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent (typeof(AudioSource))]
public class RandomClip : MonoBehaviour {
	public List<AudioClip> _audioClips;

	void Start() {
		AudioSource source = gameObject.GetComponent<AudioSource>();
		source.clip = _audioClips[Random.Range(0, _audioClips.Count)];
		source.Play();
	}
}
