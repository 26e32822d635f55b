/*
 * Turns an object into a pickup. When a collider tagged Player enters its trigger, it can play a
 * sound, then sends that collider a Pickup message carrying this object. The static helpers read
 * the attached Item, or give the first mesh under a Clone child an ItemGO sharing the same Item
 * reference.
 */
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]

public class ItemPickup : MonoBehaviour {
	
	public AudioClip _soundFx;
	
	public bool _doPickupSFX = false;
	
	void Awake()
	{
		if (_doPickupSFX && _soundFx == null)
		{
			// Falls back to the pickup1 resource when sound is enabled but none is assigned.
			_soundFx = (AudioClip)Resources.Load("pickup1");
		}
		
		ItemGO itemGO = GetComponent<ItemGO>();
		
		if(itemGO != null)
		{
			gameObject.name = "Pickup (" + itemGO._item._name + ")";
		}
	}

	void OnTriggerEnter(Collider other)
	{
		if(!gameObject)
		{
			Debug.LogWarning("We shouldn't be calling pickup on a null object.");
			return;
		}
		
		if (other.tag == "Player")
		{
			if (_doPickupSFX)
			{
				AudioSource.PlayClipAtPoint(_soundFx, transform.position);
			}

			other.SendMessage("Pickup", gameObject);		
		}
	}
	
	public static GameObject GetLootObject(GameObject go)
	{
		if (go.transform.Find("Clone") != null)
		{
			Transform child = go.transform.Find("Clone").GetChild(0); // child mesh 
	
			if (child != null)
			{
				ItemGO itemGO = child.gameObject.AddComponent<ItemGO>();
				itemGO._item = go.GetComponent<ItemGO>()._item;
				
				if(child.gameObject != null)
				{
					return child.gameObject;
				}
			}
		}
		
		return go;
	}
	
	public static Item GetItem(GameObject go)
	{
		ItemGO itemGo = go.GetComponent<ItemGO>();
		
		if(itemGo == null)
		{
			return null;
		}

		return itemGo._item;
	}
}
