/*
 * Gives a wolf its look once: the STANDARD_WOLF skinned mesh gets bodyMats[1] about 15% of the
 * time, otherwise bodyMats[0] tinted one of three colors, then a uniform scale, and the component
 * removes itself.
 */
using UnityEngine;

public class RandomWolf : MonoBehaviour {
	public Material[] bodyMats;
	public GameObject[] voices;
	public Vector3 randomScale = new Vector3 (0.1f, 0.1f, 0.1f);
	private Material bodyMat;
	
	private SkinnedMeshRenderer[] skinnedMeshes;
	
	void Start ()
	{
		skinnedMeshes = transform.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		
		int matIndex = 0;
		if (Random.value > 0.85f) matIndex = 1;
		Color[] colors = {new Color(1f,1f,1f,1f),new Color(0.5f,0.5f,0.5f,1f),new Color(0.85f,0.69f,0.57f,1f)};
		
		
		
		FindSkinnedMatch ("STANDARD_WOLF").material = bodyMats[matIndex];
		if (matIndex == 0) {
			FindSkinnedMatch ("STANDARD_WOLF").material.color = colors[Random.Range(0,colors.Length)];
		}
		
		if (randomScale != Vector3.zero) {
			// One factor from x drives all three axes, so proportions hold within ±10% by default.
			float x = gameObject.transform.localScale.x*(1f + Random.Range (-randomScale.x, randomScale.x));
			gameObject.transform.localScale = new Vector3 (x, x, x);
		}
		
		Destroy (this);	
	
	}
	
	SkinnedMeshRenderer FindSkinnedMatch(string match){
		foreach (SkinnedMeshRenderer mesh in skinnedMeshes) {
			if (mesh.name.Contains (match)) {
				return mesh;
			}
		}
		return null;
	}
}
