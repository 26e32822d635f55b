using UnityEngine;

/// <summary>
/// Finds a named transform anywhere below a root, inactive ones too.
/// </summary>
public static class Search {

	public static Transform FindTransform(Transform root, string name) {
		return Recursive.FindTransform(root, name);
	}
}
