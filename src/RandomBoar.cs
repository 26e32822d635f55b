/*
 * Tints the first skinned mesh whose name contains "BOAR" with one of three colours and scales the
 * whole object uniformly by a factor of 1 plus or minus randomScale.x, so an x scale of 2 ends
 * between 1.8 and 2.2. It then removes this component, so it runs once at spawn.
 */
using UnityEngine;

public class RandomBoar : MonoBehaviour {
	
	public Material[] bodyMats;
	public GameObject[] voices;
	
	private Material bodyMat;
	private SkinnedMeshRenderer[] skinnedMeshes;
	
	public Vector3 randomScale = new Vector3(0.1f,0.1f,0.1f);

	void Start () {
		skinnedMeshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		
		Color[] colors = {new Color(1,1,1,1),new Color(0.5f,0.5f,0.5f,1),new Color(0.82f,0.69f,0.57f,1)};
		
		FindSkinnedMatch("BOAR").material.color = colors[Random.Range(0,colors.Length)];

		if(randomScale != Vector3.zero) {
			// random scale
			float scale = gameObject.transform.localScale.x * (1+Random.Range(-randomScale.x, randomScale.x));
			gameObject.transform.localScale = new Vector3(scale,scale,scale);
		}

		Destroy(this);
	}
	
	// need a bit better mesh searching
	SkinnedMeshRenderer FindSkinnedMatch (string match) {
		// Returns the first match in GetComponentsInChildren order, or null if none.
		foreach(SkinnedMeshRenderer mesh in skinnedMeshes) {
			if(mesh.name.Contains(match)) {
				return mesh;
			}
		}
		return null;
	}
}
