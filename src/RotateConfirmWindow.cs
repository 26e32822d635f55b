/*
 * Confirmation window shown after a building is placed. It shows the building's cost and lets the
 * player turn the building around the vertical axis in fixed steps. It then either finishes the
 * build through TownCenter or cancels it with a refund. The isEnabled flag makes any deactivation
 * other than through CloseWindow count as finishing the build.
 */
using UnityEngine;

public class RotateConfirmWindow : MonoBehaviour
{
    private const float ROTATION_STEP = 15.0f;

    private PlayerMaster player;
    private Plot selectedPlot;
    private UILabel costLabel;
    private bool isEnabled = true;

    void Awake()
    {
        costLabel = transform.Find("CostLabel").GetComponent<UILabel>();
        player = GameObject.Find("Player").GetComponent<PlayerMaster>();
    }

    public void Confirm(Plot plot)
    {
        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
        selectedPlot = plot;
        Building bldg = selectedPlot.plotBuilding;
        // Reads plotBuilding, so the plot must already hold a building when Confirm is called.
        costLabel.text = "Cost: [FFFF00]" + bldg.cost.ToString("N0") + " coins[-]";
        WindowManager.Instance.Open(gameObject);
    }

    public void OnRotateLeft()
    {
        Vector3 rot = selectedPlot.plotBuildingGO.transform.eulerAngles;
        rot.y -= ROTATION_STEP;
        selectedPlot.plotBuildingGO.transform.eulerAngles = rot;
    }

    public void OnRotateRight()
    {
        Vector3 rot = selectedPlot.plotBuildingGO.transform.eulerAngles;
        rot.y += ROTATION_STEP;
        selectedPlot.plotBuildingGO.transform.eulerAngles = rot;
    }

    public void OnCancel()
    {
        // OnCancelBuild refunds the building's discounted cost rather than its coinRefund, then
        // empties the plot and shows it again.
        selectedPlot.OnCancelBuild();
        player.SetBuilding(false);
        CloseWindow();
    }

    public void OnFinish()
    {
        TownCenter.Instance.OnFinishBuilt(selectedPlot);
        CloseWindow();
    }

    public void CloseWindow()
    {
        // Cleared first, so the OnDisable that closing runs does not call OnFinish a second time.
        isEnabled = false;
        WindowManager.Instance.Close(gameObject);
        gameObject.SetActive(false);
    }

    void OnEnable()
    {
        isEnabled = true;
    }

    void OnDisable()
    {
        if (isEnabled)
            OnFinish();
        isEnabled = false;
    }
}
