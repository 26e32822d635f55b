using UnityEngine;
using System.Collections;

/// <summary>
/// Brings the dead player back at this shrine.
/// </summary>
public class RebirthShrine : MonoBehaviour {
	public float percentDone = 0.0f;

	// Runs percentDone from 0 to 1 over the building's resurect_time, then brings the player back.
	IEnumerator Rebirth() {
		float duration = GetComponent<Building>().GetAttribute(BuildingAttribute.AttributeType.resurect_time);
		float startTime = Time.time;
		percentDone = 0.0f;
		while (percentDone < 1.0f) {
			yield return null;
			percentDone = Mathf.Min(1.0f, (Time.time - startTime) / duration);
		}
		BringBackPlayer();
	}

	void BringBackPlayer() {
		GameObject player = GameObject.Find("Player");
		// In front of the shrine, stopped there so it does not walk back to where it fell.
		player.transform.position = transform.position + transform.forward * 2.0f;
		player.GetComponent<Health>().Revive(1.0f);
		player.SendMessage("Stop");
	}
}
