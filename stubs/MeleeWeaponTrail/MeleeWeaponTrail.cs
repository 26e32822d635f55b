// Stand-in for the Melee Weapon Trail asset: no trail is drawn; Emit turns itself off emitTime seconds after
// it was last switched on.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour {
    public float emitTime;
    bool emit;
    [System.NonSerialized] float emitStart;

    public bool Emit {
        get { return emit; }
        set {
            emit = value;
            if (value) emitStart = Time.time;
        }
    }

    void Update() {
        if (emit && Time.time - emitStart >= emitTime) emit = false;
    }
}
