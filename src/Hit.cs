using UnityEngine;

/// <summary>
/// What one attack delivers: its damages and the object that creates the Hit.
/// </summary>
[System.Serializable]
public class Hit {
	public GameObject source;
	public Damage[] damageArray;

	/// <summary>
	/// One physical damage of that amount.
	/// </summary>
	public Hit(float amount) : this(null, new Damage[] { new Damage(amount) }) {
	}

	/// <summary>
	/// The hit takes the damage's source.
	/// </summary>
	public Hit(Damage damage) : this(damage.source, new Damage[] { damage }) {
	}

	public Hit(GameObject source, Damage damage) : this(source, new Damage[] { damage }) {
	}

	public Hit(GameObject source, Damage[] damages) {
		this.source = source;
		damageArray = damages;
	}

	/// <summary>
	/// A scaled copy; the hit it is made from is left as it was.
	/// </summary>
	public static Hit operator *(Hit hit, float factor) {
		Damage[] scaled = new Damage[hit.damageArray.Length];
		for (int i = 0; i < scaled.Length; i++) {
			scaled[i] = hit.damageArray[i] * factor;
		}
		return new Hit(hit.source, scaled);
	}
}
