/*
 * Runs a village economy as a singleton Unity component: it tracks living villagers, spawns new
 * ones up to a cap on a timer, pays coins per villager about once a second, and charges coins for
 * each villager death. Building bonuses are combined into buildingAttributeValues, an array
 * indexed by BuildingAttribute.AttributeType, which TotalBuildingAttributes rebuilds from the
 * in-use buildings under the Plots object; the cap, respawn delay, heal rate, discount, arrows and
 * rebirth all read from it. Awake must run first to register the instance and find scene objects,
 * OnEnable then gathers villagers and totals attributes, and Start applies difficulty and spawns
 * the starting population. Several handlers are private, so they are reached by name through
 * SendMessage, and a coroutine polls achievement conditions every two seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TownCenter : MonoBehaviour {

    /// <summary>
    /// Backing field for the singleton; every static member below dereferences it, so they work
    /// only between Awake and OnDestroy of a live TownCenter.
    /// </summary>
    private static TownCenter instance = null;
    public static TownCenter Instance {
        get {
            return instance;
        }
        private set {
        }
    }

    /// <summary>
    /// Radius in world units for random villager spawn points, and after each wave the roam radius
    /// given to each villager.
    /// </summary>
    public float spawnRadius = 15.0f;

    public float villagerRespawnTime = 25.0f;
	/// <summary>
	/// The base delay is shortened by the villager_respawn total, read as a fraction. Example: 25 s
	/// with a total of 0.2 gives 25 * 0.8 = 20 s; a total of 1 or more brings it to zero or below,
	/// so a spawn can happen on every once-per-second tick while under the cap.
	/// </summary>
	public float villagerRespawnSeconds {
		get {
			return villagerRespawnTime * (1.0f - buildingAttributeValues[(int)BuildingAttribute.AttributeType.villager_respawn]);
		}
	}

	public int populationLimit = 25;
	/// <summary>
	/// The smaller of the fixed limit and the summed population attribute, truncated by the int
	/// cast. Example: limit 25 and a total of 12.7 give 12; with no population buildings in use the
	/// cap is 0 and timed respawns never happen.
	/// </summary>
	public int populationCap {
		get { 
            return Mathf.Min(populationLimit, (int)buildingAttributeValues[(int)BuildingAttribute.AttributeType.population]);
        }
	}

    /// <summary>
    /// Counts list entries, which can include destroyed villagers until OnDie or RemoveVillager
    /// takes them out.
    /// </summary>
    public int population {
        get {
            return instance.villagers.Count;
        }
    }

	public int techLevel = 1;

    /// <summary>
    /// Upper bound applied while summing bonus_melee_damage across buildings in
    /// TotalBuildingAttributes.
    /// </summary>
    const float MAX_MELEE_BONUS = 50.0f;
    public float BuildDiscount {
        get {
            return buildingAttributeValues[(int)BuildingAttribute.AttributeType.build_discount];
        }
    }
    public float bonusMeleeDamage {
        get { 
            return buildingAttributeValues[(int)BuildingAttribute.AttributeType.bonus_melee_damage];
        }
    }
    public float bonusHealRate {
        get {
            return buildingAttributeValues[(int)BuildingAttribute.AttributeType.bonus_heal_rate];
        }
    }

    public int mapID = 1;
    public float incomeRate = 5.0f;
    private float lastVillagerSpawnTime;
    public int startPopulation = 0;
    /// <summary>
    /// One slot per BuildingAttribute.AttributeType value, indexed by casting the enum to int;
    /// sized in Awake and refilled by TotalBuildingAttributes.
    /// </summary>
    public float[] buildingAttributeValues;

    [SerializeField]
    private int _coins = 0;
	public int coins {
		get {
			return _coins;
		}
		// The signed difference is taken from the old value before assigning, only gains go into
		// totalCoins, and the HUD gets the signed difference. Example: 100 to 160 adds 60 to
		// totalCoins; 160 to 60 sends -100 and leaves totalCoins unchanged.
		set {
            int coinDiff = value - coins;
			_coins = value;
			if (coinDiff > 0) {
				totalCoins += coinDiff;
			}
			if (villagerHUD != null) {
				villagerHUD.SendMessage("CoinUpdate", coinDiff);
			}
		}
	}
    /// <summary>
    /// Lifetime earnings; Start seeds it with the starting coins, and the coins setter and Income
    /// add to it.
    /// </summary>
    [HideInInspector]
	public int totalCoins = 0;

    public GameObject[] villagerPrefabs;
    public GameObject villagerMinimapIcon;
    /// <summary>
    /// Shows or hides the build plots and keeps the build button's toggle matching; only the hiding
    /// branch checks that the button was found.
    /// </summary>
    public static bool isPlotsShown {
        get {
            return instance.plots.isShown;
        }
        set {
	        if (value) {
                instance.plots.Show();
                instance.buildButton.value = true;
            }
            else {
                instance.plots.Hide();
                if (instance.buildButton != null)
                    instance.buildButton.value = false;
            }
        }
    }
    public bool isObjectivesComplete {
        get {
            return objectives.isAllCompleted;
        }
    }

    private Transform myTransform;
    /// <summary>
    /// Filled by FindVillagers on enable and by SpawnVillager, trimmed by OnDie and RemoveVillager.
    /// </summary>
    private List<GameObject> villagers = new List<GameObject>();

    private Transform rootPlotTransform;
    private Transform villagerHUD;
    private UIToggle buildButton;
    private Transform villagerRootTransform;
    private Transform[] villagerSpawnPoints;
    private float lastUpdateTime = -1.0f;
    [HideInInspector]
    public MobSpawner mobSpawer;
    /// <summary>
    /// Time of the last AI help call; AICallForHelp allows at most one per ten seconds.
    /// </summary>
    private float lastAICallForHelp;
    private PlayerMaster player;
    private ShowPlots plots;
    private GameObject helpFXprefab;
    /// <summary>
    /// Running total of refunds from sold plots, compared with the Indecisive achievement target.
    /// </summary>
    private int plotSellIncome = 0;
    private RebirthShrine rebirthShrine;
    private AudioClip lostMoney;
    private Objectives objectives;

    [SerializeField]
    private int villagerDeathCost = 500;
    [HideInInspector]
    public int villagerDeathCount = 0;
    /// <summary>
    /// Static wrapper over isAttacked; WaveStart sets it, and while it is true Update keeps the
    /// plots hidden.
    /// </summary>
    public static bool isUnderAttack {
        get {
            return instance.isAttacked;
        }
        set {
            instance.isAttacked = value;
        }
    }
    private bool isAttacked = false;
    public static bool hasWon {
        get {
            return instance.objectives.isAllCompleted;
        }
    }

    [SerializeField]
    private bool _isDaylight = true;
	public bool isDaylight {
		get {
			return _isDaylight;
		}
	}

    public static Vector3 position {
        get {
            return instance.myTransform.position;
        }
    }

    /// <summary>
    /// Progress of the shrine chosen in Rebirth, or 0 before any rebirth has started.
    /// </summary>
    public static float rebirthComplete {
        get {
            if (instance.rebirthShrine != null) {
                return instance.rebirthShrine.percentDone;
            }
            return 0.0f;
        }
    }

    // Initialization
    private void OnDestroy() {
        // Clears the singleton only when this object is the registered one, so destroying another
        // TownCenter leaves it in place.
        if (instance == this)
            instance = null;
    }

    private void Awake()
    {
        // Caches the transform and registers the singleton before the static accessors can be
        // read.
        myTransform = transform;
        instance = this;

        // Sizing by the enum's value count lets each AttributeType cast to int index this array,
        // provided the enum values run from zero without gaps.
        buildingAttributeValues = new float[System.Enum.GetValues(typeof(BuildingAttribute.AttributeType)).Length];
        for (int i = 0; i < buildingAttributeValues.Length; i++) {
            buildingAttributeValues[i] = 0.0f;
        }

        // The Plots object must exist in the scene; OnEnable's TotalBuildingAttributes iterates
        // its children right after Awake.
        rootPlotTransform = GameObject.Find("Plots").transform;
        plots = rootPlotTransform.GetComponent<ShowPlots>();
        if (GameObject.Find("VillageHUD") != null) {
            villagerHUD = GameObject.Find("VillageHUD").transform;
        }
        villagerRootTransform = GameObject.Find("Villagers").transform;
        
        lostMoney = Resources.Load("death-bell") as AudioClip;
        objectives = GetComponent<Objectives>();
        
        Recursive.Find("foo", "bar");
        // Spawn points are children tagged Respawn; RandomSpawnPoint falls back to this object's
        // position when there are none.
        villagerSpawnPoints = Recursive.FindWithTag(myTransform, "Respawn");
        GameObject buildButtonGO = GameObject.Find("BuildButton");
        if (buildButtonGO != null) {
            buildButton = buildButtonGO.GetComponent<UIToggle>();
        }
        GameObject mobSpawnMasterGO = GameObject.Find("MobMaster");
        if (mobSpawnMasterGO != null) {
            mobSpawer = mobSpawnMasterGO.GetComponent<MobSpawner>();
        }

        // Reads a saved preference, defaulting to on.
        PowderKeg.isKillCamEnabled = MasterPlayerPrefs.GetBool("Keg Kill Cam", true);
    }

    private void Start()
    {
        // The player is looked up before SetupSkillMode, which changes its Health in Skill and
        // Hard modes.
        GameObject playerGO = GameObject.Find("Player");
        if (playerGO != null)
            player = playerGO.GetComponent<PlayerMaster>();

        SetupSkillMode();

        lastVillagerSpawnTime = villagerRespawnTime;    // Cheap trick to force a spawn point.
        // Starting villagers are spawned with Vector3.zero, so each lands at a random spawn point.
        for (int i = 0; i < startPopulation; i++) {
            SpawnVillager(Vector3.zero);
        }

        if (helpFXprefab == null)
            helpFXprefab = Resources.Load("HelpFX") as GameObject;

		// Counts the serialized starting coins as earnings, since loading them does not pass
		// through the coins setter.
		totalCoins = _coins;

        // Achievements are not tracked in the intro, menu or ending scenes.
        if (Application.loadedLevelName != "Intro" && Application.loadedLevelName != "main-menu" && Application.loadedLevelName != "Ending") {
            StartCoroutine(AchievementCheck());
        }
    }

    private void OnEnable()
    {
        // Restarting both timers means time spent disabled earns no income and does not count
        // toward the respawn delay.
        lastIncomeTime = Time.time;
        lastVillagerSpawnTime = Time.time;

        FindVillagers();
        // Needs the attribute array and Plots root that Awake on this object has already set up.
        TotalBuildingAttributes();
    }

    private void FindVillagers()
    {
        villagers.Clear();
        // Every object tagged Villager is gathered, so villagers placed in the level count as well
        // as spawned ones.
        villagers.AddRange(GameObject.FindGameObjectsWithTag("Villager"));
    }

    private void Update()
    {
        // Once per second
        if (Mathf.Floor(Time.time) > Mathf.Floor(lastUpdateTime)) {
            // This block runs when the whole-second part of the clock changes, about once per
            // second; lastUpdateTime starts at -1 so the first frame runs too. Example: last run
            // at 3.9, now 4.05 gives 4 > 3.
            Income();
            // A zero or negative respawn time turns timed respawns off.
            if (villagerRespawnTime > 0.0f) {
                VillagerRespawn();
            }
            UpdateHUD();

            lastUpdateTime = Time.time;
        }

        #region Debug Keys
        if (MasterPlayerPrefs.isDevMode && MasterPlayerPrefs.isCheatsEnabled) {
            if (Input.GetKeyDown(KeyCode.KeypadPeriod)) {
                KillTarget();
            }
            if (Input.GetKeyDown(KeyCode.KeypadDivide)) {
                UpgradeTarget();
            }
            // Needs both Control keys held when F7 is released.
            if (Input.GetKeyUp(KeyCode.F7) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightControl)) {
                techLevel = 10;
            }
            if (Input.GetKeyUp(KeyCode.Keypad0)) {
                if (Input.GetKey(KeyCode.LeftControl)) {
                    SpawnVillager(Vector3.zero);
                }
                else {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;
                    // Debug spawn at the terrain point under the mouse, up to 200 units away.
                    LayerMask tLayers = 1 << LayerMask.NameToLayer("Terrain");
                    if (Physics.Raycast(ray, out hit, 200.0f, tLayers)) {
                        SpawnVillager(hit.point);
                    }
                }
                UpdateHUD();
            }
            if (Input.GetKeyUp(KeyCode.KeypadPlus)) {
                if (Input.GetKey(KeyCode.LeftShift)) {
                    coins += 50000;
                }
                else {
                    coins += 5000;
                }
                UpdateHUD();
            }
        }
        #endregion

        // Keeps the build plots closed for as long as the town is under attack, even if they are
        // reopened.
        if (isUnderAttack && isPlotsShown) {
            plots.Hide();
            buildButton.value = false;
        }
    }

    // Spawning and income
    private bool VillagerRespawn()
    {
        // At the cap the timer keeps restarting, so the delay counts from when room opens.
        // Example: at the cap until a death at 70 s, with a 20 s delay the next spawn comes at
        // about 91 s.
        if (population >= populationCap) {
            lastVillagerSpawnTime = Time.time;
            return false;
        }

        if (Time.time > lastVillagerSpawnTime + villagerRespawnSeconds) {
            SpawnVillager(Vector3.zero);
            return true;
        }
        return false;
    }
    /// <summary>
    /// Static, so the regen rate captured from the first spawned villager is shared by every
    /// TownCenter; bonuses are applied to this base so they do not compound.
    /// </summary>
    static float villagerBaseHealRate = 0.0f;
    public void SpawnVillager(Vector3 point)
    {
        if (lastVillagerSpawnTime > 0.0f) {
            lastVillagerSpawnTime = buildingAttributeValues[(int)BuildingAttribute.AttributeType.villager_respawn];
        }
        
        Vector3 thisPoint = myTransform.position;
        // Vector3.zero means pick a spawn point, so the world origin itself cannot be requested.
        if (point == Vector3.zero) {
            // Use a random spawn point
            thisPoint = RandomSpawnPoint(spawnRadius);
        }
        else {
            thisPoint = point;
        }
        // Lifts the point slightly above the surface.
        thisPoint.y += 0.1f;

        // Picks a prefab uniformly; the array must not be empty.
        GameObject vilGO = Instantiate(villagerPrefabs[Random.Range(0, villagerPrefabs.Length)], thisPoint, Quaternion.identity) as GameObject;
        vilGO.transform.parent = villagerRootTransform;
        vilGO.tag = "Villager";
        villagers.Add(vilGO);

        Health tHealth = vilGO.GetComponent<Health>();
        // Points the villager's Health at this object as its death notify target; OnDie below
        // handles villager deaths.
        tHealth.dieNotify = myTransform.gameObject;

        // Zero means not yet captured, so capture repeats until a prefab with a nonzero regen rate
        // spawns.
        if (villagerBaseHealRate == 0.0f) {
            villagerBaseHealRate = tHealth.regenRate;
        }
        // Example: base rate 2 with a heal bonus of 0.5 gives 3.
        tHealth.regenRate = villagerBaseHealRate * (1.0f + bonusHealRate);

        // Restarts the respawn delay from this spawn.
        lastVillagerSpawnTime = Time.time;

        if (rootPlotTransform != null) {
            rootPlotTransform.SendMessage("OnSpawnVillager");
        }
    }

    float lastIncomeTime;
    private bool Income()
    {
        // Pays only after more than 1/incomeRate seconds; at 5 per second that is 0.2 s, so each
        // once-per-second call normally pays.
        if (Time.time > lastIncomeTime + (1.0f / incomeRate)) {
            int changePerSec = (int)Mathf.Floor(incomeRate * (Time.time - lastIncomeTime));
            // Worked example: incomeRate 5 and 1.0 s elapsed give changePerSec 5; with
            // bonus_coin_rate 0.2 that floors to 6, times 10 villagers gives 60 coins. The floor
            // is taken before multiplying by population.
            int incomeChange = (int)Mathf.Floor(changePerSec * (1.0f + buildingAttributeValues[(int)BuildingAttribute.AttributeType.bonus_coin_rate])) * population;
            // Writes the backing field, so no CoinUpdate message is sent; Update calls UpdateHUD
            // afterwards.
            _coins += incomeChange;
            totalCoins += incomeChange;
            lastIncomeTime = Time.time;

            // True when at least one whole coin per villager accrued, even if the town is empty
            // and nothing was paid.
            if (changePerSec > 0) {
                return true;
            }
            return false;
        }
        return false;
    }

    // Event Callbacks
    public void OnFinishBuilt(Plot plot)
    {
        if (plot == null)
            return;

        Building bData = plot.plotBuilding;
        if (bData != null) {
            // Marking the building in use first lets TotalBuildingAttributes count it.
            bData.isInUse = true;
        }

        TotalBuildingAttributes();

        // Do stuff if this is an Arrow Tower
        if (bData != null) {
            // These act on the new building only: its arrow_production amount goes to the player
            // once, while the heal value copied is the town-wide total just computed.
            foreach (BuildingAttribute battri in bData.attributes) {
                switch (battri.attribute) {
                    case BuildingAttribute.AttributeType.arrow_production:
                        player.arrows += (int)battri.amount;
                        break;
                    case BuildingAttribute.AttributeType.bonus_heal_rate:
                        player.bonusHealRate = bonusHealRate;
                        break;
                }
            }
        }

        int loop = 0;
        // Every live villager hears that a building finished; loop counts only live villagers, so
        // the first one gets a bow when any in-use building produces arrows.
        foreach (GameObject go in villagers) {
            if (go == null)
                continue;	// Skip villagers that have died but Unity hasn't removed their Game Object

            go.SendMessage("OnBuilt");

            // Give new arrow tower to best shooter
            if (loop == 0 && hasFletcher) {
                go.SendMessage("GiveBow");
            }

            loop++;
        }

        // The player is told last, after attributes and villagers are updated.
        if (bData != null)
            player.OnBuilt(bData);

        UpdateHUD();
    }

    /// <summary>
    /// Refunds go through the coins setter, so they count as earnings and reach the HUD, and are
    /// also tallied for the Indecisive achievement.
    /// </summary>
    private void OnSold(int coinRefund)
    {
        coins += coinRefund;
        plotSellIncome += coinRefund;
        
        // Calls the private totaling method by name on every component of this GameObject that
        // defines it.
        SendMessage("TotalBuildingAttributes");
    }

    private void TotalBuildingAttributes()
    {
        // Remembered so villager regen rates are rewritten only when the heal bonus changes.
        float startHealRate = bonusHealRate;
        // Clear list
        for (int i = 0; i < buildingAttributeValues.Length; i++) {
            buildingAttributeValues[i] = 0.0f;
        }
        float maxHealRate = 0.0f;
        int buildingCount = 0;

        // Find all buildings
        foreach (Transform tplot in rootPlotTransform) {
            // The loop above visits only direct children of Plots, so buildings must be components
            // on those children.
            Building bData = tplot.GetComponent<Building>();
            // Skip if building is dead or abandoned
            if (bData == null || !bData.isInUse) {
                continue;
            }
            buildingCount++;

            foreach (BuildingAttribute battri in bData.attributes) {
                // Melee damage sums up to MAX_MELEE_BONUS; heal rate, villager weapons and build
                // discount take the largest single value; every other attribute sums. Example: two
                // buildings with melee 30 give 50, and discounts 0.1 and 0.25 give 0.25.
                switch (battri.attribute) {
                    case BuildingAttribute.AttributeType.bonus_melee_damage:
                        buildingAttributeValues[(int)battri.attribute] = Mathf.Min(buildingAttributeValues[(int)battri.attribute] + battri.amount, MAX_MELEE_BONUS);
                        break;
                    case BuildingAttribute.AttributeType.bonus_heal_rate:
                        // maxHealRate and the array slot hold the same value, both starting from
                        // zero on each pass.
                        maxHealRate = Mathf.Max(maxHealRate, battri.amount);
                        buildingAttributeValues[(int)battri.attribute] = maxHealRate;
                        break;
                    case BuildingAttribute.AttributeType.villager_weapons:
                    case BuildingAttribute.AttributeType.build_discount:
                        buildingAttributeValues[(int)battri.attribute] = Mathf.Max(buildingAttributeValues[(int)battri.attribute], battri.amount);
                        break;
                    default:
                        buildingAttributeValues[(int)battri.attribute] += battri.amount;
                        break;
                }
            }
        }

        // Loook for changes in heal rate
        if (startHealRate != bonusHealRate) {
            // Example: heal bonus from 0 to 0.5 with base 2 sets each live villager's regen to 3.
            foreach (GameObject go in villagers) {
                if (go != null)
                    go.GetComponent<Health>().regenRate = villagerBaseHealRate * (1.0f + bonusHealRate);
            }
        }
    }

    // Villager functions
    private void RemoveVillager(GameObject villagerGO)
    {
        // These guards keep the list free of duplicates; both methods are private, so they are
        // reached by name through SendMessage.
        if (villagers.Contains(villagerGO)) {
            villagers.Remove(villagerGO);
        }
    }

    private void RegisterVillager(GameObject villagerGO)
    {
        if (!villagers.Contains(villagerGO)) {
            villagers.Add(villagerGO);
        }
    }

    /// <summary>
    /// Starts ten seconds in the past so the first death can play the sound at once.
    /// </summary>
    float lastCoinPlay = -10.0f;
    private void OnDie(GameObject diedGO)
    {
        // Only listed villagers are handled; other objects reporting a death here are ignored.
        if (villagers.Contains(diedGO)) {
            diedGO.name = "villager-body";
            villagers.Remove(diedGO);
            Destroy(diedGO);

            // Play Coins lost sound
            if (Time.time > lastCoinPlay + 5.0f) { // Do not play sound repeatedly
                lastCoinPlay = Time.time;
                if (lostMoney != null) {
                    // Played at the world origin at the UI sound volume, at most once per five
                    // seconds however many villagers die.
                    AudioSource.PlayClipAtPoint(lostMoney, Vector3.zero, 0.8f * NGUITools.soundVolume);
                }
            }
            // The setter sends the full negative change to the HUD before the balance is floored
            // at zero below.
            coins -= villagerDeathCost;
            if (_coins < 0)
                _coins = 0;

            // Any death blocks the Popular man achievement for the rest of the level.
            villagerDeathCount++;

            UpdateHUD();
        }
    }

    // Hud, map, and evil post death randomness functions
    public void WaveStart()
    {
        // Closes the build plots and every open window before the wave, so no building UI stays up
        // during an attack.
        if (isPlotsShown) {
            plots.Hide();
            buildButton.value = false;
        }
        // Closes windows one at a time, last first, until none remain.
        while (WindowManager.count > 0f) {
            WindowManager.Instance.CloseLast();
        }

        isUnderAttack = true;
        
        // Only notify spawned villagers
        foreach (GameObject go in villagers) {
            // Null entries are villagers destroyed but still in the list.
            if (go != null)
                go.SendMessage("OnWaveStart");
        }

        if (player != null)
            player.SendMessage("OnWaveStart");
    }

    public void WaveEnd()
    {
        // Without a player nothing is updated, villagers included.
        if (player == null)
            return;

        // The truncated arrow_production total goes to each bow-holding villager and to the
        // player.
        int bowAmount = (int)buildingAttributeValues[(int)BuildingAttribute.AttributeType.arrow_production];
        foreach (GameObject go in villagers) {
            if (go == null)
                continue;

            AIMind mind = go.GetComponent<AIMind>();
            if (mind == null)
                continue;

            mind.roamRadius = spawnRadius;
            // Each villager gets a fresh random home near a spawn point and roams within
            // spawnRadius after the wave.
            mind.homePosition = RandomSpawnPoint(spawnRadius);
            if (mind.hasBow) {
                mind.arrowCount += bowAmount;
                // Re-equips the bow for villagers that switched weapons during the wave.
                if (mind.myWeapon != WeaponType.bow) {
                    mind.SetWeapon(WeaponType.bow);
                }
            }
        }

        player.arrows += bowAmount;

        player.SendMessage("OnWaveEnd");
    }

    private void UpdateHUD()
    {
        if (villagerHUD != null) {
            villagerHUD.SendMessage("UpdateHUD");
        }
    }

    public void OnRestartMap()
    {
        // Reloads the current scene from scratch.
        Application.LoadLevel(Application.loadedLevelName);
    }

    public void OnExitGame()
    {
        Debug.Log("Play Time: " + Time.realtimeSinceStartup.ToString("N0"));
        // Quits when the exit scene cannot be loaded.
        if (Application.CanStreamedLevelBeLoaded("exit-screen")) { 
            Application.LoadLevel("exit-screen");
        }
        else {
            Application.Quit();
        }
    }

    public void OnMainMenu()
    {
        Application.LoadLevel("main-menu");
    }

	/// <summary>
	/// Best villager weapon level from any in-use building, truncated to int.
	/// </summary>
	public static int GetMaxVillagerWeapon()
	{
        return (int)instance.buildingAttributeValues[(int)BuildingAttribute.AttributeType.villager_weapons];
	}

    /// <summary>
    /// Debug kill: raycasts from the mouse up to 500 units on the Agents layer and deals 5000
    /// damage.
    /// </summary>
    void KillTarget()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500.0f, (1 << LayerMask.NameToLayer("Agents"))))
        {
            Health target;
            // Prefers the rigidbody's object, since the hit collider may sit on a child without a
            // Health.
            if (hit.rigidbody != null) {
                target = hit.rigidbody.gameObject.GetComponent<Health>();
            }
            else {
                target = hit.collider.gameObject.GetComponent<Health>();
            }
            if (target != null) {
                target.OnDamage(new Hit(5000.0f));
            }
        }
    }

    /// <summary>
    /// Debug: raises the AI under the mouse by one level.
    /// </summary>
    void UpgradeTarget()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 500.0f, (1 << LayerMask.NameToLayer("Agents"))))
        {
            AIMind target;
            if (hit.rigidbody != null) {
                target = hit.rigidbody.gameObject.GetComponent<AIMind>();
            }
            else {
                target = hit.collider.gameObject.GetComponent<AIMind>();
            }
            if (target != null) {
                target.SetLevel(target.myLevel + 1);
            }
        }
    }

    // Rebirth
    public static void Rebirth()
    {
        // Requires at least one building with the resurect_time attribute in use, and a dead
        // player.
        if (!canRebirth || !instance.player.isDead)
            return;

        // Shrines are found by the name Rebirth through the plots component.
        Building[] buildings = instance.plots.FindBuildings("Rebirth");
        if (buildings.Length == 0) {
            Debug.Log("No rebirth shrines found");
            return;
        }

        // Find shortest distance to player
        float closestDistance = 9999.0f;
        // A shrine 9999 or more units away is never marked closest, so index 0 stays chosen in
        // that case.
        int closest = 0;
        for (int i = 0; i < buildings.Length; i++) {
            float dist = Vector3.Distance(instance.player.transform.position, buildings[i].position);
            if (dist < closestDistance) {
                closestDistance = dist;
                closest = i;
            }
        }

        // RebirthShrine sets up the animation, when complete it calls BringBackPlayer()
        instance.rebirthShrine = buildings[closest].GetComponent<RebirthShrine>();
        // The shrine stored above is what rebirthComplete reads for progress.
        buildings[closest].gameObject.SendMessage("Rebirth");
    }

	/// <summary>
	/// Counts buildings matching the name and level through the plots component.
	/// </summary>
	public int BuildingCount(string match, int level) {
        Building[] structures = plots.FindBuildings(match, level);
		return structures.Length;
	}

    /// <summary>
    /// True while in-use buildings give a positive resurect_time total; Rebirth requires it.
    /// </summary>
    public static bool canRebirth {
        get {
            if (instance.buildingAttributeValues[(int)BuildingAttribute.AttributeType.resurect_time] > 0.0f) {
                return true;
            }
            return false;
        }
    }
    
    /// <summary>
    /// Turns on the mob spawner by sending it Enable.
    /// </summary>
    void EndlessMode()
    {
        GameObject mobMaster = GameObject.Find("MobMaster");
        mobMaster.SendMessage("Enable");
    }

    /// <summary>
    /// True when the NavMesh, area mask 1, has a point within one unit.
    /// </summary>
    public static bool IsWalkable(Vector3 point) {
        NavMeshHit hit;
        return NavMesh.SamplePosition(point, out hit, 1.0f, 1);
    }

    private IEnumerator AchievementCheck()
    {
        // Exits when no achievement manager exists in the scene.
        if (AchievementMaster.Instance == null)
            yield break;

        Achievement builder = AchievementMaster.FindAchievement("Location, Location, Location");
        Achievement scrooge = AchievementMaster.FindAchievement("Ebenezer Scrooge");
        Achievement popman = AchievementMaster.FindAchievement("Popular man");
        Achievement indecisive = AchievementMaster.FindAchievement("Indecisive");
        Achievement light = AchievementMaster.FindAchievement("Let there be light");
        Achievement mapSecrets = AchievementMaster.FindAchievement("Cartographer");

        GameObject pickupsGO = GameObject.Find("Pickups");
        ItemPickup[] pickupArray = null;
        if (pickupsGO != null) {
            pickupArray = pickupsGO.GetComponentsInChildren<ItemPickup>();
        }

        // Stops when all six tracked achievements are done, and never runs in Skill or Challenge
        // mode.
        if (builder.isComplete && scrooge.isComplete && popman.isComplete && indecisive.isComplete && mapSecrets.isComplete && light.isComplete)
            yield break;

		if (CampaignMap.gameMode == CampaignMap.GameMode.Skill || CampaignMap.gameMode == CampaignMap.GameMode.Challenge)
			yield break;

        // Polls every two seconds until the coroutine stops with this component.
        while (true) {
            if (!indecisive.isComplete && plotSellIncome >= indecisive.targetAmount) {
                AchievementMaster.Complete(indecisive);
            }

            // End of level achievements
            if (!builder.isComplete && Application.loadedLevelName == builder.mapName && plots.Count > 0) {
                // Builder needs every plot in use, on its own map only.
                if (plots.InUseCount >= plots.Count) {
                    AchievementMaster.Complete(builder);
                }
            }
            if (!scrooge.isComplete && _coins >= scrooge.targetAmount) {
                AchievementMaster.Complete(scrooge);
            }
            // Popular man needs the target population with no villager deaths, on any map except
            // Miur.
            if (!popman.isComplete && Application.loadedLevelName != "Miur" && villagerDeathCount == 0 && population >= popman.targetAmount) {
                AchievementMaster.Complete(popman);
            }
            // Let there be light needs five Area Lamp buildings while it is night.
            if (!light.isComplete && !isDaylight) {
                Building[] lights = plots.FindBuildings("Area Lamp");
                if (lights.Length >= 5) {
                    AchievementMaster.Complete(light);
                }
            }
            if (!mapSecrets.isComplete && Application.loadedLevelName == mapSecrets.mapName && pickupArray != null) {
                int childCount = 0;
                // Destroyed pickups compare equal to null in Unity, so the count drops as each is
                // collected.
                foreach (ItemPickup pickup in pickupArray) {
                    if (pickup != null)
                        childCount++;
                }

                if (childCount == 0 && pickupsGO != null) {
                    AchievementMaster.Complete(mapSecrets);
                }
            }

            yield return new WaitForSeconds(2.0f);
        }
    }

    public Vector3 RandomSpawnPoint(float radius)
    {
        Vector3 startPoint = myTransform.position;
        // Picks one tagged spawn point at random.
        if (villagerSpawnPoints.Length > 0) {
            startPoint = villagerSpawnPoints[Random.Range(0, villagerSpawnPoints.Length)].position;
        }
        // Picks a point in a square of side 2 * radius, not a circle, then snaps it to the NavMesh
        // within radius. With no NavMesh that near, the start point is used.
        Vector3 randPnt = new Vector3(Random.Range(startPoint.x - radius, startPoint.x + radius), startPoint.y, Random.Range(startPoint.z - radius, startPoint.z + radius));
        NavMeshHit foundPoint;
        if (!NavMesh.SamplePosition(randPnt, out foundPoint, radius, 1))
            return startPoint;
        return foundPoint.position;
    }

    public bool hasFletcher {
        get {
            if (buildingAttributeValues[(int)BuildingAttribute.AttributeType.arrow_production] > 0.0f)
                return true;
            return false;
        }
    }

    /// <summary>
    /// Only points within 40 units of the town center get help.
    /// </summary>
    public void CallForHelp(Vector3 point) {
        float playerDist = Vector3.Distance(myTransform.position, point);
        if (playerDist > 40.0f) {
            return;
        }

        // Agents within 35 units of the call point; a help effect is spawned slightly above it.
        Collider[] agentsInArea = Physics.OverlapSphere(point, 35.0f, 1 << LayerMask.NameToLayer("Agents"));
        if (helpFXprefab != null) {
            Instantiate(helpFXprefab, point + new Vector3(0.0f, 0.1f, 0.0f), Quaternion.identity);
        }

        int sent = 0;
        foreach (Collider col in agentsInArea) {
            // Only idle, moving or roaming villagers answer, each sent to a random spot within 3
            // units on each axis, and at most three are sent.
            if (col.tag == "Villager") {
                AIMind mind = col.gameObject.GetComponent<AIMind>();
                if (mind.myState == AIMind.State.idle || mind.myState == AIMind.State.move || mind.myState == AIMind.State.roam) {
                    sent++;
                    Vector3 nextPoint = new Vector3(Random.Range(point.x - 3.0f, point.x + 3.0f), point.y, Random.Range(point.z - 3.0f, point.z + 3.0f));
                    mind.SetDestination(nextPoint);
                }
            }
            if (sent >= 3) {
                return;
            }
        }
    }

    /// <summary>
    /// Throttles AI calls to one per ten seconds; direct CallForHelp calls are not throttled.
    /// </summary>
    public void AICallForHelp(Vector3 point) {
        if (Time.time > lastAICallForHelp + 10.0f) {
            lastAICallForHelp = Time.time;
            CallForHelp(point);
        }
    }

    public void UnlockAllPlots() {
        plots.UnlockAllPlots();
    }

    private void SetupSkillMode()
    {
        // Difficulty is not applied in the main menu scene.
        if (Application.loadedLevelName == "main-menu")
            return;

        // Skill mode halves wave weight growth and the cap, lengthens the first delay by half, and
        // raises player health and income by half. Example: startDelay 60 becomes 90 and
        // incomeRate 5 becomes 7.5.
        if (CampaignMap.gameMode == CampaignMap.GameMode.Skill) {
            Health playerHealth = player.GetComponent<Health>();
            mobSpawer.increaseWeightPerWave = (int)(0.5f * mobSpawer.increaseWeightPerWave);
            mobSpawer.maxWaveWeightValue = (int)(mobSpawer.maxWaveWeightValue * 0.5f);
            mobSpawer.startDelay = (int)(mobSpawer.startDelay * 1.5f);
            // Reschedules the first wave from now with the new delay.
            mobSpawer.SetNextWaveTime(Time.time + mobSpawer.startDelay);
            playerHealth.SetMaxHealth(playerHealth.max * 1.5f);
            incomeRate *= 1.5f;
        }
        else if (CampaignMap.gameMode == CampaignMap.GameMode.Hard) {
            // Hard mode does the reverse: weights up by half, delay, player health and income cut
            // to three quarters. Example: startDelay 60 becomes 45.
            Health playerHealth = player.GetComponent<Health>();
            mobSpawer.increaseWeightPerWave = (int)(1.5f * mobSpawer.increaseWeightPerWave);
            mobSpawer.maxWaveWeightValue = (int)(mobSpawer.maxWaveWeightValue * 1.5f);
            mobSpawer.startDelay = (int)(mobSpawer.startDelay * 0.75f);
            mobSpawer.SetNextWaveTime(Time.time + mobSpawer.startDelay);
            playerHealth.SetMaxHealth(playerHealth.max * 0.75f);
            incomeRate *= 0.75f;
        }
    }

    /// <summary>
    /// Pays what the skipped seconds would have earned plus 25 percent, through the coins setter so
    /// the HUD and totalCoins update. Example: incomeRate 5, 10 s, bonus 0.2 and 10 villagers give
    /// 50, then 60, then 600 * 1.25 = 750 coins.
    /// </summary>
    public void EarlyNextWave(float secs) {
        int changePerSec = (int)Mathf.Floor(incomeRate * secs);
        int incomeChange = (int)(Mathf.Floor(changePerSec * (1.0f + buildingAttributeValues[(int)BuildingAttribute.AttributeType.bonus_coin_rate])) * population * 1.25f);
        coins += incomeChange;
        // Resetting the income timer keeps the skipped time from being paid again.
        lastIncomeTime = Time.time;

        if (plots.sellSound != null) {
            NGUITools.PlaySound(plots.sellSound);
        }
    }
}
