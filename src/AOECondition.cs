/*
 * Turns this object into a trigger sphere that gives its Condition to Player- and Enemy-tagged
 * colliders on entry, then resends it once a second to everything still inside until the
 * condition's duration runs out. Start configures the collider, body and sound, then runs
 * coroutines that share isActive and the inside list: an optional delay gate, the reapply loop and
 * a fade-out that ends by destroying the parent object.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
public class AOECondition : MonoBehaviour {

	public Condition condition;
	public float startDelay = 0.0f;
	public float radius = 1.0f;
	private bool isActive = true;
	/// <summary>
	/// Objects already given the condition; entry adds and exit removes, so leaving and re-entering
	/// applies it again at once.
	/// </summary>
	private  List<GameObject> inside = new  List<GameObject>();
	
	public AudioClip soundFX;
	public bool effectPlayer = true;
	
	void Start () {
		init ();
		if(startDelay > 0.0f){
			StartCoroutine( DelayedActivate() );
		}
		StartCoroutine( ReApplyCondition() );
		StartCoroutine( FadeDestroy() );
		
	}
	
	public void init(){
		SphereCollider sphere = this.GetComponent<SphereCollider>();
		sphere.radius = this.radius;
		sphere.isTrigger = true;
		
		rigidbody.isKinematic = true;
		rigidbody.useGravity = false;	
		
		if(soundFX != null){
			audio.clip = soundFX;
			audio.minDistance = this.radius;
			// Only conditions lasting more than one second loop their sound.
			if(condition.duration > 1){
				audio.loop = true;
			}
			audio.PlayDelayed(this.startDelay);
		}
	}
	
	IEnumerator DelayedActivate(){
		this.collider.enabled = false;
		this.isActive = false;
		yield return new WaitForSeconds(startDelay);
		this.isActive = true;
		this.collider.enabled = true;
		
	}
	
	void OnTriggerEnter(Collider other){
		if(!isActive){
			return;
		}
		if(!effectPlayer && other.tag == "Player"){
			return;
		}
		if(other.tag != "Player" && other.tag != "Enemy"){
			return;
		}
		if(inside.Contains( other.gameObject)){
			return;
		}
		
		inside.Add(other.gameObject);
		other.gameObject.SendMessage("OnApplyCondition", condition, SendMessageOptions.DontRequireReceiver);
	}
	
	IEnumerator ReApplyCondition(){
		if(startDelay > 0.0f){
			yield return new WaitForSeconds(startDelay);
		}
		
		float start = Time.time;
		// With duration 3 and pulses one second apart, this sends at roughly 0, 1, 2 and 3 seconds
		// after activation, about four pulses.
		while(Time.time <= condition.duration + start){
			if(!isActive){
				break;
			}
			
			foreach( GameObject go in inside ){
				// One destroyed while inside raises no exit and stays listed.
				if(go != null){
					go.SendMessage("OnApplyCondition",condition,SendMessageOptions.DontRequireReceiver);
				}
			}
			yield return new WaitForSeconds(1.0f);
		}
		
	}
	
	void OnTriggerExit(Collider other){
		inside.Remove( other.gameObject);	
	}
	
	IEnumerator FadeDestroy(){
		// Particles stop emitting at 95% of the duration and the area switches off at 100%. The
		// volume then steps 1, 0.83, … 0 over seven half-second waits, about 3.5 s, before the
		// parent and this child are destroyed.
		yield return new WaitForSeconds(condition.duration * 0.95f + startDelay);
		foreach (Transform t in transform) {
               if (t.particleEmitter != null) {
                       t.particleEmitter.emit = false;
               }
        }
		yield return new WaitForSeconds(condition.duration * 0.05f);
		
		isActive = false;
		collider.enabled = false;
		
		for (int i = 0; i<7 ; i++){
			audio.volume = 1f - i/6f;
			yield return new WaitForSeconds(0.5f);
		}
		
		GameObject.Destroy(transform.parent.gameObject);
		
	}
	
}
