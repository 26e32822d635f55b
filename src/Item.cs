using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Serializable item data; ItemGO carries it on scene objects.
/// </summary>
[System.Serializable]
public class Item
{
	public int _requiredLevel = 0;
	public string _iconName; // iconName
 	public CharacterMount _characterMount = CharacterMount.none;
	public GameObject _prefab;
	public int _quanity = 1;
	public int _stackSize = 1;
	public ItemClass _itemClass;
	public int _itemVersion = 0;
	public List<ItemAttrib> _attribList = new List<ItemAttrib>();
	public AudioClip _audioClip;
	public string _name;
	public string _description;
	public float _price = 0; // equipment cost, sale cost, etc
	
	public GameObject _itemSlotObject; // itemslot gameObject
	public GameObject _gameObject; // game object

	
	// prefab offset is useful for props, such as an axe.  This will place props at different locations when worn, such as in the characters hand
	// also let's us specify how an item should be attached when equipped: on the arm? on the belt? on the head?
	public Vector3 _offset = Vector3.zero; // offet of prefab from travel node.  used useful for props, such as an axe.  This will place props at different locations when worn, such as in the characters hand
	public Vector3 _rotation = Vector3.zero;
	public Vector3 _scale = Vector3.one;

	
	public Item()
	{
	}
	
	// copy constructor
	public Item(Item rhs)
	{
		// A null source gives a default item.
		if (rhs == null) return;

		_name = rhs._name;
		_price = rhs._price;
		_quanity = rhs._quanity;
		_stackSize = rhs._stackSize;
		_requiredLevel = rhs._requiredLevel;
		_iconName = rhs._iconName;
		_itemClass = rhs._itemClass;
		_itemVersion = rhs._itemVersion;
		_audioClip = rhs._audioClip;
		_description = rhs._description;
		// Scene objects, the prefab and the audio clip are shared with the source, not duplicated.
		_itemSlotObject = rhs._itemSlotObject;
		_gameObject = rhs._gameObject;
		_characterMount = rhs._characterMount;
		_prefab = rhs._prefab;
		_offset = rhs._offset;
		_rotation = rhs._rotation;
		_scale = rhs._scale;
		// Attributes are copied one by one, so changing the copy's stats leaves the source alone.
		// The source list must be non-null.
		_attribList = new List<ItemAttrib>(rhs._attribList.Count);
		
		rhs._attribList.ForEach((ItemAttrib attrib)=>{ _attribList.Add(new ItemAttrib(attrib)); });
	}
	
	public string GetTooltip()
	{
		return GetTooltip(0);
	}
	
	public string GetTooltip(int playerLevel)
	{
		// Colours use NGUI [RRGGBB] markup; each [-] closes the most recent colour.
		string text = "[00CCFF]" + _name + "[-]\n";

		// Requirements of 0 or 1 are not shown. GetTooltip() passes level 0, so any shown
		// requirement is red there.
		if (_requiredLevel > 1)
		{
			if(_requiredLevel > playerLevel)
			{
				text += "[FF0000]";
			}
			else
			{
				text += "[CCCCCC]";
			}
			
			text += "Required Level: " + _requiredLevel + "[-]\n";
		}
		
		if (_price > 0)
		{
			// Shows the stack total: price 5 with quantity 3 shows 15.
			text += "Value: [FFFF00]" + (_price * _quanity) + "[-]\n";
		}
		
		// for each attrib, we get the type (damage,resist,health,magic,energy,speed)
		
		foreach(ItemAttrib attrib in _attribList)
		{
			// Types without a label here, or damage types outside the five listed, leave name
			// empty and are not shown.
			string name = string.Empty;
			
			switch (attrib.type)
			{				
				case ItemAttribTypes.resist:
					if(attrib.damageType == Damage.DamageType.physical)
					{
						name = " [CCCCCC]Armor: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.fire)
					{
						name = " [FFCCCC]Resist Fire: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.ice)
					{
						name = " [CCCCFF]Resist Ice: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.electric)
					{
						name = " [FFFFCC]Resist Electric: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.poison)
					{
						name = " [CCFFCC]Resist Poison: [-]";
					}
					break;
					
				case ItemAttribTypes.damage:
					if(attrib.damageType == Damage.DamageType.physical)
					{
						name = " [CCCCCC]Physical Damage: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.fire)
					{
						name = " [FFCCCC]Fire Damage: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.ice)
					{
						name = " [CCCCFF]Ice Damage: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.electric)
					{
						name = " [FFFFCC]Electric Damage: [-]";
					}
					else if (attrib.damageType == Damage.DamageType.poison)
					{
						name = " [CCFFCC]Poison Damage: [-]";
					}
					break;
					
				case ItemAttribTypes.health:
					name = " [CC6666]Health: [-]";
					break;
					
				case ItemAttribTypes.energy:
					name = " [00CCCC]Energy: [-]";
					break;

				case ItemAttribTypes.magic:
					name = " [00CCCC]Magic: [-]";
					break;
					
				case ItemAttribTypes.speed:
					name = " [00CC00]Speed: [-]";
					break;
						
				case ItemAttribTypes.melee:
					name = " [CCCC66]Melee: [-]";
					break;
			}
			
			if(name != string.Empty)
			{
				text += name;
				
				if(attrib.amount < 0.0f) // negative attribs are color coded red
				{
					// "N0" rounds to a whole number, so 2.6 shows as 3.
					text += "[FF0000]" + attrib.amount.ToString ("N0") + "[-] \n";
				}
				else // all other attribs are positive, we'll display them in green
				{
					text += "[00FF00]+" + attrib.amount.ToString ("N0") + "[-] \n";
				}
			}
						
		}
		
	    if (_description != "")
		{
	      text += _description + "\n";
		}
			
		text += "\n";
		
	    return text;
	}
	
	/// <summary>
	/// Sums every attribute of the type; 0 when there are none.
	/// </summary>
	public float GetAttribValue(ItemAttribTypes type)
	{
	
		if(_attribList == null)
		{
			return 0.0f;
		}
	
		float ret = 0.0f;
		
		foreach(ItemAttrib attrib in _attribList)
		{
			if(attrib.type == type)
			{
				ret += attrib.amount;
			}
		}
		
		return ret;
	}
	
	// convert item to array of damages for weapon.
	// items with multiple damages will each get their own damage array
	// to track damage types
	public Damage[] GetDamageArray()
	{
		// Damage is summed per damage type. For example, fire 5, fire 3 and ice 2 give two
		// entries: fire 8 and ice 2.
		Dictionary<Damage.DamageType,float> damageHash = new Dictionary<Damage.DamageType,float>();
		
		if(_attribList == null || _attribList.Count == 0)
		{
			return new Damage[0];
		}
		
		foreach(ItemAttrib attrib in _attribList)
		{
			if(attrib.type == ItemAttribTypes.damage)
			{
				if(!damageHash.ContainsKey(attrib.damageType))
				{
					damageHash.Add(attrib.damageType, attrib.amount);
				}
				else
				{
					damageHash[attrib.damageType] += attrib.amount;
				}
			}
		}
		
		Damage[] ret = new Damage[damageHash.Count];
		int index = 0;
		
		foreach(Damage.DamageType type in damageHash.Keys)
		{
			ret[index++] = new Damage(damageHash[type], type);
		}
		
		return ret;
	}
}
