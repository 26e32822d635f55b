/*
 * Component that attaches an Item to a game object for lookup.
 */
using UnityEngine;

public class ItemGO : MonoBehaviour
{
	public Item _item;
	
	void Start ()
	{
	}
}
