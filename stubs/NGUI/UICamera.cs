// Stand-in for NGUI's UICamera: the statics the game reads, and host calls that click or hover a UI object
// the way the mouse would (left button). A second click on the same object within a quarter second is a
// double click.
using UnityEngine;

public class UICamera : MonoBehaviour {
    public static GameObject hoveredObject;
    public static int currentTouchID = -1;
    static GameObject lastClicked;
    static float lastClickTime;

    // No text input exists in the stand-in, so no UI object ever holds the input focus.
    public static bool inputHasFocus { get { return false; } }

    // Host: OnPress(true), OnPress(false), OnClick to go, as a left click does, then OnDoubleClick if it is the
    // second click on go within a quarter second. Nothing when go is inactive or its UIButton is disabled.
    public static void Click(GameObject go) {
        if (go == null || !go.activeInHierarchy) return;
        UIButton button = go.GetComponent<UIButton>();
        if (button != null && !button.isEnabled) return;
        int touch = currentTouchID;
        currentTouchID = -1;
        go.transform.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        go.transform.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
        go.transform.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        bool isDouble = go == lastClicked && Time.realtimeSinceStartup < lastClickTime + 0.25f;
        if (isDouble) go.transform.SendMessage("OnDoubleClick", SendMessageOptions.DontRequireReceiver);
        lastClicked = isDouble ? null : go;
        lastClickTime = Time.realtimeSinceStartup;
        currentTouchID = touch;
    }

    // Host: the pointer moves onto go (null: off every object). The one hovered before hears OnTooltip(false)
    // first, so a shared tooltip ends up showing go's text.
    public static void Hover(GameObject go) {
        GameObject before = hoveredObject;
        hoveredObject = go;
        if (before == go) return;
        if (before != null) before.SendMessage("OnTooltip", false, SendMessageOptions.DontRequireReceiver);
        if (go != null) go.SendMessage("OnTooltip", true, SendMessageOptions.DontRequireReceiver);
    }
}
