using UnityEngine;
using System.Collections;

/*
 * AOE Impact should be used for attacks that cause a radial damage effect when they are created. 
 */
public class AOEImpact : MonoBehaviour {


	public float ragdollForce = 0.0f;
	public string[] tags = new string[]{"Player","Villager"};
	
	//attack attributes
	public float radius = 3;
	public Damage damage = new Damage(50);
	
	/// <summary>
	/// Runs on every enable, so a re-enabled object deals its damage again.
	/// </summary>
	void OnEnable () {
		//do a quick Overlap sphere
		transform.localRotation = Quaternion.Euler(0,Random.Range(0f,300f),0);
		// Only colliders on the Agents layer whose tag is listed in tags are damaged.
		Collider[] col = Physics.OverlapSphere(transform.position,radius,1 << LayerMask.NameToLayer("Agents"));
		foreach(Collider hit in col){
			if(hit && CheckTag(hit.tag)){
				hit.gameObject.SendMessage("OnDamage", new Hit(damage), SendMessageOptions.DontRequireReceiver);
			}
		}
		
		if(ragdollForce > 0.0f){
			StartCoroutine(ApplyForces());
		}

	}
	
	IEnumerator ApplyForces(){
		// Waits one frame before querying the Ragdoll layer, so ragdolls enabled in response to
		// this frame's damage can be found.
		yield return null;
		
		Collider[] col = Physics.OverlapSphere(transform.position,radius,1 << LayerMask.NameToLayer("Ragdoll"));
		foreach(Collider hit in col){
			if(hit && hit.rigidbody){
				hit.rigidbody.AddExplosionForce(ragdollForce,transform.position,radius,3.0f);
			}
		}
	}
	
	private bool CheckTag(string otherTag){
		foreach (string str in tags){
			if(str == otherTag)
				return true;
		}
		
		return false;
	}


}
