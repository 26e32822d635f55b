using UnityEngine;

/// <summary>
/// A plot is a child of a parent that receives the OnPreBuilt, OnBuilt, OnSell and Clear messages.
/// While a building stands on the plot, the plot object itself is hidden.
/// </summary>
public class Plot : MonoBehaviour
{
    public int coinRefund;

    /// <summary>
    /// Only accept plot selection mouse up if player is not inside plot.
    /// </summary>
    private bool isPlayerInside;

    /// <summary>
    /// The plot's area cached for color changing.
    /// </summary>
    private Transform plotArea;

    /// <summary>
    /// The plot's area material shader cached for color changing.
    /// </summary>
    private Material plotAreaMat;

    /// <summary>
    /// The plot area's collider.
    /// </summary>
    private BoxCollider plotAreaCollider;

    /// <summary>
    /// Caches TownCenter component for selling.
    /// </summary>
    private TownCenter townCenter;

    /// <summary>
    /// If this is set in the inspector, Start treats the plot as prebuilt: it configures the
    /// building and hides the plot.
    /// </summary>
    public GameObject plotBuildingGO;

    public Building plotBuilding;

    /// <summary>
    /// Puts various sizes of plot areas on same level of building.
    /// </summary>
    public Building.PlotSize plotSize = Building.PlotSize.small;
    public float plotWidth = 2;
    public float plotHeight = 2;

    /// <summary>
    /// Minimum amount of towns people to unlock this plot.
    /// </summary>
    public int requirePopulation = 2;

    /// <summary>
    /// If this property is disabled and the Player's town people reaches
    /// the requirePopulation value, then this plot is unlocked.
    /// </summary>
    public bool isLocked = true;

    public Color acceptColor = new Color(0, 1, 0, 0.3f);
    public Color emptyColor = new Color(0, 1, 1, 0.3f);
    public Color denyColor = new Color(1, 0, 0, 0.3f);
    private Color lockedColor = new Color(0.5f, 0.2f, 0.2f, 0.3f);

    /// <summary>
    /// Caches player object so we don't have to perform many Find methods.
    /// </summary>
    private GameObject player;

    // Caches main game object so we don't have to use dereferences.
    private GameObject myGO;

    /// <summary>
    /// Caches the UI once loaded.
    /// </summary>
    static GameObject buildWindow = null;

    /// <summary>
    /// Initialize script object.
    /// </summary>
    void Start()
    {
        myGO = gameObject;

        plotArea = transform.FindChild("PlotArea");
        plotAreaMat = plotArea.renderer.material;
        plotAreaCollider = GetComponent<BoxCollider>();
        player = GameObject.Find("Player");

        ResizePlotArea();

        if (isLocked)
            SetPlotColor(lockedColor, true);
        else
            SetPlotColor(emptyColor, true);

        // This is static, so all plots share one lookup of the build window.
        if (buildWindow == null)
            buildWindow = Recursive.Find("Windows", "BuildWindow");

        if (plotBuildingGO != null)
        {
            ConfigureBuilding(plotBuildingGO);
            // OnPreBuilt marks the plot as used without playing the build sound that OnBuilt
            // plays.
            transform.parent.SendMessage("OnPreBuilt", this);
            Hide();
        }
    }

    void ResizePlotArea()
    {
        // plotHeight sets the area's local Y scale but the collider's Z size. For example, 2 by 3
        // gives an area scale of (2,3,1) and a collider of (2,0.1,3).
        plotArea.localScale = new Vector3(plotWidth, plotHeight, 1);
        plotAreaCollider.size = new Vector3(plotWidth, 0.1f, plotHeight);
    }

    void OnEnable()
    {
        if (isLocked)
            SetPlotColor(lockedColor, true);
        else
            SetPlotColor(emptyColor, true);
        // This is reset on every enable, so a re-shown plot accepts mouse up again.
        isPlayerInside = false;
    }

    public void SetPlotColor(Color clr, bool isForced)
    {
        if (plotAreaMat == null)
            return;
        // Non-forced changes such as hover are ignored while any window is open, so hover cannot
        // recolor plots under UI.
        if (isForced || WindowManager.Instance.GetWindowCount() == 0)
            plotAreaMat.SetColor("_Color", clr);
    }

    /// <summary>
    /// Change background color on mouse over if selectable.
    /// </summary>
    void OnMouseEnter()
    {
        if (isPlayerInside)
            SetPlotColor(denyColor, false);
        else if (isLocked)
            SetPlotColor(lockedColor, false);
        else
            SetPlotColor(acceptColor, false);
    }

    /// <summary>
    /// Restores background color on mouse exit if this is empty plot.
    /// </summary>
    void OnMouseExit()
    {
        if (!isPlayerInside)
            if (isLocked)
                SetPlotColor(lockedColor, false);
            else
                SetPlotColor(emptyColor, false);
    }

    /// <summary>
    /// Uses the mouse up to enable the building selection on this empty plot.
    /// </summary>
    void OnMouseUp()
    {
        if (WindowManager.Instance.GetWindowCount() > 0)
            return;
        if (isPlayerInside)
            return;
        if (isLocked)
            return;
        // The player is stopped before the build window opens.
        player.SendMessage("Stop");
        buildWindow.SetActive(true);
        buildWindow.SendMessage("OnSelectPlot", this);
        SetPlotColor(emptyColor, true);
    }

    /// <summary>
    /// Builds the building on the Plot.
    /// Since prefabs are stored per list, then any existing prefab 
    /// is just re-instantiated.
    /// </summary>
    public void Build(GameObject prefab)
    {
        GameObject go = Instantiate(prefab) as GameObject;
        go.transform.parent = transform.parent;
        go.transform.position = transform.position;
        // The prefab keeps its own X and Z rotation and takes only the plot's yaw.
        Vector3 rot = go.transform.rotation.eulerAngles;
        rot.y = transform.rotation.eulerAngles.y;
        go.transform.rotation = Quaternion.Euler(rot);
        ConfigureBuilding(go);

        // The parent is notified before Hide so it marks this plot as in use.
        transform.parent.SendMessage("OnBuilt", this);
        Hide();
    }

    public void RotateBuilding(Quaternion newRotation)
    {
        plotBuildingGO.transform.rotation = newRotation;
    }

    public void Sell()
    {
        if (plotBuilding == null)
            return;
        plotBuilding.isInUse = false;
        // coinRefund must be set before OnSell, because the parent passes it to OnSold and then
        // zeroes it. For example, a refund of 100 with a discount of 0.25 gives 75, truncated.
        coinRefund = (int)(plotBuilding.coinRefund * (1f - TownCenter.Instance.BuildDiscount));
        transform.parent.SendMessage("OnSell", this);
        Clear();
        Show();
    }

    public void OnCancelBuild()
    {
        if (plotBuilding == null)
            return;
        plotBuilding.isInUse = false;
        // Cancelling refunds the discounted build cost, not the building's coinRefund.
        coinRefund = (int)(plotBuilding.cost * (1f - TownCenter.Instance.BuildDiscount));
        transform.parent.SendMessage("OnSell", this);
        Clear();
        Show();
    }

    public void Clear()
    {
        coinRefund = 0;
        plotBuilding = null;
        if (plotBuildingGO != null)
            Destroy(plotBuildingGO);
        // The parent marks the plot open again and reactivates it.
        transform.parent.SendMessage("Clear", this);
    }

    public void Hide()
    {
        if (isLocked)
            SetPlotColor(lockedColor, true);
        else
            SetPlotColor(emptyColor, true);
        // This relies on myGO, which is cached in Start.
        myGO.SetActive(false);
    }

    public void Show()
    {
        myGO.SetActive(true);
        if (isLocked)
            SetPlotColor(lockedColor, true);
        else
            SetPlotColor(emptyColor, true);
    }

    void ConfigureBuilding(GameObject go)
    {
        // The building gets a kinematic Rigidbody without gravity, so physics neither drops nor
        // pushes it.
        Rigidbody rb = go.GetComponent<Rigidbody>();
        if (rb == null)
            rb = go.AddComponent<Rigidbody>();
        rb.useGravity = false;
        rb.isKinematic = true;

        // The prefab must carry a Building component, or the next line throws.
        Building bldg = go.GetComponent<Building>();
        bldg.plot = this;
        bldg.isInUse = false;
        plotBuilding = bldg;

        // A building already at its max level is tinted red on hover. Clicking it sends "Upgrade"
        // to the building's transform.
        HoverHighlight hover = go.AddComponent<HoverHighlight>();
        int maxLevel = BuildList.GetMaxLevel(bldg.shortName);
        if (bldg.upgradeLevel >= maxLevel)
            hover.shaderColor = Color.red;
        OnMouseClick upgrade = go.AddComponent<OnMouseClick>();
        upgrade.receiver = go.transform;
        upgrade.functionCall = "Upgrade";

        plotBuildingGO = go;
    }
}
