using UnityEngine;

/// <summary>
/// Hit points of a character or target. It handles the "OnDamage" message and reports OnHurt(hit)
/// to its object, OnDie(killer) to its object and children, OnDie(dead object) to dieNotify and
/// OnKilledTarget(dead object) to the hit's source.
/// </summary>
public class Health : MonoBehaviour {
	public float max = 100.0f;
	public float current = 100.0f;
	public float regenRate = 0.0f;				// health per second while alive and below max
	public bool isImmune = false;
	public GameObject dieNotify;
	// One resistance per Damage.DamageType, indexed by the enum.
	public float[] resistances = new float[System.Enum.GetValues(typeof(Damage.DamageType)).Length];

	private bool _isDead = false;
	public bool isDead {
		get { return _isDead; }
	}

	void Awake() {
		current = max;
	}

	void Update() {
		if (!_isDead && current < max && regenRate > 0.0f) {
			current = Mathf.Min(max, current + regenRate * Time.deltaTime);
		}
	}

	public float GetResistance(Damage.DamageType type) {
		return resistances[(int)type];
	}

	/// <summary>
	/// Each damage less the resistance for its type, never below 0; a negative amount heals. Death
	/// is checked even when the damage was nothing, since callers may lower current directly.
	/// Returns false when the object is, or was already, dead.
	/// </summary>
	public bool OnDamage(Hit hit) {
		if (_isDead)
			return false;
		if (!isImmune) {
			float taken = 0.0f;
			foreach (Damage damage in hit.damageArray) {
				if (damage.amount < 0.0f) {
					Heal(-damage.amount);
				} else {
					taken += Mathf.Max(0.0f, damage.amount - GetResistance(damage.type));
				}
			}
			if (taken > 0.0f) {
				current -= taken;
				SendMessage("OnHurt", hit, SendMessageOptions.DontRequireReceiver);
			}
		}
		if (current <= 0.0f) {
			Die(hit.source);
			return false;
		}
		return true;
	}

	void Die(GameObject killer) {
		_isDead = true;
		current = 0.0f;
		BroadcastMessage("OnDie", killer, SendMessageOptions.DontRequireReceiver);
		if (dieNotify != null)
			dieNotify.SendMessage("OnDie", gameObject, SendMessageOptions.DontRequireReceiver);
		if (killer != null)
			killer.SendMessage("OnKilledTarget", gameObject, SendMessageOptions.DontRequireReceiver);
	}

	public void Heal(float amount) {
		if (_isDead)
			return;
		current = Mathf.Min(max, current + amount);
	}

	public void Revive(float fraction) {
		_isDead = false;
		current = max * fraction;
	}

	public void SetMaxHealth(float value) {
		max = value;
		current = value;
	}
}
