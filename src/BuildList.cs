/*
 * Loads every prefab under Resources/Structures tagged Building into a static dictionary keyed 0,
 * 1, 2 in load order, and answers upgrade-level queries against that dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildList : MonoBehaviour {
	public static Dictionary<int, GameObject> buildingList=new Dictionary<int, GameObject>();

	void Awake () {
		ReadPrefabs();
	}
	
	void ReadPrefabs()
	{
		Object[] structures=Resources.LoadAll("Structures", typeof(GameObject));
		
		int i=0;
		foreach(Object structure in structures)
		{
			GameObject go=(GameObject)structure;
			if(go.tag != "Building")
				continue;
			if(!buildingList.ContainsKey(i)) {
				buildingList.Add(i++, go);
			}
		}
	}
	
	public static int GetMaxLevel(string building) {
		int maxLevel=1;
		foreach(GameObject go in buildingList.Values)
		{
			Building b=go.GetComponent<Building>();
			if(b == null) {
				continue;
			}
			// The result is at least 1: the highest upgradeLevel among matching prefabs that the
			// town's tech level allows.
			if(b.shortName == building && b.techLevel <= TownCenter.Instance.techLevel) {
				maxLevel = Mathf.Max(maxLevel, b.upgradeLevel);
			}
		}
		return maxLevel;
	}
}
