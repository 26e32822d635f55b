/*
 * Keeps up to maxCount critters alive by instantiating random prefabs from a coroutine that
 * refills the population after random delays. Start caches the transform and calls Activate, which
 * starts SpawnLoop; the isRunning flag makes a second call exit instead of starting a parallel
 * loop. Destroyed critters are pruned before each refill, which frees their slots.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CritterSpawner : MonoBehaviour
{
	[SerializeField]
	private GameObject[] critterPrefabs;
	List<GameObject> critterList = new List<GameObject>();
	bool isRunning = false;
	[SerializeField]
	private int maxCount = 1;
	[SerializeField] private bool isMasterAnimal = false;
	[SerializeField] private bool isEnabled = true;

	[SerializeField] private float maxSpawnDelay = 30.0f;
	[SerializeField] private float minSpawnDelay = 0.5f;
	
	Transform myTransform;
	
	void Start()
	{
		myTransform = transform;
		Activate();
	}
	
	public void Activate()
	{
		isEnabled = true;
		StartCoroutine(SpawnLoop());
	}
	
	IEnumerator SpawnLoop()
	{
		if(isRunning)
			yield break;
		
		isRunning = true;
		
		while(isEnabled)
		{
			// During the first 2 seconds after level load there is no wait between spawns, so the
			// level starts fully populated; later, each spawn is followed by a random delay
			// between minSpawnDelay and maxSpawnDelay.
			while(critterList.Count < maxCount)
			{
				Spawn(myTransform.position);
				if(Time.timeSinceLevelLoad > 2.0f)
					yield return new WaitForSeconds(Random.Range(minSpawnDelay, maxSpawnDelay));
			}
			
			yield return new WaitForSeconds(Random.Range(minSpawnDelay, maxSpawnDelay));			
			CheckCritters();
		}
		
		isRunning = false;
	}
	
	void CheckCritters()
	{
		// Iterates a copy so entries can be removed mid-loop; destroyed critters compare equal to
		// null under Unity's object comparison.
		foreach(GameObject critter in critterList.ToArray())
		{
			if(critter == null)
				critterList.Remove(critter);
		}
	}

	private void Spawn(Vector3 point) {
		int index = Random.Range(0, critterPrefabs.Length);

		GameObject gameObj = Instantiate(critterPrefabs[index], point, transform.rotation) as GameObject;
		gameObj.transform.parent = myTransform.parent;
		critterList.Add(gameObj);		
	}
	
	// Update is called once per frame
	private void Update()
	{
		if(MasterPlayerPrefs.isDevMode && MasterPlayerPrefs.isCheatsEnabled) {
			if(!isMasterAnimal) return;

			if(Input.GetKeyUp(KeyCode.Keypad2)) {
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				LayerMask layerMask = (1 << LayerMask.NameToLayer("Terrain"));
						
				if(Physics.Raycast(ray, out hit, 200, layerMask))
					Spawn(hit.point);
			}
					
			if(Input.GetKeyDown(KeyCode.Delete)) {
				foreach(GameObject critter in critterList) {
					if(critter != null)
						critter.SendMessage("OnDamage", new Hit(5000));
				}
			}
		}
	}
}
