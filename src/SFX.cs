/*
 * Holds UI and melee clips; PlayUI plays the UI clip matching a Clips value through NGUITools, and
 * the static helpers play a clip after an optional delay.
 */
using UnityEngine;
using System.Collections;

public class SFX : MonoBehaviour {

	public enum Clips {
		ButtonHover,
		ButtonClick,
		ButtonClick2,
		WindowOpen,
		WindowClose,
	}
	
	public AudioClip ButtonHover;
	public AudioClip ButtonClick;
	public AudioClip ButtonClick2;
	
	public AudioClip WindowOpen;
	public AudioClip WindowClose;

	public AudioClip[] _fastAttackMelee;
	public AudioClip[] _slowAttackMelee;

	/// <summary>
	/// A delay of zero or less plays at once without yielding; PlayClipAtPoint plays the clip at a
	/// world position through a temporary source.
	/// </summary>
	public static IEnumerable DelayedPlayAt(AudioClip clip, float delaySecs, Vector3 position) {
		if (delaySecs > 0)
			yield return new WaitForSeconds(delaySecs);

		AudioSource.PlayClipAtPoint(clip, position);
	}
	
	public static IEnumerable DelayedPlay(AudioSource asource, AudioClip clip, float delaySecs) {
		if (delaySecs > 0)
			yield return new WaitForSeconds(delaySecs);

		// Skips playing when the source has been destroyed during the wait.
		if(asource != null) asource.PlayOneShot(clip);
	}

	public void PlayUI(Clips clip) {
		switch(clip) {
			case Clips.ButtonHover:
				NGUITools.PlaySound(ButtonHover);
			break;
			
			case Clips.ButtonClick:
				NGUITools.PlaySound(ButtonClick);
			break;
			
			case Clips.ButtonClick2:
				NGUITools.PlaySound(ButtonClick2);
			break;
			
			case Clips.WindowOpen:
				NGUITools.PlaySound(WindowOpen);
			break;
			
			case Clips.WindowClose:
				NGUITools.PlaySound(WindowClose);
			break;
		}
	}
}
