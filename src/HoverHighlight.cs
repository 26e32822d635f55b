using UnityEngine;

/// <summary>
/// Tints a placed building while the mouse is over it.
/// </summary>
public class HoverHighlight : MonoBehaviour {
	public Color shaderColor = Color.white;
}
