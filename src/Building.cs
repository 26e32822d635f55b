using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A structure that can stand on a plot: its inspector data and attributes.
/// </summary>
public class Building : MonoBehaviour {
	public enum BuildingClass { All, Housing, Production, Defence }
	public enum PlotSize { tiny, small, wall, any }

	public static int killCount = 0;

	public string shortName;
	public string description;
	public int techLevel = 1;
	public int upgradeLevel = 1;
	public int cost = 0;
	public int coinRefund = 0;
	public bool canSell = true;
	public BuildingClass buildingClass = BuildingClass.All;
	public PlotSize plotSize = PlotSize.small;
	public List<BuildingAttribute> attributes = new List<BuildingAttribute>();
	public bool isInUse = false;
	public Plot plot;

	public Vector3 position {
		get { return transform.position; }
	}

	/// <summary>
	/// The sum of this building's attributes of that type; 0 when it has none.
	/// </summary>
	public float GetAttribute(BuildingAttribute.AttributeType type) {
		float total = 0.0f;
		foreach (BuildingAttribute attribute in attributes) {
			if (attribute.attribute == type)
				total += attribute.amount;
		}
		return total;
	}

	public void EnableLights(bool on) {
	}

	public void EnableEmitters(bool on) {
	}
}
