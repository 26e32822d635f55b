/*
 * Keeps a registry of the Plot children under this object and switches build mode on and off. Show
 * unlocks the plots that the town's population now meets and activates each empty one; Hide
 * deactivates them all. Plots call back OnPreBuilt, OnBuilt, OnSell and Clear to mark themselves
 * occupied or open, and OnSell passes the refund on to TownCenter. FindBuildings searches only the
 * occupied plots.
 */
using System.Collections.Generic;
using UnityEngine;

public class ShowPlots : MonoBehaviour
{
    public AudioClip buildSound;
    public AudioClip sellSound;
    [SerializeField]
    private GameObject buildModeStatus;

    /// <summary>
    /// Caches player for input toggle.
    /// </summary>
    PlayerMaster player;
    public TargetSelectionShader hover;
    public bool isShown = true;

    /// <summary>
    /// GameObject - isOpen
    /// </summary>
    Dictionary<GameObject, bool> plots = new Dictionary<GameObject, bool>();

    public int Count
    {
        get { return plots.Count; }
    }

    public int InUseCount
    {
        get
        {
            int count = 0;
            // A value of false means the plot is occupied, so this counts the plots that hold
            // buildings.
            foreach (bool isOpen in plots.Values)
            {
                if (isOpen == false)
                    count++;
            }
            return count;
        }
    }

    void Start()
    {
        GameObject go = GameObject.Find("Player");
        if (go != null)
            player = go.GetComponent<PlayerMaster>();
        // Only direct children with a Plot component are registered, and each starts as open.
        foreach (Transform child in transform)
        {
            if (child != transform)
            {
                Plot p = child.GetComponent<Plot>();
                if (p != null)
                    if (!plots.ContainsKey(child.gameObject))
                        plots.Add(child.gameObject, true);
            }
        }
        Hide();
        // The added component replaces any hover assigned in the inspector.
        hover = gameObject.AddComponent<TargetSelectionShader>();

        if (buildModeStatus == null)
            buildModeStatus = Recursive.Find("HUD", "BuildModeStatus");
    }

    public void Hide()
    {
        foreach (GameObject go in plots.Keys)
            go.SetActive(false);
        isShown = false;
        if (buildModeStatus != null)
            NGUITools.SetActive(buildModeStatus, false);
    }

    public void Show()
    {
        // While the town is under attack, build mode cannot open.
        if (TownCenter.isUnderAttack)
            return;
        if (buildModeStatus != null)
            NGUITools.SetActive(buildModeStatus, true);
        int population = TownCenter.Instance.population;
        foreach (GameObject go in plots.Keys)
        {
            Plot p = go.GetComponent<Plot>();
            // Unlocking here only ever goes one way. For example, with population 5 a plot
            // requiring 5 unlocks, while one requiring 6 stays locked.
            if (p.isLocked && p.requirePopulation <= population)
                p.isLocked = false;
            // Plots that hold a building stay inactive, since Plot hides itself once it is built.
            if (p.plotBuildingGO == null)
            {
                if (go.activeSelf)
                    go.SetActive(false); // Force state shift for collider awake.
                go.SetActive(true);
            }
        }
        isShown = true;
        if (player.myState != PlayerMaster.State.build)
            player.SetBuilding(true);
    }

    void Update()
    {
        if (isShown && Input.GetKeyDown(KeyCode.Escape))
        {
            player.SetBuilding(false);
            Hide();
        }
    }

    /// <summary>
    /// Callback from Hot Key input action.
    /// </summary>
    void OnShowPlots()
    {
        if (WindowManager.Instance.GetWindowCount() > 0)
            return;
        if (isShown)
        {
            // Plots are hidden or shown only when SetBuilding returns true.
            if (player.SetBuilding(false))
                Hide();
        }
        else
        {
            if (player.SetBuilding(true))
                Show();
        }
    }

    /// <summary>
    /// Callback from empty plot when construction begins.
    /// </summary>
    public void OnBuilt(Plot plot)
    {
        // The indexer assignment adds the plot if Start has not registered it yet; the value false
        // marks it occupied.
        plots[plot.gameObject] = false;
        if (buildSound != null)
            NGUITools.PlaySound(buildSound);
    }

    public void OnPreBuilt(Plot plot)
    {
        // Does the same as OnBuilt without the sound; Plot.Start calls it for a building that was
        // already assigned.
        plots[plot.gameObject] = false;
    }

    public void OnSell(Plot plot)
    {
        // Play the building sell sound.
        if (sellSound != null)
            NGUITools.PlaySound(sellSound);
        // Clear this plot.
        Clear(plot);
        // Plot.Sell sets coinRefund before it sends OnSell and zeroes it only in its own Clear
        // afterwards, so the refund is still set when it is read here.
        TownCenter.Instance.SendMessage("OnSold", plot.coinRefund);
        plot.coinRefund = 0;
        // Open plot to place another building immediately.
        plot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Callback from plot when building has been sold.
    /// </summary>
    public void Clear(Plot plot)
    {
        // Plot.Clear also sends Clear, so this can run twice for one sale; both runs set the same
        // state.
        plots[plot.gameObject] = true;
        plot.gameObject.SetActive(true);
    }

    void OnSpawnVillager()
    {
        // Running Show again lets a new villager unlock plots while build mode is open.
        if (isShown)
            Show();
    }

    void OnHover(GameObject go)
    {
        hover.Clear();
        if (go != null)
            hover.Show(go);
    }

    void OnHoverExit()
    {
        hover.Clear();
    }

    public Building[] FindBuildings(string nameMatch, int level = 0)
    {
        List<Building> results = new List<Building>();

        foreach (GameObject go in plots.Keys)
        {
            // An open plot holds no building to test.
            bool isOpen = plots[go];
            if (isOpen)
                continue;
            Plot plot = go.GetComponent<Plot>();
            Building bldg = plot.plotBuilding;
            // A level above zero also requires that exact upgradeLevel. nameMatch is matched as a
            // substring, and only buildings with isInUse set are counted.
            if (level > 0)
            {
                if (bldg.shortName.Contains(nameMatch) && bldg.isInUse && bldg.upgradeLevel == level)
                    results.Add(bldg);
            }
            else
            {
                if (bldg.shortName.Contains(nameMatch) && bldg.isInUse)
                    results.Add(bldg);
            }
        }
        return results.ToArray();
    }

    public void UnlockAllPlots()
    {
        foreach (GameObject plot in plots.Keys)
            plot.GetComponent<Plot>().isLocked = false;
    }
}
