/*
 * Treats its direct children as one group in which only one child is shown. EnableObject activates
 * the child with the given name and deactivates every other, and enabling the component shows the
 * child named by first.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleObjectGroup : MonoBehaviour {

	public string first;
	List<GameObject> objList = new List<GameObject>();
	
	void Awake() {
		// Children are collected once in Awake, so children added later are not part of the group.
		foreach( Transform child in transform ) {
			if ( child == transform ) continue;
			objList.Add(child.gameObject);
		}
	}
	
	void OnEnable() {
		if ( first != string.Empty ) {
			EnableObject(first);
		}
	}
	
	public void EnableObject( string name ) {
		foreach( GameObject obj in objList ) {
			if ( obj.name == name ) {
				obj.SetActive(true);
			} else {
				obj.SetActive(false);
			}
		}
	}
}
