/*
 * Turns a dying character into a ragdoll that looks like it, then removes itself after a delay.
 * Start caches every renderer below this object, then, if a source is set, copies its visible
 * meshes' materials, scale, optional child poses and velocity before destroying it, and may add a
 * random push. OnEnable runs before Start, so the removal timer counts from enabling, not from
 * syncing. The outline shader and terrain mask are static, so they are looked up once and shared
 * by every ragdoll.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RagdollSync : MonoBehaviour {
	
	/// <summary>
	/// 999 marks the mask as unset; the first Awake replaces it with the Terrain layer bit, which
	/// later instances will not match again.
	/// </summary>
	private static LayerMask layerMask = 999;
	
	public Transform syncObjectTransform;
	public bool addRandomForce = false;
	public bool forceAlignment = false;
	
	private Transform myTransform;
	private Transform[] meshTransforms;
	private static Shader outlineShader = null;
	
	public Transform forceTrans;
	
	public GameObject armature;
	public float removeSeconds = 15f;
	
	private void Awake() {
		myTransform = transform;
		if((int)layerMask == 999) {
			layerMask = 1<<LayerMask.NameToLayer("Terrain");
		}
	}
	
	private void Start() {
		GetAllRenderers();
		
		// sync 
		if(syncObjectTransform != null) {
			SyncToObject(syncObjectTransform);
		}
		
		// add force?
		if(addRandomForce) {
			RandomForce();
		}
	}
	
	private void OnEnable () {
		if(outlineShader == null) {
			outlineShader = Shader.Find("Outlined/NewOutline");
		}
		
		StartCoroutine(RemoveBody());
	}
	
	private IEnumerator RemoveBody () {
		// With the default removeSeconds of 15 the body stays 2 + 7.5 = 9.5 seconds.
		yield return new WaitForSeconds(2+removeSeconds*0.5f);
		
		if(armature != null) {
			armature.SetActive(false);
		}
		rigidbody.isKinematic = true;
		Destroy(gameObject);
	}
	
	private void GetAllRenderers() {
		// Passing true includes inactive children, so meshes hidden now can still be switched on
		// by SyncToObject.
		Renderer[] renderers = myTransform.GetComponentsInChildren<Renderer>(true);
		meshTransforms = new Transform[renderers.Length];
		for(int i=0; i != renderers.Length; i++) {
			meshTransforms[i] = renderers[i].transform;
		}
	}
	
	public void SyncToObject(Transform source) {
		if(meshTransforms == null) {
			GetAllRenderers();
		}
		
		// get renderers
		Renderer[] renderersFrom = source.GetComponentsInChildren<Renderer>(false);
		
		// sync scales
		myTransform.localScale = source.localScale;
		
		// replace meshes, active those that are dying ignore pooled
		Dictionary<string, Transform> sourceRenderersByName = new Dictionary<string, Transform>();
		// Only active source renderers are listed; those visible and not tagged Projectile are
		// keyed by name so the ragdoll's same-named meshes can find them.
		foreach(Renderer renderer in renderersFrom) {
			// Of two visible source renderers that share a name, the later one is kept.
			if(renderer.isVisible && renderer.tag != "Projectile") {
				sourceRenderersByName[renderer.name] = renderer.transform;
			}
		}
		
		// cycle each target's renderer and match it's source
		foreach(Transform meshTransform in meshTransforms) {
			if(sourceRenderersByName.ContainsKey(meshTransform.name) 
				&& sourceRenderersByName[meshTransform.name].renderer != null
				&& sourceRenderersByName[meshTransform.name].renderer.enabled) {
				
				// enable this object
				meshTransform.gameObject.SetActive(true);
				// copy mesh
				if(sourceRenderersByName[meshTransform.name].renderer != null) {
					// copy and remove outlines
					List<Material> newMaterials = new List<Material>();
					foreach(Material mat in sourceRenderersByName[meshTransform.name].renderer.materials) {
						// Materials using the outline shader are dropped, so the ragdoll keeps the
						// source's look without its outline.
						if(mat.shader != outlineShader) {
							newMaterials.Add(mat);
						}
					}
					
					meshTransform.renderer.materials = newMaterials.ToArray();
					meshTransform.renderer.enabled = true;
				}
			}
		}
		
		// copy bone positions if wanted |TRS|
		if(forceAlignment) {
			// Only direct children of this transform move, and only those whose name matches a
			// collected source renderer.
			foreach(Transform child in transform) {
				if(sourceRenderersByName.ContainsKey(child.name)) {
					child.position = sourceRenderersByName[child.name].position;
					child.rotation = sourceRenderersByName[child.name].rotation;
				}
			}
		}
		
		// copy current velocity
		Rigidbody sourceRigidbody = source.GetComponent<Rigidbody>();
		if(rigidbody != null && sourceRigidbody != null) {
			rigidbody.velocity = sourceRigidbody.velocity;
			rigidbody.angularVelocity = sourceRigidbody.angularVelocity;
		}
		
		// remove the now redundant dying renderers gameObject
		Destroy(source.gameObject);
		
		// fin!
	}
	
	private void RandomForce () {
		Rigidbody tRigidbody = (forceTrans != null) ? forceTrans.rigidbody : rigidbody;
		// The integer overload gives x and z whole numbers from -25 to 24, while y is a float from
		// 0 to 10, so the push is never downward.
		tRigidbody.AddForce(new Vector3(Random.Range(-25,25), Random.Range(0f,10f), Random.Range(-25,25)), ForceMode.Impulse);
	}
	
	public void HitForce (Vector3 hitVector) {
		Rigidbody tRigidbody = (forceTrans != null) ? forceTrans.rigidbody : rigidbody;
		// A hit vector of length 500 is scaled to length 250 in the same direction; shorter ones
		// pass unchanged.
		tRigidbody.AddForce(Vector3.ClampMagnitude(hitVector, 250f), ForceMode.Impulse);
	}
}
