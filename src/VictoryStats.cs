/*
 * Fills the end-of-level statistics panel each time it is enabled. It reads the player's kill
 * counters and deaths, AIMind's static villager kill counters, TownCenter totals, the spawner's
 * wave and Building.killCount. Each figure goes into the child label at a path such as
 * "Player/Orcs", and the Total rows add player and villager figures together. The player and
 * spawner are found by object name in Awake, so objects named "Player" and "MobMaster" must exist
 * then.
 */
using UnityEngine;

public class VictoryStats : MonoBehaviour {

	private PlayerMaster player;
	private MobSpawner	spawner;
	
	public Transform continueButton;
	
	void Awake() {
		player = GameObject.Find("Player").GetComponent<PlayerMaster>();
		spawner = GameObject.Find("MobMaster").GetComponent<MobSpawner>();
	}
	
	void OnEnable() {
		
		// These three locals start as the player's kills and later gain the villagers' kills to
		// feed the Total rows.
		int goblins = player.killStats["Goblin"];
		int orcs = player.killStats["Orc"];
		int trolls = player.killStats["Troll"];
		
		UpdateLabel("Player/Deaths", player.deaths.ToString ("N0"));
		
		UpdateLabel ("Player/Goblins", player.killStats["Goblin"].ToString("N0"));
		UpdateLabel ("Player/Orcs", player.killStats["Orc"].ToString ("N0"));
		UpdateLabel ("Player/Trolls", player.killStats["Troll"].ToString ("N0"));
		
		// Animals are the sum of the wolf, bear, stag and boar counters; the villagers' kills of
		// the same four are added later for Total/Animals.
		int animals = player.killStats["Wolf"] + player.killStats["Bear"] + player.killStats["Stag"] + player.killStats["Boar"];
		
		UpdateLabel ("Player/Animals", animals.ToString ("N0"));
			
		UpdateLabel ("Player/Totals", player.totalKills.ToString ("N0"));
		
		UpdateLabel ("Player/Bow", player.bowKills.ToString ("N0"));
		UpdateLabel ("Player/Sword", player.swordKills.ToString ("N0"));
		UpdateLabel ("Player/Keg", player.kegKills.ToString ("N0"));
		UpdateLabel ("Player/Unarmed", player.unarmedKills.ToString ("N0"));		
		
		int villagerAnimalKills = AIMind.killStats["Wolf"] + AIMind.killStats["Bear"] + AIMind.killStats["Stag"] + AIMind.killStats["Boar"];
		
		UpdateLabel ("Villagers/Animals", villagerAnimalKills.ToString ("N0"));			
		
		animals += villagerAnimalKills;
		
		goblins += AIMind.killStats["Goblin"];
		orcs += AIMind.killStats["Orc"];
		trolls += AIMind.killStats["Troll"];
		
		UpdateLabel ("Villagers/Goblins", AIMind.killStats["Goblin"].ToString ("N0"));
		UpdateLabel ("Villagers/Orcs", AIMind.killStats["Orc"].ToString ("N0"));
		UpdateLabel ("Villagers/Trolls", AIMind.killStats["Troll"].ToString ("N0"));
		
		int totalVillagerKills = villagerAnimalKills;
		// The villager total covers the four animals plus goblins, orcs and trolls, e.g. 5 animals
		// + 3 + 2 + 1 = 11.
		totalVillagerKills += AIMind.killStats["Goblin"] + AIMind.killStats["Orc"] + AIMind.killStats["Troll"];
		
		UpdateLabel ("Villagers/Totals", totalVillagerKills.ToString ("N0"));
		UpdateLabel ("Villagers/Deaths", TownCenter.Instance.villagerDeathCount.ToString("N0"));
		
		UpdateLabel ("Coins", TownCenter.Instance.totalCoins.ToString ("N0"));	
		
		System.TimeSpan t = System.TimeSpan.FromSeconds( Time.timeSinceLevelLoad );
		// E.g. 3725 seconds shows 1:02:05. Hours is only the hour part of the TimeSpan, so whole
		// days are not shown.
		string timeString = string.Format("{0:D1}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds );		// display hours, minutes, seconds
		
		UpdateLabel ("Time", timeString);
		
		UpdateLabel ("Waves", spawner.wave.ToString ());
		UpdateLabel ("Structures/Totals", Building.killCount.ToString ());
		
		UpdateLabel ("Total/Animals", animals.ToString ("N0"));
		UpdateLabel ("Total/Goblins", goblins.ToString ("N0"));
		UpdateLabel ("Total/Orcs", orcs.ToString ("N0"));
		UpdateLabel ("Total/Trolls", trolls.ToString ("N0"));
		UpdateLabel ("Total/Deaths", (player.deaths + TownCenter.Instance.villagerDeathCount).ToString ("N0"));
		// Unlike the per-side totals, the overall total also adds Building.killCount, the figure
		// shown as Structures/Totals.
		int totalKills = player.totalKills + totalVillagerKills + Building.killCount;
		UpdateLabel ("Total/Totals", totalKills.ToString ("N0"));
		
		// On map 10 the quit button is hidden and continueButton is shown instead, but only when
		// both exist.
		if(TownCenter.Instance.mapID == 10) {
			Transform trans = transform.FindChild("QuitButton");
			if(trans != null && continueButton != null){
				trans.gameObject.SetActive(false);
				continueButton.gameObject.SetActive(true);
			}
		}

	}
	
	void UpdateLabel( string name, string text ) {
		// The name is a slash-separated path below this transform; a missing child, or a child
		// without a UILabel, is skipped without any message.
		Transform trans = transform.FindChild( name );
		
		if ( trans == null ) return;
		
		UILabel label = trans.GetComponent<UILabel>();
		if ( label != null ) {
			label.text = text;
		}
	}
}
