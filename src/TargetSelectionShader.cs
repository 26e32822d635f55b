using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Outlines the building under the mouse with an extra "Outlined/NewOutline" material.
/// </summary>
public class TargetSelectionShader : MonoBehaviour {
	Shader outlineShader;
	Material outline;
	GameObject target;

	void Awake() {
		outlineShader = Shader.Find("Outlined/NewOutline");
		outline = new Material(outlineShader);
	}

	public void Show(GameObject go) {
		Clear();
		target = go;
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>()) {
			List<Material> materials = new List<Material>(r.materials);
			materials.Add(outline);
			r.materials = materials.ToArray();
		}
	}

	/// <summary>
	/// Drops the outline from the last building shown, if it is still there.
	/// </summary>
	public void Clear() {
		if (target == null)
			return;
		foreach (Renderer r in target.GetComponentsInChildren<Renderer>()) {
			List<Material> materials = new List<Material>(r.materials);
			materials.RemoveAll(m => m.shader == outlineShader);
			r.materials = materials.ToArray();
		}
		target = null;
	}
}
