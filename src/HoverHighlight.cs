using UnityEngine;

/// <summary>
/// Tints a placed building while the mouse is over it and tells its parent, which outlines it.
/// </summary>
public class HoverHighlight : MonoBehaviour {
	public Color shaderColor = Color.white;

	Renderer[] renderers;
	Color[] colors;

	void OnMouseEnter() {
		renderers = gameObject.GetComponentsInChildren<Renderer>();
		colors = new Color[renderers.Length];
		for (int i = 0; i < renderers.Length; i++) {
			colors[i] = renderers[i].material.color;
			renderers[i].material.color = shaderColor;
		}
		transform.parent.SendMessage("OnHover", gameObject);
	}

	void OnMouseExit() {
		// The colours taken on enter are put back.
		for (int i = 0; i < renderers.Length; i++)
			renderers[i].material.color = colors[i];
		transform.parent.SendMessage("OnHoverExit");
	}
}
