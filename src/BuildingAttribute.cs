/*
 * Holds one building effect as a type and an amount, and formats it as a colour-tagged line of
 * text in which [RRGGBB] opens a colour and [-] closes it.
 */
using UnityEngine;

[System.Serializable]
public class BuildingAttribute {
	
	public enum AttributeType {
		generic=0,
		population,
		villager_health,
		villager_respawn,
		villager_weapons,
		arrow_production,
		bonus_melee_damage,
		heals_allies_in_range,
		slow_movement,
		bonus_coin_rate,
		resurect_time,
		bonus_heal_rate,
		damage,
		range,
		cooldown,
		build_discount,
	}

	public AttributeType attribute;
	public float amount;
	
	public override string ToString () {
		string ret=string.Empty;
		string orange="[FFFF00]";
		string red="[FF0000]";
		switch (attribute) {
		case AttributeType.population:
			// At or above the village limit, the limit shows in red; otherwise the tag is only a
			// close, so the limit keeps the default colour.
			if (TownCenter.Instance.populationCap >= TownCenter.Instance.populationLimit) {
				red="[FF0000]";
			} else {
				red="[-]";
			}
			ret += string.Format("Population Cap: {0}+{1}[-]   {2}(Village Max {3}{4}[-])", new object[] { orange, amount.ToString("N0"), red, orange, TownCenter.Instance.populationLimit });
			break;
		case AttributeType.villager_health:
			ret += string.Format("Villager hit points: {0}+{1}[-]", orange, amount.ToString("N0"));
			break;
		case AttributeType.villager_weapons:
			ret += string.Format("Villager weapons unlocked: {0}{1}[-]", orange, amount.ToString("N0"));
			break;
		case AttributeType.range:
			ret += string.Format("Range: {0}{1} m[-]", orange, amount.ToString("N0"));
			break;
		case AttributeType.cooldown:
			ret += string.Format("Cooldown: {0}{1} secs[-]", orange, amount.ToString("N0"));
			break;
		case AttributeType.villager_respawn:
			ret += string.Format("Villager Respawn Rate: {0}+{1}%[-]", orange, (amount*100).ToString("N0"));
			break;
		default:
			// Other types are labelled by their enum name, with underscores turned into spaces.
			// Amounts below 1 show as percentages, so 0.15 gives 15%; amounts of 1 or more show as
			// plain numbers, so 3 gives 3.
			if( amount < 1) {
				ret += string.Format("{0}: {1}{2}%[-]", attribute.ToString().Replace("_", " "), orange, (amount*100).ToString("N0"));
			}
			else {
				ret += string.Format("{0}: {1}{2}[-]", attribute.ToString().Replace("_", " "), orange, amount.ToString("N0"));
			}
			break;
		}
		
		return ret;
	}
}
