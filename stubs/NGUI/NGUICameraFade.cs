// Stand-in for the game's NGUICameraFade: one static fade value (0 clear, 1 black) that moves toward its
// target at fadeSpeed per second of game time; it is brought up to date whenever it is read or changed.
using UnityEngine;

public class NGUICameraFade : MonoBehaviour {
    static float current;
    static float target;
    static float speed = 1f;
    static float lastTime;

    public static float fade {
        get { Advance(); return current; }
    }

    public static float fadeSpeed {
        get { return speed; }
        set { Advance(); speed = value; }
    }

    public static void SetFade(float alpha) {
        Advance();
        current = target = alpha;
    }

    public static void FadeIn() {
        Advance();
        target = 0f;
    }

    public static void FadeOut() {
        Advance();
        target = 1f;
    }

    static void Advance() {
        float now = Time.time;
        float step = Mathf.Max(now - lastTime, 0f) * speed;
        lastTime = now;
        if (current < target) current = Mathf.Min(current + step, target);
        else current = Mathf.Max(current - step, target);
    }
}
