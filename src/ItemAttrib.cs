/// <summary>
/// Serializable item attribute: a type, damage type and amount, with a copy constructor duplicating
/// all three.
/// </summary>
[System.Serializable]
public class ItemAttrib {
	public ItemAttribTypes type;
	public Damage.DamageType damageType;

	public float amount;
	
	public ItemAttrib()
	{
		// default
	}
	
	// copy constructor
	public ItemAttrib(ItemAttrib rhs)
	{
		if (rhs == null) return;
		type = rhs.type;
		damageType = rhs.damageType;
		amount = rhs.amount;
	}
}
