/*
 * Lets the player upgrade or sell a building already placed on a plot. UpgradeBuilding stores the
 * building and lists every BuildList prefab that shares its shortName and has a tech level the
 * town has reached. Entries at or below the current upgrade level are grayed out and cannot be
 * clicked. Selecting an entry puts a copy of its prefab under the preview camera and fills in the
 * description, cost and stats labels, and a coroutine relabels everything each second while that
 * camera is on. OnUpgrade replaces the plot's building with the selected prefab and charges the
 * discounted cost, and selling goes through the confirm window.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UpgradeWindow : MonoBehaviour
{
    public GameObject listPrefab;
    public GameObject confirmWindow;
    public AudioClip openClip;

    Transform buildListTransform;
    /// <summary>
    /// The selected transform in the build list with which to
    /// show the preview prefab.
    /// </summary>
    Transform selected;
    Building selectedBuilding;
    private GameObject sellButton;
    private GameObject upgradeButton;

    GameObject previewPrefab;
    Transform previewCamTransform;
    Camera previewCamera;
    bool isUpdating;
    UILabel buildingDescription;
    UILabel buildingCostLabel;
    UILabel buildingStats;
    UILabel buildingClassLabel;
    Transform previewBase;
    TownCenter townCenter;

    public float minZoon = 2.5f;
    public float maxZoom = 5.0f;

    List<GameObject> buildingList = new List<GameObject>();
    /// <summary>
    /// Highest upgradeLevel among the listed entries; it is reset on each enable and raised as the
    /// list is built.
    /// </summary>
    int maxLevel = 1;

    void Awake()
    {
        buildListTransform = transform.FindChild("BuildAreaPanel/Table");
        previewCamTransform = GameObject.Find("PreviewCam").transform;
        previewCamera = Recursive.Find(previewCamTransform, "Camera").GetComponent<Camera>();
        buildingDescription = Search.FindTransform(transform, "DescriptionText").GetComponent<UILabel>();
        buildingCostLabel = Search.FindTransform(transform, "CostLabel").GetComponent<UILabel>();
        buildingClassLabel = Search.FindTransform(transform, "ClassLabel").GetComponent<UILabel>();
        buildingStats = Search.FindTransform(transform, "BuildingStats").GetComponent<UILabel>();
        townCenter = GameObject.Find("TownCenter").GetComponent<TownCenter>();
        // The template entry already under the table is tracked as well, so the first ClearList
        // destroys it along with the generated entries.
        buildingList.Add(transform.FindChild("BuildAreaPanel/Table/UpgradeListPrefab").gameObject);
        upgradeButton = transform.FindChild("UpgradeButton").gameObject;
        sellButton = transform.FindChild("SellButton").gameObject;
        if (confirmWindow == null)
            confirmWindow = Recursive.FindFirstOfType("ConfirmWindow", typeof(GameObject)) as GameObject;
        previewBase = Recursive.FindTransform(previewCamTransform, "Base");
    }

    void OnEnable()
    {
        maxLevel = 1;
        // isUpdating is true only while ProcessBuildList is waiting, so a second enable does not
        // start another wait.
        if (!isUpdating)
            StartCoroutine(ProcessBuildList());
        WindowManager.Instance.Open(gameObject);
        NGUITools.PlaySound(openClip);
        previewCamera.enabled = true;
        // The preview pivot's auto-rotation follows BuildWindow's shared setting.
        previewCamTransform.FindChild("Camera Pivot").GetComponent<RotateY>().SetRotate(BuildWindow.autoRotatePreview);
        upgradeButton.SetActive(false);
        // UpdateWindow keeps running until CloseWindow disables the preview camera.
        StartCoroutine(UpdateWindow());
    }

    void OnDisable()
    {
        // Deactivating stops ProcessBuildList, so the next OnEnable must be free to start it again.
        isUpdating = false;
        CloseWindow();
    }

    IEnumerator UpdateWindow()
    {
        // Runs once a second while the camera is on, and skips the refresh while the build list is
        // still loading.
        while (previewCamera.enabled)
        {
            yield return new WaitForSeconds(1);
            if (!isUpdating)
                RefreshList();
        }
    }

    IEnumerator ProcessBuildList()
    {
        if (isUpdating)
            yield break;
        isUpdating = true;
        // Waits in quarter-second steps until BuildList has at least one prefab loaded.
        while (BuildList.buildingList.Count <= 0)
            yield return new WaitForSeconds(0.25f);
        // Cleared before calling UpdateBuildList, which refuses to run while isUpdating is set.
        isUpdating = false;
        UpdateBuildList();
    }

    public void CloseWindow()
    {
        if (previewPrefab != null)
            Destroy(previewPrefab);
        WindowManager.Instance.Close(gameObject);
        ClearList();
        if (previewCamera != null)
            previewCamera.enabled = false;
        NGUITools.SetActive(gameObject, false);
    }

    public void UpdateBuildList()
    {
        if (isUpdating)
        {
            Debug.LogError("Already updating");
            return;
        }
        // UpgradeBuilding must set the building first; without one, the list is left as it was.
        if (selectedBuilding == null)
            return;
        ClearList();
        ChangePreviewObject(null);
        UpdateDescription(null);

        int count = 0;
        bool isFirstUpgrade = false;
        GameObject goToSelect = null;
        foreach (int index in BuildList.buildingList.Keys)
        {
            GameObject prefab = BuildList.buildingList[index];
            Building building = prefab.GetComponent<Building>();
            // Skips prefabs above the town's tech level and any other kind of building.
            if (building.techLevel > TownCenter.Instance.techLevel)
                continue;
            if (building.shortName != selectedBuilding.shortName)
                continue;

            GameObject item = NGUITools.AddChild(buildListTransform.gameObject, listPrefab);
            // This ends up holding the last listed entry, which is used as the fallback selection.
            goToSelect = item;
            // The name encodes upgradeLevel=shortName:index. GetPreviewPrefab and SetBuildingItem
            // parse the part after the colon back into the BuildList key, so "2=Mill:7" gives 7.
            item.name = building.upgradeLevel + "=" + building.shortName + ":" + index;
            item.transform.parent = buildListTransform;
            // The first entry is selected at once; later entries start with their Selected marker
            // hidden.
            if (count++ > 0)
            {
                GameObject selectHider = item.transform.Find("Selected").gameObject;
                selectHider.SetActive(false);
            }
            else
                OnSelectUpgrade(item.transform);
            UILabel label = item.GetComponentInChildren<UILabel>();
            if (building.upgradeLevel > maxLevel)
                maxLevel = building.upgradeLevel;
            // Entries at or below the current level cannot be chosen. The asterisk marks entries
            // at exactly the town's current tech level.
            if (building.upgradeLevel <= selectedBuilding.upgradeLevel)
            {
                // Gray out this item, because we don't want the user to select downgrades.
                if (building.techLevel == TownCenter.Instance.techLevel)
                    label.text = "[999999]" + building.shortName + "*";
                else
                    label.text = "[999999]" + building.shortName;
                item.collider.enabled = false;
            }
            else
            {
                if (building.techLevel == TownCenter.Instance.techLevel)
                    label.text = " " + building.shortName + "*";
                else
                    label.text = " " + building.shortName;
                // The first real upgrade takes the selection. With current level 1 and entries at
                // levels 1, 2 and 3, the level 2 entry ends up selected.
                if (!isFirstUpgrade)
                {
                    OnSelectUpgrade(item.transform);
                    isFirstUpgrade = true;
                }
            }
            buildingList.Add(item);
        }
        // If no entry is an upgrade, the last entry is selected instead.
        if (!isFirstUpgrade && goToSelect != null)
            OnSelectUpgrade(goToSelect.transform);
        buildListTransform.GetComponent<UITable>().Reposition();
    }

    public void OnSelectUpgrade(Transform newSelection)
    {
        // Selecting the same entry again keeps the current preview instead of rebuilding it.
        if (selected == newSelection)
            return;
        // Change the new selection.
        if (selected != null)
            selected.Find("Selected").gameObject.SetActive(false);
        selected = newSelection;
        selected.Find("Selected").gameObject.SetActive(true);
        ChangePreviewObject(GetPreviewPrefab());
    }

    GameObject GetPreviewPrefab()
    {
        string[] data = selected.name.Split(':');
        int index = int.Parse(data[1]);
        return BuildList.buildingList[index];
    }

    void ChangePreviewObject(GameObject newPrefab)
    {
        // The previous preview copy is destroyed on every change, so only one copy exists at a
        // time.
        if (previewPrefab != null)
            Destroy(previewPrefab);
        if (newPrefab == null)
            return;
        GameObject o = Instantiate(newPrefab) as GameObject;
        Recursive.SetLayers(o, LayerMask.NameToLayer("PreviewCam"));
        previewPrefab = o;
        o.transform.parent = previewCamTransform;
        o.transform.position = previewCamTransform.position;
        Building bldg = o.GetComponent<Building>();
        bldg.EnableLights(true);
        bldg.EnableEmitters(true);
		// Set the camera zoom based off the building's plot size
		int size = (int)bldg.plotSize + 1;
        if (size >= 10)
            size = 5; // This is for the HQ building which is much bigger.
        // The zoom grows linearly with size. With the default limits, a plotSize value of 2 gives
        // size 3 and a zoom of 2.5 + 3/6 × 2.5 = 3.75.
        float newZoom = minZoon + size / 6f * (maxZoom - minZoon);
        previewCamera.orthographicSize = newZoom;
        // Determine the new webs base size.
        float baseScale = 40 * (size / 5f) + 5f;
        // For the same size 3, the base scale is 40 × 0.6 + 5 = 29 on every axis.
        previewBase.localScale = new Vector3(baseScale, baseScale, baseScale);
        UpdateDescription(bldg);
    }

    void UpdateDescription(Building newBuilding)
    {
        string description = string.Empty;
        // The defaults are written first, so a missing building leaves "No building selected" and
        // no cost.
        buildingDescription.text = "No building selected.";
        buildingCostLabel.text = "[FFFFFF]Cost[-] N/A";
        if (newBuilding == null || selectedBuilding == null)
            return;
        buildingClassLabel.text = "Class: [fff000]" + newBuilding.buildingClass.ToString();
        // Literal backslash-n sequences in the description text become real line breaks.
        description += newBuilding.description.Replace("\\n", "\n");
        if (newBuilding.attributes.Count > 0)
        {
            description += "[-]\n";
            foreach (BuildingAttribute attribute in newBuilding.attributes)
                description += attribute.ToString() + "\n";
        }
        // At the top level, the upgrade description and cost are replaced by a notice.
        if (selectedBuilding.upgradeLevel >= maxLevel)
        {
            buildingDescription.text = "At highest upgrade level.";
            buildingCostLabel.text = string.Empty;
        }
        else
        {
            buildingDescription.text = description;
            // The discounted cost is truncated to whole coins, so a cost of 1000 at discount 0.1
            // gives 900. It is shown in a different color when the town cannot afford it.
            float upgradeCost = (int)(newBuilding.cost * (1 - TownCenter.Instance.BuildDiscount));

            if (townCenter.coins >= upgradeCost)
                buildingCostLabel.text = "[FFFFFF]Cost[-] " + upgradeCost.ToString("N0") + " coins";
            else
                buildingCostLabel.text = "[CC6666]Cost " + upgradeCost.ToString("N0") + " coins[-]";
        }
        // The stats label describes the building currently on the plot, not the selected entry.
        description = "Plot Size: [FFFF00]" + selectedBuilding.plotSize.ToString() + "[-]\n";
        description += "Current Level: [FFFF00]" + selectedBuilding.upgradeLevel + "[-]\n";
        description += "Max Level: [FFFF00]" + maxLevel.ToString() + "[-]\n";
        // Half the discounted cost after subtracting 0.5, then truncated: a cost of 1000 at
        // discount 0.1 gives (900 − 0.5) / 2 = 449.75, shown as 449.
        int thisRefundCost = (int)((selectedBuilding.cost * (1 - TownCenter.Instance.BuildDiscount) - 0.5f) / 2);
        if (selectedBuilding.canSell)
            description += "Sell value: [FFFF00]" + thisRefundCost.ToString("N0") + "[-]\n";
        if (selectedBuilding.attributes.Count > 0)
        {
            foreach (BuildingAttribute attribute in selectedBuilding.attributes)
                description += attribute.ToString() + "\n";
        }
        buildingStats.text = description;
        // The upgrade button shows only when the town can pay and the entry is above the current
        // level.
        if (townCenter.coins < newBuilding.cost * (1 - TownCenter.Instance.BuildDiscount) ||
            selectedBuilding.upgradeLevel >= newBuilding.upgradeLevel)
            NGUITools.SetActive(upgradeButton, false);
        else
            NGUITools.SetActive(upgradeButton, true);
        if (selectedBuilding.canSell)
            NGUITools.SetActive(sellButton, true);
        else
            NGUITools.SetActive(sellButton, false);
    }

    /// <summary>
    /// Callback from Plot to show building information.
    /// </summary>
    public void UpgradeBuilding(Building building)
    {
        selectedBuilding = building;
        UpdateBuildList();
    }

    /// <summary>
    /// Callback from button to upgrade building.
    /// </summary>
    public void OnUpgrade()
    {
        // Take care of the current build.
        Plot tmpPlot = selectedBuilding.plot;
        // The plot and rotation are saved first, because Plot.Clear destroys the current building
        // object.
        Quaternion tmpRot = selectedBuilding.transform.rotation;
        selectedBuilding.plot.Clear();
        // Build the new one.
        tmpPlot.Build(GetPreviewPrefab());
        // RotateBuilding restores the full old rotation, replacing the y-only rotation that Build
        // applies; the charge below is then read from the new building's cost.
        tmpPlot.RotateBuilding(tmpRot);
        // Deduct the amount.
        TownCenter.Instance.coins -=
            (int)(tmpPlot.plotBuildingGO.GetComponent<Building>().cost * (1 - TownCenter.Instance.BuildDiscount));
        TownCenter.Instance.OnFinishBuilt(selectedBuilding.plot);
        upgradeButton.SetActive(false);
        CloseWindow();
    }

    /// <summary>
    /// Callback from button to sell building.
    /// </summary>
    public void OnSell()
    {
        ConfirmWindow confirmWin = confirmWindow.GetComponent<ConfirmWindow>();
        // Uses the same formula that Plot.Sell uses for the refund, so the offer matches the coins
        // returned: a coinRefund of 500 at discount 0.1 gives 450.
        int maxRefund = (int)(selectedBuilding.coinRefund * (1 - TownCenter.Instance.BuildDiscount));
        confirmWin.receiver = gameObject;
        confirmWin.title = "Confirm Sale";
        confirmWin.message =
            "Are you sure you wish\n to sell this building for\n" + maxRefund.ToString("N0") + " coins?";
        // ConfirmWindow is given this object, and OnSold as the callback to run once the player
        // agrees.
        confirmWin.confirmFunc = "OnSold";
        confirmWin.Show();
    }

    void OnSold()
    {
        selectedBuilding.plot.Sell();
        CloseWindow();
    }

    void ClearList()
    {
        if (buildingList.Count > 0)
        {
            foreach (GameObject button in buildingList.ToArray())
                NGUITools.Destroy(button);
            buildingList.Clear();
        }
    }

    void RefreshList()
    {
        foreach (GameObject go in buildingList)
            SetBuildingItem(go);
        // Relabelling every second keeps the cost text and the upgrade button in step with the
        // town's coins.
        Building building = GetPreviewPrefab().GetComponent<Building>();
        UpdateDescription(building);
    }

    /// <summary>
    /// Sets the building item's state on whether it is available
    /// for us to upgrade based on our tech level and coins.
    /// </summary>
    /// <returns>
    /// <c>TRUE</c> if this item is enabled.
    /// </returns>
    bool SetBuildingItem(GameObject go)
    {
        UILabel label = go.GetComponentInChildren<UILabel>();
        string[] data = go.name.Split(':');
        int index = int.Parse(data[1]);
        Building building = BuildList.buildingList[index].GetComponent<Building>();
        // Follows the same labelling rules as UpdateBuildList and returns false for grayed,
        // unclickable entries.
        if (building.upgradeLevel <= selectedBuilding.upgradeLevel)
        {
            // Gray out this item, because we don't want the user to select downgrades.
            if (building.techLevel == TownCenter.Instance.techLevel)
                label.text = "[999999]" + building.shortName + "*";
            else
                label.text = "[999999]" + building.shortName;
            go.collider.enabled = false;
            return false;
        }
        if (building.techLevel == TownCenter.Instance.techLevel)
            label.text = " " + building.shortName + "*";
        else
            label.text = " " + building.shortName;
        return true;
    }

    void Update()
    {
        // Handle up / down arrow presses.
        if (RBInput.GetButtonDown("Up"))
        {
            // IndexOf returns -1 when the selection is not in the list, and the Up branch treats
            // that as wrapping to the last entry.
            int currentIndex = buildingList.IndexOf(selected.gameObject);
            if (currentIndex > 0)
                OnSelectUpgrade(buildingList[currentIndex - 1].transform);
            else
                OnSelectUpgrade(buildingList[buildingList.Count - 1].transform);
        }
        else if (RBInput.GetButtonDown("Down"))
        {
            int currentIndex = buildingList.IndexOf(selected.gameObject);
            // With three entries, Down from index 2 wraps to index 0, and Up from index 0 wraps to
            // index 2.
            if (currentIndex + 1 >= buildingList.Count)
                OnSelectUpgrade(buildingList[0].transform);
            else
                OnSelectUpgrade(buildingList[currentIndex + 1].transform);
        }
    }
}
