/*
 * Sends this entry's transform to UpgradeWindow's OnSelectUpgrade on click, caching the window
 * statically.
 */
using UnityEngine;

public class UpgradeListSelection : MonoBehaviour
{
    private static GameObject mainWin = null;

    void OnClick()
    {
        if (mainWin == null)
            mainWin = GameObject.Find("UpgradeWindow");
        mainWin.SendMessage("OnSelectUpgrade", transform);
    }
}
