// Stand-in for NGUI's NGUITools: adding, destroying and (de)activating UI objects, silent UI sounds, and the
// camera that draws a layer.
using UnityEngine;

public static class NGUITools {
    public static float soundVolume { get { return 1f; } }

    // There is no sound output; callers discard the result.
    public static AudioSource PlaySound(AudioClip clip) {
        return null;
    }

    // A clone of prefab under parent, on the parent's layer, at local zero with scale one.
    public static GameObject AddChild(GameObject parent, GameObject prefab) {
        GameObject go = Object.Instantiate(prefab) as GameObject;
        Transform t = go.transform;
        t.parent = parent.transform;
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        go.layer = parent.layer;
        return go;
    }

    // A GameObject leaves its parent at once, so a UITable repositioned in the same frame no longer counts it;
    // the destroy itself happens at the end of the frame.
    public static void Destroy(Object obj) {
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        if (obj != null) Object.Destroy(obj);
    }

    // Activating turns on go and every object under it; deactivating turns off go (its subtree goes with it)
    // and leaves the children's own state alone, so a later go.SetActive(true) shows them again.
    public static void SetActive(GameObject go, bool state) {
        if (go == null) return;
        go.SetActive(state);
        if (state) {
            foreach (Transform child in go.transform) SetActive(child.gameObject, true);
        }
    }

    // The first camera in the scene (enabled or not: MusicControl turns the UI camera off and on again) whose
    // culling mask includes the layer.
    public static Camera FindCameraForLayer(int layer) {
        int mask = 1 << layer;
        foreach (Object o in Resources.FindObjectsOfTypeAll(typeof(Camera))) {
            Camera c = o as Camera;
            if (c != null && c.gameObject.activeInHierarchy && (c.cullingMask & mask) != 0) return c;
        }
        return null;
    }
}
