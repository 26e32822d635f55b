// Stand-in for iTween's iTweenEvent: Play and Stop only switch a `playing` flag (no tween is animated).
using UnityEngine;

public class iTweenEvent : MonoBehaviour {
    [System.NonSerialized] public bool playing;

    public void Play() {
        playing = true;
    }

    public void Stop() {
        playing = false;
    }
}
