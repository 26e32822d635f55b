using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Trigger sphere that tracks objects with listed tags and sends OnAgro to notifyGO, defaulting to
/// the parent.
/// </summary>
public class AiAgro : MonoBehaviour 
{
	public List<GameObject> inRangeList = new List<GameObject>();
	public GameObject notifyGO;
	public string[] tags;
	private bool purgeCheck = false;

	private SphereCollider myCollider;
	public float Radius
	{
		get{ return myCollider.radius; }
		set{ myCollider.radius = value; }
	}

	private void Awake()
	{
		myCollider = GetComponent<SphereCollider>();
		// With notifyGO unset, this object must have a parent.
		if(notifyGO == null) notifyGO = this.transform.parent.gameObject;
	}

	private void OnDie()
	{
		inRangeList.Clear();
		gameObject.SetActive(false);
	}


	private void OnTriggerEnter(Collider other)
	{
		// An object already listed re-sends OnAgro on re-entry without being added twice.
		if(inRangeList.Contains(other.gameObject)) 
		{
			notifyGO.SendMessage("OnAgro", other.gameObject);
			return;
		}

		foreach(string s in tags)
		{
			if(s == other.tag)
			{
				// Check for the activation of the notify object
				if(!notifyGO.activeSelf) notifyGO.SetActive(true);

				// Add it to our objs we know/check about
				if(!inRangeList.Contains(other.gameObject))
				{
					inRangeList.Add(other.gameObject);
					// purgeCheck keeps a single purge loop running per instance. It starts before
					// OnAgro, which may switch this object off.
					if(!purgeCheck) StartCoroutine(PurgeInRangeList());
					notifyGO.SendMessage("OnAgro", other.gameObject);
				}

				break;
			}
		}
	}

	private void OnTriggerExit(Collider other)
	{
		// A listed object leaving tells notifyGO (AiToon drops its target).
		if(inRangeList.Contains(other.gameObject)) notifyGO.SendMessage("OnAgroExit", other.gameObject, SendMessageOptions.DontRequireReceiver);
		if(inRangeList.Contains(other.gameObject)) inRangeList.Remove(other.gameObject);
	}

	private void OnEnable()
	{
		if(!purgeCheck) StartCoroutine(PurgeInRangeList());
	}

	private void OnDisable()
	{
		inRangeList.Clear();
		// Clearing the flag ends a running loop and lets OnEnable start a fresh one.
		purgeCheck = false;
	}

	private IEnumerator PurgeInRangeList()
	{
		if(purgeCheck) yield break;

		purgeCheck = true;

		while(purgeCheck)
		{
			// Remove all items from the list that have been destroyed/deleted
			foreach(GameObject go in inRangeList.ToArray())
			{
				if(go == null) 
				{
					inRangeList.Remove(go);
				}
			}
			yield return new WaitForSeconds(1f);
		}

		purgeCheck = false;
	}
}
