// Stand-in for NGUI's UITweener, TweenAlpha and TweenPosition: while enabled, a tween runs from `from` to `to`
// over `duration` seconds of real time (NGUI tweens ignore Time.timeScale; TutorialHelp plays them at scale 0).
using UnityEngine;

public class UITweener : MonoBehaviour {
    public float duration = 1f;
    [System.NonSerialized] float factor;             // 0 at `from`, 1 at `to`
    [System.NonSerialized] bool forward = true;
    [System.NonSerialized] float lastTime;

    public void Play() {
        Play(true);
    }

    public void Play(bool forward) {
        this.forward = forward;
        enabled = true;
    }

    // Back to the start of the way it last played (or plays): `from` forward, `to` in reverse.
    public void Reset() {
        factor = forward ? 0f : 1f;
        Apply(factor);
    }

    protected void OnEnable() {
        lastTime = Time.realtimeSinceStartup;
    }

    protected void Update() {
        float now = Time.realtimeSinceStartup;
        float step = duration > 0f ? (now - lastTime) / duration : 1f;
        lastTime = now;
        factor = Mathf.Clamp(factor + (forward ? step : -step), 0f, 1f);
        Apply(factor);
        if (factor == (forward ? 1f : 0f)) enabled = false;
    }

    protected virtual void Apply(float f) {
    }
}

public class TweenAlpha : UITweener {
    public float from = 0f;
    public float to = 1f;
    float shown = 1f;

    // Also the alpha of the UIWidget on this object, if there is one.
    public float alpha {
        get { return shown; }
        set {
            shown = value;
            UIWidget w = GetComponent<UIWidget>();
            if (w != null) w.color = new Color(w.color.r, w.color.g, w.color.b, value);
        }
    }

    protected override void Apply(float f) {
        alpha = Mathf.Lerp(from, to, f);
    }
}

public class TweenPosition : UITweener {
    public Vector3 from;
    public Vector3 to;

    protected override void Apply(float f) {
        transform.localPosition = Vector3.Lerp(from, to, f);
    }
}
