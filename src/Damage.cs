using UnityEngine;

/// <summary>
/// One amount of damage of one type. Negative damage is how a heal is marked.
/// </summary>
[System.Serializable]
public class Damage {
	public enum DamageType { physical, fire, ice, electric, poison, magical }

	public float amount;
	public DamageType type = DamageType.physical;
	public GameObject source;

	public Damage(float amount) : this(amount, DamageType.physical, null) {
	}

	public Damage(float amount, GameObject source) : this(amount, DamageType.physical, source) {
	}

	public Damage(float amount, DamageType type) : this(amount, type, null) {
	}

	public Damage(float amount, DamageType type, GameObject source) {
		this.amount = amount;
		this.type = type;
		this.source = source;
	}

	/// <summary>
	/// A scaled copy, so a shared damage is never changed by scaling.
	/// </summary>
	public static Damage operator *(Damage d, float factor) {
		return new Damage(d.amount * factor, d.type, d.source);
	}

	/// <summary>
	/// Opens the colour tag the item tooltips use for this type and names it; the caller closes it
	/// with [-].
	/// </summary>
	public static string FormatDamageText(DamageType type) {
		switch (type) {
			case DamageType.fire:
				return "[FFCCCC]Fire";
			case DamageType.ice:
				return "[CCCCFF]Ice";
			case DamageType.electric:
				return "[FFFFCC]Electric";
			case DamageType.poison:
				return "[CCFFCC]Poison";
			case DamageType.magical:
				return "[FF00FF]Magical";
			default:
				return "[CCCCCC]Physical";
		}
	}
}
