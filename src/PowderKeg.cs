using UnityEngine;

/// <summary>
/// A powder keg the player places.
/// </summary>
public class PowderKeg : MonoBehaviour {
	public static bool isKillCamEnabled = true;
}
