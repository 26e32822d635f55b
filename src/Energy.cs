using UnityEngine;

/// <summary>
/// The player's energy, which skills spend. It regenerates up to max.
/// </summary>
public class Energy : MonoBehaviour {
	public float max = 100.0f;
	public float current = 100.0f;
	public float regeneration = 1.0f;	// Energy per second

	void Update() {
		if (current < max)
			current = Mathf.Min(max, current + regeneration * Time.deltaTime);
	}
}
