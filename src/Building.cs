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
	public GameObject[] lights = new GameObject[0];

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
		foreach (GameObject light in lights)
			light.SetActive(on);
	}

	public void EnableEmitters(bool on) {
		foreach (ParticleEmitter emitter in GetComponentsInChildren<ParticleEmitter>(true))
			emitter.emit = on;
	}

	/// <summary>
	/// Sent by OnMouseClick: shows this building in the upgrade window when no other window is open.
	/// </summary>
	void Upgrade() {
		if (WindowManager.Instance.GetWindowCount() > 0)
			return;
		GameObject window = Recursive.Find("Windows", "UpgradeWindow");
		window.SetActive(true);
		window.GetComponent<UpgradeWindow>().UpgradeBuilding(this);
	}

	/// <summary>
	/// A foe killed by this structure counts in the "Structures" row of the victory screen.
	/// </summary>
	void OnKilledTarget(GameObject target) {
		killCount++;
	}
}
