using System.Reflection;
using UnityEngine;

// What the editor does for a designer: objects in a hierarchy, inspector values, placeholder art.
public static class Kit {

    public static GameObject Obj(string name, GameObject parent = null, float x = 0, float y = 0, float z = 0) {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        go.transform.position = new Vector3(x, y, z);
        return go;
    }

    // An object on a named layer, with a tag.
    public static GameObject Obj(string name, GameObject parent, string tag, string layer) {
        GameObject go = Obj(name, parent);
        if (tag != null) go.tag = tag;
        if (layer != null) go.layer = LayerMask.NameToLayer(layer);
        return go;
    }

    // A flat ground on the Terrain layer, a tagged main camera looking down at the origin, and the listener.
    public static void Ground(float size, float cameraHeight) {
        GameObject ground = Obj("Ground", null, "Terrain", "Terrain");
        ground.transform.position = new Vector3(0, -0.5f, 0);
        Box(ground, size, 1, size);
        GameObject camera = Obj("Main Camera", null, "MainCamera", null);
        camera.transform.position = new Vector3(0, cameraHeight, -cameraHeight);
        camera.transform.LookAt(Vector3.zero);
        camera.AddComponent<Camera>();
        Obj("AudioListener");
    }

    // An inspector value of a private [SerializeField] field.
    public static void Set(object component, string field, object value) {
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    // Blank placeholder art and sound.
    public static AudioClip Clip(string name, float length = 1.0f) {
        return new AudioClip(name, length);
    }

    public static Renderer Art(GameObject go, string material = "blank") {
        Renderer r = go.AddComponent<Renderer>();
        r.material = new Material(material);
        return r;
    }

    public static BoxCollider Box(GameObject go, float x, float y, float z) {
        BoxCollider b = go.AddComponent<BoxCollider>();
        b.size = new Vector3(x, y, z);
        return b;
    }

    public static SphereCollider Sphere(GameObject go, float radius, bool trigger) {
        SphereCollider s = go.AddComponent<SphereCollider>();
        s.radius = radius;
        s.isTrigger = trigger;
        return s;
    }
}
