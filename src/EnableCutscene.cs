/*
 * Activates the assigned cutscene object when an OnFTW message arrives.
 */
using UnityEngine;

public class EnableCutscene : MonoBehaviour
{
	public GameObject cutsceneGO;

	// enable cutscene
	void OnFTW()
	{
		if (cutsceneGO != null)
		{
			cutsceneGO.SetActive(true);
		}
	}
}
