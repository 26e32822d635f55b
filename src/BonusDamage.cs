/*
 * Raises the damage of players and villagers while they stand inside this object's sphere trigger,
 * and grows a visual effect to the sphere's size while anyone is inside. On entry, the first
 * damage entry of the object's baseHit is multiplied by bonusDamagePercent and the object is
 * recorded in targets; on exit, that entry is divided back. TargetCheck prunes destroyed objects
 * every 2 s, and FXRadius eases transformFX toward targetRadius. Each coroutine is guarded by a
 * flag so only one copy runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(SphereCollider))]
public class BonusDamage : MonoBehaviour {
	[SerializeField] private ParticleEmitter emitter;
	[SerializeField] private Transform transformFX;
	private Dictionary<GameObject, Hit> targets=new Dictionary<GameObject, Hit>();
	private bool isActive=false;
	private bool isFXActive=false;
	private Vector3 fxRadiusScale=Vector3.one;
	private float targetRadius=1;
	private float maxRadius=5;
	private float maxSize=10;
	private float orgSize=2.5f;
	private float bonusDamagePercent=1.20f;

	void Start () 
	{
		// Reads the bonus from the parent's Building; if several bonus_melee_damage attributes
		// exist, the last one wins.
		Building building=transform.parent.GetComponent<Building>();
		if(building != null)
		{
			foreach(BuildingAttribute attribute in building.attributes)
			{
				if(attribute.attribute == BuildingAttribute.AttributeType.bonus_melee_damage)
				{
					// The attribute becomes a multiplier: 0.2 gives 1.2. The default 1.20 applies
					// only when no such attribute exists.
					bonusDamagePercent = 1+attribute.amount;
				}
			}
		}
		
		if(transformFX != null)
		{
			fxRadiusScale = transformFX.localScale;
		}
		// maxSize is the sphere's diameter, so radius 5 gives 10.
		maxRadius = GetComponent<SphereCollider>().radius;
		maxSize = maxRadius*2;
	}
	
	void OnTriggerEnter(Collider other) {
		if(other.tag != "Player" && other.tag != "Villager") {
			return;
		}
		
		Hit hit=null;
		if(other.tag == "Player") {
			hit = other.gameObject.GetComponent<PlayerMaster>().baseHit;
		}
		else if(other.tag == "Villager") {
			hit = other.gameObject.GetComponent<AIMind>().baseHit;
		}
		if(hit == null) {
			return;
		}
		
		// The shared baseHit is changed in place, once per listed object. Exit divides by the same
		// factor to undo it, so the factor must stay fixed and nonzero while anyone is inside.
		if(!targets.ContainsKey(other.gameObject)) {
			hit.damageArray[0].amount *= bonusDamagePercent;
			targets.Add(other.gameObject, hit);
		}
		if(emitter != null) {
			emitter.maxSize = maxSize;
		}
		targetRadius = maxRadius;
		
		// The flags keep a second copy of a coroutine from starting while one runs.
		if(!isActive) {
			StartCoroutine(TargetCheck());
		}
		if(!isFXActive) {
			StartCoroutine(FXRadius());
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(other.tag != "Player" && other.tag != "Villager") {
			return;
		}
		
		if(targets.ContainsKey(other.gameObject)) {
			targets[other.gameObject].damageArray[0].amount /= bonusDamagePercent;
			targets.Remove(other.gameObject);
		}
		
		if(targets.Count < 1) {
			if(emitter != null)
			{
				emitter.maxSize = orgSize;
			}
			// With no one inside, the effect eases back to its base scale.
			targetRadius = 1;
		}
	}
	
	IEnumerator TargetCheck () {
		isActive = true;
		List<GameObject> delList=new List<GameObject>();
		while(targets.Count > 0)
		{
			// Keys can't be removed while enumerating, so destroyed ones are gathered first.
			foreach(GameObject go in targets.Keys)
			{
				if(go == null)
				{
					delList.Add(go);
				}
			}
			foreach(GameObject go in delList)
			{
				targets.Remove(go);
			}
			delList.Clear();
			
			yield return new WaitForSeconds(2);
		}
		
		if(emitter != null)
		{
			emitter.maxSize = orgSize;
		}
		isActive = false;
	}
	
	bool CheckAtRadius() {
		if(Mathf.Approximately(transformFX.localScale.magnitude, (fxRadiusScale*targetRadius).magnitude)){
			return true;
		}
		return false;
	}
	
	IEnumerator FXRadius () {
		if(transformFX == null || isFXActive) {
			yield break;
		}
		isFXActive=true;
		while(true)
		{
			// Closes a fraction of the remaining gap each frame, about 3% at 60 fps, and holds the
			// height at its base y.
			Vector3 newScale = Vector3.Lerp(transformFX.localScale, fxRadiusScale*targetRadius, Time.deltaTime*2);
			newScale.y = fxRadiusScale.y;
			transformFX.localScale = newScale;
			if(CheckAtRadius())
			{
				break;
			}
			yield return null;
		}
		isFXActive = false;
	}
}
