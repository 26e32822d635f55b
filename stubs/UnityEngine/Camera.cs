// Stand-in for UnityEngine's Camera and Screen (Unity 4 API): a perspective camera that turns screen points
// into rays, on a 1024 x 768 screen.
using System;

namespace UnityEngine {
    public static class Screen {
        public static int width { get { return 1024; } }
        public static int height { get { return 768; } }
        public static bool showCursor { get; set; } = true;
    }

    public sealed class Camera : Behaviour {
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public int cullingMask = -1;

        // The first live, enabled camera whose object is tagged MainCamera.
        public static Camera main {
            get {
                foreach (Camera c in Engine.Live<Camera>()) {
                    if (c.gameObject.tag == "MainCamera") {
                        return c;
                    }
                }
                return null;
            }
        }

        // From the camera's position through the screen point (pixels, origin bottom left); the
        // screen centre looks along forward.
        public Ray ScreenPointToRay(Vector3 position) {
            Quaternion rot = transform.rotation;
            float tanHalf = (float)Math.Tan(fieldOfView * 0.5f * Math.PI / 180.0);
            float aspect = (float)Screen.width / Screen.height;
            float sx = (position.x / Screen.width * 2f - 1f) * tanHalf * aspect;
            float sy = (position.y / Screen.height * 2f - 1f) * tanHalf;
            Vector3 dir = rot * Vector3.forward + rot * Vector3.right * sx + rot * Vector3.up * sy;
            return new Ray(transform.position, dir);
        }
    }
}
