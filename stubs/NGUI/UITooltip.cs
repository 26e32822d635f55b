// Stand-in for NGUI's UITooltip: holds the text that is shown; null (or empty) hides it. The tooltip object
// in the scene, if any, shows it in its label.
using UnityEngine;

public class UITooltip : MonoBehaviour {
    public static string shownText;
    public UILabel text;

    static UITooltip instance;

    void Awake() {
        instance = this;
    }

    public static void ShowText(string tooltipText) {
        shownText = string.IsNullOrEmpty(tooltipText) ? null : tooltipText;
        if (instance != null && instance.text != null) {
            instance.text.text = shownText ?? "";
            instance.text.gameObject.SetActive(shownText != null);
        }
    }
}
