using UnityEngine;

/// <summary>
/// The logo drawn over a screenshot while the interface is hidden.
/// </summary>
public class ScreenLogo : MonoBehaviour {
}
