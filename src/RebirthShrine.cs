using UnityEngine;

/// <summary>
/// Brings the dead player back at this shrine.
/// </summary>
public class RebirthShrine : MonoBehaviour {
	public float percentDone = 0.0f;

	void Rebirth() {
	}
}
