/*
 * Spawns enemies in timed waves and tracks them until they die. SpawnLoop waits until
 * nextSpawnTime, then spends a weight budget until waveEndTime. Each spawn adds its weight to
 * currentWeightValue and is stored in mobDic with that weight; OnDie subtracts it again, so kills
 * make room for more spawns. When a wave ends, its number rises, the budget grows and the next
 * wave waits startDelay. Enable, Disable, SpawnNow and SetNextWaveTime move both timers together,
 * keeping waveEndTime at nextSpawnTime plus waveDuration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MobSpawner : MonoBehaviour {
	public Transform mobParent;
	[SerializeField] private bool debug=false;
	public float startDelay=180f;
	public float respawnSecs=1f;
	public int maxWaveWeightValue=5;
	public float waveDuration=60f;
	public int increaseWeightPerWave=3;
	public bool isEnabled=true;
	public Vector3 homePosition=Vector3.zero;
	/// <summary>
	/// Total weight of living spawned mobs; spawning stops once it reaches maxWaveWeightValue.
	/// </summary>
	private int currentWeightValue;
	/// <summary>
	/// Each tracked mob, with the weight it took from the budget.
	/// </summary>
	private Dictionary<GameObject, int> mobDic=new Dictionary<GameObject, int>();
	private int waveNumber;
	private bool isSpawning=false;
	private float nextSpawnTime;
	private float waveEndTime;
	private Transform player;
	
	// waveMob setup value
	// mobPerfab --> drag mob type10 prefab to it.
	// weight    --> wave counting value (you can test at the gane for value)
	// minWaveNum --> mob begin to effect at this wave number on
	// spawnerID --> you can choose mob spawn location in the unity manually
	// Example setup ->  element 0 --> wolf , mobPrefab :wolf , weight=1 , minWaveNum=1
	// 					 element 1 --> heavyMech, mobPrefab :heavyMech , weight=3 , minWaveNum=3
	// 					 element 2 --> boar , mobPrefab :boar , weight=5 , minWaveNum=5, spawnerID=0
	// note : element ID is array index number 
	//        boar gonna be spawn at location spawner0 while it's minimum wave number reaches
	
	[System.Serializable]
	public class WaveMob
	{
		public GameObject mobPrefab;
		public int minWaveNum=1;
		public int weight=1;
		public int spawnerID=-1;  // means that we can choose random spawner 
	}
	public WaveMob[] waveMobArray;
	
	private Transform myTransform;
	private GameObject myGameObject;
	private Camera myCamera;
	private LayerMask terrainLayer;
	[SerializeField] private AudioClip attackHornClip;
	[SerializeField] private GameObject[] mobAreas;
	[HideInInspector]
	public Vector3 lastKilledPosition;
	
	public bool IsSpawning { 
		get { return isSpawning; }
	}
	public float secondsUntilSpawn { 
		get { return (nextSpawnTime-Time.time); }
	}
	/// <summary>
	/// Time until the wave's start, because respawn passes move only nextSpawnTime. With startDelay
	/// 180 and waveDuration 60 set at time 0, this reads 180 and goes negative once the wave runs.
	/// </summary>
	public float secondsUntilWave { 
		get { return (waveEndTime-waveDuration-Time.time); }
	}
	public int wave { 
		get { return (waveNumber); }
	}
	public int MobCount {
		get { return mobDic.Count; }
	}
	
	void Awake () {
		myTransform = transform;
		myGameObject = gameObject;
		
		if (mobParent == null )
		{
			mobParent = GameObject.Find("Mobs").transform;
		}
		myCamera = Camera.main;
		
	}
	
	void Start () {
		StartCoroutine(SpawnLoop());
		// Bit mask of the Terrain layer, used by the debug spawn raycast.
		terrainLayer = 1 << LayerMask.NameToLayer("Terrain");
		// Only when none are assigned, direct children whose names contain Area become spawn
		// areas.
		if(mobAreas.Length < 1)
		{
			FindSpawnAreas();
		}
		if(debug)
		{
			Debug.Log("Mob Spawn Areas found: "+mobAreas.Length);
		}
		
		// Enemies already placed on the map are registered with weight 0, as they were never added to
		// currentWeightValue, so MobCount, FindMob and OnDie include them.
		if (TownCenter.Instance.mapID > 1)
		{
			GameObject[] mobs = GameObject.FindGameObjectsWithTag("Enemy");
			foreach(GameObject mob in mobs)
			{
				mobDic.Add(mob, 0);
			}
		}
		
		
		GameObject playerGO = GameObject.Find("Player");
		if(playerGO != null)
		{
			player = playerGO.transform;
		}
		else
		{
			player = GameObject.Find("TownCenter").transform;
		}
	}
	
	void FindSpawnAreas()
	{
		List<GameObject> areaList=new List<GameObject>();
		foreach(Transform t in myTransform)
		{
			if(t.name.Contains("Area"))
			{
				areaList.Add(t.gameObject);
			}
		}
		mobAreas = areaList.ToArray();
	}
	
	IEnumerator SpawnLoop () {
		if (waveMobArray.Length <= 0) {
			yield break;
		}
		
		// If startDelay is not positive, nextSpawnTime keeps its current value, 0 unless set
		// earlier, so spawning can begin at once.
		if (startDelay > 0) {
			nextSpawnTime = Time.time + startDelay;
		}
		waveEndTime = nextSpawnTime + waveDuration;
		
		while (true) {
			if ( ! isEnabled) {
				yield return StartCoroutine(Pause());
			}
			
			// check for begin new wave
			if ( Time.time > waveEndTime) {
				// The next wave waits startDelay from now and has increaseWeightPerWave more
				// budget; with the defaults, 5 becomes 8.
				isSpawning = false;
				waveNumber++;
				TownCenter.Instance.WaveEnd();
				// When the current objective stops the spawner and the waves it asks for are done,
				// the loop sleeps in Pause until something sets isEnabled again.
				if (Objectives.Instance.current.action == Objectives.ObjectiveItem.Actions.spawnerStop) {
					if ((Objectives.Instance.current.amount - wave)<=0) {
						yield return StartCoroutine(Pause());
					}
				}
				nextSpawnTime = Time.time + startDelay;
				waveEndTime = nextSpawnTime + waveDuration;
				
				maxWaveWeightValue += increaseWeightPerWave;
			}
			
			if (Time.time >= nextSpawnTime && currentWeightValue < maxWaveWeightValue) {
				if (! isSpawning) {
					isSpawning = true;
					if (attackHornClip != null) {
						AudioSource.PlayClipAtPoint(attackHornClip, Vector3.zero);
					}
					TownCenter.Instance.WaveStart();
				}
				// availWeight is local to this pass, which ends once it is spent; weight that a kill
				// frees meanwhile is refilled by the next pass. Spawn raises currentWeightValue itself.
				int availWeight = maxWaveWeightValue - currentWeightValue;
				int spawnCount = 0;
			
				while (currentWeightValue < maxWaveWeightValue && availWeight > 0){
					// Sweeps from the last entry down, skipping mobs not yet unlocked. Entry 0 is
					// always tried, others only on a 75% roll, and a mob spawns only if its weight
					// fits. With 5 left and weights 1, 3 and 5 all unlocked, a successful roll on
					// the last entry spends all 5. The pass yields a frame between sweeps.
					for(int i=waveMobArray.Length-1; i>=0; i--)
					{
						if(waveMobArray[i].minWaveNum > waveNumber)
						{
							continue;
						}
						else
						{
							if(i == 0 || Random.value > .25f)
							{
								if ( waveMobArray[i].weight <= availWeight) {
									Spawn(Vector3.zero, i);
									availWeight -= waveMobArray[i].weight;
									spawnCount++;
								}
							}
						}
						
						if (Time.time >= waveEndTime) {
							break;
						}
					}
					if (Time.time >= waveEndTime) {
						break;
					}
					
					yield return null;
				}
				
				// respawnSecs sets only the gap between passes; waveEndTime is unchanged.
				nextSpawnTime = Time.time + respawnSecs;
				yield return null;
			}
			// With no tracked mobs and no wave running, the town's under-attack state is cleared.
			if(mobDic.Count == 0 && !isSpawning)
			{
				TownCenter.isUnderAttack = false;
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	private void Spawn (Vector3 point, int mobID) {
		if (mobID == -1) {
			mobID = Random.Range(0, waveMobArray.Length);
		}
		
		// A zero point means choosing a spawn area: the entry's spawnerID, or any area when it is
		// -1.
		if (point == Vector3.zero) {
			Vector3 startPosition=Vector3.zero;
			if(waveMobArray[mobID].spawnerID == -1)
			{
				startPosition = mobAreas[Random.Range(0, mobAreas.Length)].transform.position;
			}
			else
			{
				startPosition = mobAreas[waveMobArray[mobID].spawnerID].transform.position;
			}
			// The same offset goes to x and z, so mobs scatter along a diagonal up to 2 units
			// either way.
			float offset=Random.Range(-2f,2f);
			point = new Vector3(startPosition.x+offset, startPosition.y, startPosition.z+offset);
		}
		
		point.y+=0.1f;
		
		GameObject mobGO=Instantiate(waveMobArray[mobID].mobPrefab, point, Quaternion.identity) as GameObject;
		mobGO.transform.parent = mobParent;
		
		AIMind ai=mobGO.GetComponent<AIMind>();
		// With homePosition left at zero, each mob gets its own random town spawn point.
		if(homePosition==Vector3.zero)
			ai.homePosition = TownCenter.Instance.RandomSpawnPoint(10);
		else
			ai.homePosition = homePosition;
		
		Health health=mobGO.GetComponent<Health>();
		health.dieNotify = myGameObject;
		
		currentWeightValue += waveMobArray[mobID].weight;
		
		// Levels are rolled from wave 3 on, or in any wave of Challenge mode. At wave 3 the first
		// roll gives level 5 above 0.84 (16%). Otherwise a second roll above 0.74 gives level 2 or
		// 3, since Random.Range's int upper bound is exclusive.
		if (wave >= 3 || CampaignMap.gameMode == CampaignMap.GameMode.Challenge) {
			if (Random.value > 0.90f - wave*0.02f) {
				ai.SetLevel(5);
			}
			else if (Random.value > 0.80f - wave*0.02f) {
				ai.SetLevel(Random.Range(2, 4));
			}
		}
		mobDic.Add(mobGO, waveMobArray[mobID].weight);
	}
	
	private void OnDie (GameObject diedGO) {
		// Objects not tracked here are ignored.
		if (mobDic.ContainsKey(diedGO)) {
			currentWeightValue -= mobDic[diedGO];
			AIMind aiMind=diedGO.GetComponent<AIMind>();
			// Coins are paid only for mobs whose AIMind has a ragdollPrefab; other mobs are
			// renamed deadbody.
			if (aiMind != null && aiMind.ragdollPrefab != null) {
				TownCenter.Instance.coins += aiMind.coinValue;
			}
			else
			{
				diedGO.name = "deadbody";
			}
			lastKilledPosition = diedGO.transform.position;
	
			mobDic.Remove(diedGO);
		}
	}
	
	private IEnumerator Pause () {
		isSpawning = false;
		// Clearing isEnabled holds the loop here until something sets it again.
		isEnabled = false;
		while ( ! isEnabled) {
			if(mobDic.Count == 0)
			{
				TownCenter.isUnderAttack = false;
			}
			yield return new WaitForSeconds(1);
		}
	}
	
	public void Enable () {
		if ( ! isEnabled) {
			isEnabled = true;
			nextSpawnTime = Time.time + startDelay;
			waveEndTime = nextSpawnTime + waveDuration;
		}
	}
	
	public void Disable () {
		if (isEnabled) {
			isEnabled = false;
			isSpawning = false;
			nextSpawnTime = Time.time + startDelay;
			waveEndTime = nextSpawnTime + waveDuration;
		}
	}
	
	public void SpawnNow () {
		if (isSpawning) {
			return;
		}
		
		// The seconds skipped, if any, are passed on before the timers are reset.
		TownCenter.Instance.EarlyNextWave(Mathf.Max(0f, nextSpawnTime-Time.time));
		
		isEnabled = true;
		nextSpawnTime = Time.time;
		waveEndTime = Time.time + waveDuration;
	}
	
	public GameObject FindMob (bool isClosest) {
		// Farthest search starts from 0 and closest from 99999, so only mobs nearer than 99999
		// units can be returned as closest.
		if (mobDic.Count == 0) {
			return null;
		}
		
		float distance = 0;
		if (isClosest) {
			distance = 99999;
		}
		
		Vector3 playerPoint = player.position;
		GameObject bestGO = null;
		foreach(GameObject go in mobDic.Keys)
		{
			if(go == null)
			{
				continue;
			}
			float checkDistance = Vector3.Distance(go.transform.position, playerPoint);
			if (isClosest == false && checkDistance > distance) {
				bestGO = go;
				distance = checkDistance;
			}
			if (isClosest && checkDistance < distance) {
				bestGO = go;
				distance = checkDistance;
			}
		}
		
		return bestGO;
	}
	
	void Update () {
		// Debug keys, active only in dev mode with cheats: Keypad1 spawns a random mob on the
		// terrain under the cursor, Home toggles spawning, Delete kills all tracked mobs and End
		// starts a wave.
		if(MasterPlayerPrefs.isDevMode && MasterPlayerPrefs.isCheatsEnabled)
		{
			if (Input.GetKeyUp(KeyCode.Keypad1)) {
				Ray ray = myCamera.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				// Check ray hit terrain
				if (Physics.Raycast(ray, out hit, 200, terrainLayer)) {
					Spawn(hit.point, -1);			
				}
				TownCenter.isUnderAttack = true;
			}
			if (Input.GetKeyUp(KeyCode.Home)) {
				isEnabled = isEnabled ? false : true;
			}
			if (Input.GetKeyDown(KeyCode.Delete) ) {
				KillAllMobs();
			}
			if (Input.GetKeyUp(KeyCode.End) ) {
				if (! isSpawning) {
					SpawnNow();
				}
				else {
					nextSpawnTime = Time.time + 5; // Start the next wave in 5 seconds...
					waveEndTime = Time.time - 1; // Start the next wave immediately...
				}
			}
		}
	}
	
	public GameObject GetMob (int id) {
		// Returns the id-th key in the dictionary's enumeration order, or null when id is out of
		// range; a negative id never matches.
		if(id < mobDic.Count)
		{
			int counter=0;
			foreach(GameObject go in mobDic.Keys)
			{
				if(counter == id)
				{
					return go;
				}
				counter++;
			}
		}
		return null;
	}
	
	public void SetNextWaveTime (float time) {
		nextSpawnTime = time;
		waveEndTime = nextSpawnTime + waveDuration;
	}
	
	public void KillAllMobs()
	{
		// Keys are copied first, so mobs removed from mobDic during the loop, for example by
		// OnDie, do not disturb it.
		GameObject[] mobs = new GameObject[mobDic.Keys.Count];
		mobDic.Keys.CopyTo(mobs, 0);
		foreach(GameObject mob in mobs)
		{
			if(mob != null)
			{
				mob.SendMessage("OnDamage", new Hit(5000f));
			}
		}
	}
}
