using UnityEngine;

/// <summary>
/// The village's HUD on the "VillageHUD" object: coins with their last change, population and its cap,
/// and the seconds until the next wave. TownCenter sends it CoinUpdate(change) and, once a second,
/// UpdateHUD. The object is the wave timer: a double click on it starts the wave now.
/// </summary>
public class VillageHUD : MonoBehaviour {
	public UILabel coinsLabel;
	public UILabel populationLabel;
	public UILabel waveLabel;

	private MobSpawner spawner;
	private int lastChange;

	void Start() {
		spawner = GameObject.Find("MobMaster").GetComponent<MobSpawner>();
		UpdateHUD();
	}

	void CoinUpdate(int change) {
		lastChange = change;
		UpdateHUD();
	}

	// The countdown is negative while a wave runs, which shows as 0.
	void UpdateHUD() {
		coinsLabel.text = TownCenter.Instance.coins + " (" + lastChange.ToString("+0;-0") + ")";
		populationLabel.text = TownCenter.Instance.population + "/" + TownCenter.Instance.populationCap;
		waveLabel.text = (int)Mathf.Max(0.0f, spawner.secondsUntilWave) + "s";
	}

	void OnDoubleClick() {
		spawner.SpawnNow();
	}
}
