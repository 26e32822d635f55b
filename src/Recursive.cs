using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hierarchy look-ups that, unlike GameObject.Find, reach inactive children. Each returns null
/// (or an empty array) when nothing matches.
/// </summary>
public static class Recursive {

	public static GameObject Find(GameObject root, string name) {
		Transform t = FindTransform(root.transform, name);
		return t != null ? t.gameObject : null;
	}

	public static GameObject Find(Transform root, string name) {
		return Find(root.gameObject, name);
	}

	/// <summary>
	/// The root is an active object found by name; the child may be inactive.
	/// </summary>
	public static GameObject Find(string rootName, string childName) {
		GameObject root = GameObject.Find(rootName);
		if (root == null)
			return null;
		return Find(root, childName);
	}

	public static Transform FindTransform(Transform root, string name) {
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
			if (t != root && t.name == name)
				return t;
		}
		return null;
	}

	public static Transform FindTransform(string rootName, string childName) {
		GameObject go = Find(rootName, childName);
		return go != null ? go.transform : null;
	}

	public static Transform[] FindWithTag(Transform root, string tag) {
		List<Transform> found = new List<Transform>();
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
			if (t != root && t.tag == tag)
				found.Add(t);
		}
		return found.ToArray();
	}

	public static void SetLayers(GameObject root, int layer) {
		foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
			t.gameObject.layer = layer;
		}
	}

	/// <summary>
	/// The first scene object of that type with that name, inactive ones too.
	/// </summary>
	public static Object FindFirstOfType(string name, System.Type type) {
		foreach (Object o in Resources.FindObjectsOfTypeAll(type)) {
			if (o.name == name)
				return o;
		}
		return null;
	}
}
