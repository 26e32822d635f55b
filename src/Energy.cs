using UnityEngine;

/// <summary>
/// The player's energy, which skills spend.
/// </summary>
public class Energy : MonoBehaviour {
	public float max = 100.0f;
	public float current = 100.0f;
	public float regeneration = 1.0f;
}
