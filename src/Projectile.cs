/*
 * A physics projectile that is pushed forward once in Start. Its first qualifying trigger contact
 * sends randomly scaled damage, may apply a copy of its condition, plays the impact sound and
 * starts a fade-out that destroys it. Unless canBounce is set, it stops on impact, turns off its
 * collider and sticks to an agent it hits. A separate ten-second timer started in Start destroys
 * it whether or not it hits anything.
 */
using UnityEngine;
using System;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(Collider))]
public class Projectile : MonoBehaviour {

	public enum HitMask {
		none,
		enemy,
		player,
		ground
	}
	
	public float speed = 0.5f;
	public float hitRadius = 0.25f;
	public float hitAOERadius = 0.5f;
	
	public float randomDamageRange = 0.2f;
	public GameObject travelPrefabFX;
	public AudioClip travelAudioClip;
	
	public GameObject sourceGO;
	
	
	public HitMask ignoreMask = HitMask.none;
	public string[] ignoreTags;
	public bool canBounce = false;

	public GameObject impactPrefabFX;
	public AudioClip impactAudio;
	
	public Damage damageOnHit;
	
	[SerializeField]
	private float destroyDelay = 10.0f;

	
	public Condition conditon;
	public float conditionChance = 0.0f;
	
	private LayerMask _ignoreRaycastLayer;

	[SerializeField]
	private GameObject trail;
	private GameObject myGO;

	IEnumerator DestroySelf(){
		yield return new WaitForSeconds(10.0f);
		if(gameObject != null){
			GameObject.Destroy(gameObject);
		}
	}
	

	// Use this for initialization
	private void Start () {
		// NameToLayer gives a layer index, which is compared with the layer of each object
		// touched.
		_ignoreRaycastLayer = LayerMask.NameToLayer("Ignore Raycast");
		
		// A single impulse, so the actual travel speed is speed divided by the rigidbody's mass.
		rigidbody.AddForce(transform.forward * speed, ForceMode.Impulse);
		
		myGO = gameObject;
				
		StartCoroutine(DestroySelf());
	}
	
    
	private void OnTriggerEnter(Collider other){
		if( other.gameObject.layer == _ignoreRaycastLayer )
		{
			return;
		}
		
		foreach(string tag in ignoreTags){
			if(other.tag == tag)
			{
				return;
			}
		}
		
		if(other.name.Contains("SpikedBarrier")){
			return;
		}
		
		if(ignoreMask == HitMask.enemy && other.tag == "Enemy"){
			return;
		}
		if(ignoreMask == HitMask.player && other.tag == "Player"){
			return;
		}
		
		
		// Zeroing the velocity and making the body kinematic stops physics from moving it on;
		// disabling the collider stops any further trigger hits.
		if(!canBounce){
			if(! rigidbody.isKinematic ){
				rigidbody.velocity = Vector3.zero;
				rigidbody.angularVelocity = Vector3.zero;
				rigidbody.isKinematic = true;
			}
			collider.enabled = false;
			
		
			if(other.tag == "Player" || other.tag == "Enemy" || other.tag == "Villager"){
				//If we are victem of froward momentum when hitting an enemy, freeze our position (Wobble fixer)
				 Vector3 newPos = other.gameObject.transform.position;
				 // Moves to the target's x and z but keeps the projectile's own height, then
				 // parents it so it travels with the target.
				 newPos.y = transform.position.y;
				 transform.parent = other.gameObject.transform;
				 transform.position = newPos; 
			}
		}
	
		//disable projectile trail
		if(trail != null){
			trail.SetActive(false);
		}
		
		//send damage message to gameObject
		other.gameObject.SendMessage("OnDamage" , new Hit( sourceGO, damageOnHit * (UnityEngine.Random.Range( 1.0f - randomDamageRange, 1.0f + randomDamageRange)) ), SendMessageOptions.DontRequireReceiver);

		//conditions immediately added to player and villagers
		if(conditionChance >= 1.0f || UnityEngine.Random.value >= 1.0f - conditionChance){
			// Each target gets a new copy whose timer starts now. A chance of 0.3 passes when
			// Random.value is at least 0.7, about 30% of hits; any chance of 1 or more always
			// passes.
			other.gameObject.SendMessage("OnApplyCondition",new Condition(conditon), SendMessageOptions.DontRequireReceiver);
		}		
		
		//play impactSound;
		if(impactAudio != null)
			AudioSource.PlayClipAtPoint(impactAudio,transform.position);
		
		
		StartCoroutine(FadeDestroy());
		return;
	}

	IEnumerator FadeDestroy(){
		foreach (Transform t in transform) {
               if (t.particleEmitter != null) {
                       t.particleEmitter.emit = false;
               }
        }
		
		// A bouncing projectile that is still moving is slowed to a tenth of its speed.
		if( !rigidbody.isKinematic){
			rigidbody.velocity = rigidbody.velocity * 0.1f;
			
		}
		
		if(audio.isPlaying){
			
			// Volume goes 0.8, 0.7, … 0.0 over nine 0.1 s waits, about 0.9 s; when the source is
			// silent, the wait is destroyDelay instead.
			for (int i =0 ; i<9 ; i++){
				audio.volume = 0.8f - (i*0.1f);
				
			yield return new WaitForSeconds(0.1f); 
			}
		}else{
	        
			yield return new WaitForSeconds(destroyDelay); 
		}

		GameObject.Destroy(myGO);
	}
	
	
	public void SetSource(GameObject source){
		sourceGO = source;
	}
}
