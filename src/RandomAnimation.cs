/*
 * Plays a random Animator state from clipNames after a random delay, polls every half second until
 * layer 0 is in an idle-tagged state, waits a second and repeats.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animator))]
public class RandomAnimation : MonoBehaviour
{
	public string[] clipNames;
	private Animator myAni;
	public float minDelay = 2f;
	public float maxDelay = 5f;

	// Use this for initialization
	void Start ()
	{
		myAni = GetComponent<Animator>();

		if (myAni != null && clipNames.Length > 0)
			StartCoroutine(PlayRandomAnimation());
	}

	IEnumerator PlayRandomAnimation()
	{
		float delay = Random.Range (minDelay, maxDelay);
		if (delay > 0)
			yield return new WaitForSeconds (delay);

		myAni.Play (clipNames [Random.Range (0, clipNames.Length)]);
		// The animator enters the played state on its next update.
		yield return null;
		while (!myAni.GetCurrentAnimatorStateInfo (0).IsTag ("idle") ) {
			yield return new WaitForSeconds(0.5f);
		}

		yield return new WaitForSeconds(1f);

		// Each round starts a new coroutine instead of looping, so the cycle continues until
		// stopped.
		StartCoroutine (PlayRandomAnimation ());
	}
}
