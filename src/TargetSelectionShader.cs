using UnityEngine;

/// <summary>
/// Outlines the building under the mouse.
/// </summary>
public class TargetSelectionShader : MonoBehaviour {
	public void Show(GameObject go) {
	}

	public void Clear() {
	}
}
