// Stand-in for NGUI's UITooltip: holds the text that is shown; null (or empty) hides it.
using UnityEngine;

public class UITooltip : MonoBehaviour {
    public static string shownText;

    public static void ShowText(string tooltipText) {
        shownText = string.IsNullOrEmpty(tooltipText) ? null : tooltipText;
    }
}
