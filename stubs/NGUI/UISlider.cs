// Stand-in for NGUI's UISlider and EventDelegate: a 0..1 value that calls its onChange delegates when it
// changes.
using System.Collections.Generic;
using UnityEngine;

public class UISlider : MonoBehaviour {
    // Filled by scripts at run time, so a clone starts with an empty list.
    [System.NonSerialized] public List<EventDelegate> onChange = new List<EventDelegate>();
    float current = 1f;

    public float value {
        get { return current; }
        set {
            float v = Mathf.Clamp(value, 0f, 1f);
            if (v == current) return;
            current = v;
            foreach (EventDelegate d in onChange.ToArray()) d.Execute();
        }
    }
}

public class EventDelegate {
    public delegate void Callback();

    Callback callback;

    EventDelegate(Callback callback) {
        this.callback = callback;
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback) {
        EventDelegate d = new EventDelegate(callback);
        list.Add(d);
        return d;
    }

    // A callback on a destroyed script is skipped.
    internal void Execute() {
        Object target = callback.Target as Object;
        if (callback.Target is Object && target == null) return;
        callback();
    }
}
