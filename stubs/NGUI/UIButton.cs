// Stand-in for NGUI's UIButton: isEnabled, which also switches the collider on its object.
using UnityEngine;

public class UIButton : MonoBehaviour {
    bool on = true;

    public bool isEnabled {
        get { return on; }
        set {
            on = value;
            Collider c = collider;
            if (c != null) c.enabled = value;
        }
    }
}
