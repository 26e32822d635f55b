/*
 * Runs a tower that fires several beams in bursts, each beam holding one target. While active,
 * each beam turns toward its target, stretches to reach it and drains its health every frame. When
 * the burst ends, every beam is cancelled and a cooldown starts. Targets come from OnAgro calls
 * and from a nearest-first scan of the child AiAgro's in-range list. targetList records the
 * objects already assigned, so no object takes two beams. Range, cooldown and damage are read from
 * Building attributes in Start.
 */
using UnityEngine;
using System.Collections.Generic;

public class BeamObelisk : MonoBehaviour {
	[System.Serializable]
	class Beam {
		public GameObject beamGO;
		public GameObject myTargetGO;
		public Transform myTransform;
		public Health myTargetHealth;
		public bool isVisible;
	}
	
	[SerializeField] private Beam[] beams;
	private bool isActive=false;
	private AiAgro myAgro;
	private Transform myTransform;
	
	private float disableTime=0;
	private float cooldownTime=5;
	private GameObject cooldownBar;
	private float damage=.5f;
	/// <summary>
	/// Objects currently held by a beam; TargetObject refuses any object already listed here.
	/// </summary>
	private List<GameObject> targetList=new List<GameObject>();

	private Hit killHit;
	
	void Start () {
		myTransform = transform;
		myAgro = GetComponentInChildren<AiAgro>();
		
		killHit = new Hit(new Damage(1f, gameObject));
		
		foreach(Beam beam in beams) {
			beam.myTransform = beam.beamGO.transform;
		}
		
		Building building=GetComponent<Building>();
		myAgro.Radius = building.GetAttribute(BuildingAttribute.AttributeType.range);
		cooldownTime = building.GetAttribute(BuildingAttribute.AttributeType.cooldown);
		damage = building.GetAttribute(BuildingAttribute.AttributeType.damage);
		
		cooldownBar = Recursive.Find(gameObject, "CooldownBar");
	}

	void Update () {
		if(isActive) {
			if(Time.time > disableTime) {
				// Burst over: hide every beam, then wait cooldownTime before any beam may fire
				// again.
				for(int i=0; i<beams.Length; i++) {
					if(beams[i].isVisible)
						CancelBeam(i);
				}
				
				disableTime = Time.time + cooldownTime;
				isActive=false;
				
				if(cooldownBar != null)
				{
					cooldownBar.SendMessage("ShowCooldown", disableTime);
				}
			
				// ToArray gives a copy, so destroyed entries, which compare equal to null, can be
				// removed during the loop.
				foreach(GameObject go in targetList.ToArray())
				{
					if(go == null)
					{
						targetList.Remove(go);
					}
				}
				return;
			}
		}
		else
		{
			// Inactive and still cooling down, so nothing fires.
			if(Time.time < disableTime)
				return;
		}
		
		for(int i=0; i<beams.Length; i++) {
			if(beams[i].myTargetGO != null) {
				// The first beam to fire after a cooldown opens a burst lasting half the cooldown;
				// with cooldownTime 5 the tower fires for 2.5 s, then rests 5 s.
				if(!beams[i].isVisible && !isActive)
				{
					isActive = true;
					disableTime = Time.time + cooldownTime/2;
				}
				EmitBeam(i);
			}
			else {
				// A free beam looks for the nearest unclaimed object in range every frame.
				TargetInRange();
				if(beams[i].myTargetGO == null && beams[i].isVisible)
					CancelBeam(i);
			}
		}
	}
	
	void OnAgro(GameObject go)
	{
		if(targetList.Contains(go))
		{
			return;
		}
		
		// TargetObject adds go to targetList on its first success, so only the first free beam
		// takes it.
		for(int i=0; i<beams.Length; i++) {
			if(beams[i].myTargetGO == null) {
				TargetObject(go, i);
			}
		}
	}
	
	void TargetObject(GameObject go, int beamID)
	{
		if(targetList.Contains(go))
		{
			return;
		}
		
		Health health=go.GetComponent<Health>();
		if(health == null || health.isDead)
		{
			return;
		}
		
		if(beams[beamID].myTargetGO == null)
		{
			beams[beamID].myTargetGO = go;
			beams[beamID].myTargetHealth = health;
			
			targetList.Add(go);
			
			return;
		}
	}
	
	void OnKilledTarget(GameObject go)
	{
		for(int i=0; i<beams.Length; i++) {
			if(beams[i].myTargetGO == go) {
				if(targetList.Contains(go))
				{
					targetList.Remove(go);
				}
				CancelBeam(i);
				return;
			}
		}
	}
	
	void EmitBeam(int beamID)
	{
		// Aims one unit above the target's pivot.
		Vector3 targetPoint = beams[beamID].myTargetGO.transform.position+Vector3.up;
		float distance = Vector3.Distance(beams[beamID].myTransform.position, targetPoint);
		
		if(!beams[beamID].beamGO.activeSelf)
		{
			beams[beamID].beamGO.SetActive(true);
			beams[beamID].isVisible = true;
		}
		
		// Check target is still in-range
		if(distance > myAgro.Radius+1)
		{
			CancelBeam(beamID);
			return;
		}
		
		beams[beamID].myTransform.LookAt(targetPoint);
		
		// Stretch beam to target
		beams[beamID].myTransform.localScale = new Vector3(beams[beamID].myTransform.localScale.x, beams[beamID].myTransform.localScale.y, distance/5);
		
		// Damage target
		beams[beamID].myTargetHealth.current -= damage*Time.deltaTime;
		
		// Damage is per second per beam: with damage 0.5 a target loses 0.5 health each second. At
		// zero, killHit is passed to OnDamage and the beam is freed.
		if(beams[beamID].myTargetHealth.current <= 0)
		{
			beams[beamID].myTargetHealth.OnDamage(killHit);
			CancelBeam(beamID);
		}
	}
	
	void CancelBeam(int beamID)
	{
		if(targetList.Contains(beams[beamID].myTargetGO))
		{
			targetList.Remove(beams[beamID].myTargetGO);
		}
		
		beams[beamID].myTargetGO = null;
		beams[beamID].beamGO.SetActive(false);
		beams[beamID].isVisible = false;
	}
	
	void TargetInRange()
	{
		float minDistance=float.PositiveInfinity;
		GameObject closestGO=null;
		for(int i=0; i<beams.Length; i++) {
			if(beams[i].myTargetGO != null)
			{
				continue;
			}
		
			if(myAgro.inRangeList.Count > 0)
			{
				foreach(GameObject go in myAgro.inRangeList) {
					// Skips destroyed objects and ones another beam already holds.
					if(go == null || targetList.Contains(go)) {
						continue;
					}
				
					float distance = Vector3.Distance(myTransform.position, go.transform.position);
					if(distance<minDistance) {
						closestGO = go;
						minDistance = distance;
					}
				}
			}
			
			if(closestGO != null)
			{
				// TargetObject still rejects dead objects and ones without Health.
				TargetObject(closestGO, i);
			}
		}
	}
}
