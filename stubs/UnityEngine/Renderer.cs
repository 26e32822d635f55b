// Stand-in for UnityEngine's Renderer, SkinnedMeshRenderer, Material and Shader (Unity 4 API): nothing is
// drawn; renderers hold materials, which hold a colour and a shader.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Renderer : Component {
        public bool enabled = true;
        Material[] mats = new Material[0];
        [NonSerialized] List<Material> own = new List<Material>();

        /// <summary>
        /// Enabled and active is enough here; in Unity a camera must also see the renderer.
        /// </summary>
        public bool isVisible {
            get { return enabled && gameObject.activeInHierarchy; }
        }

        // Reading gives this renderer its own copy of the material (made once), as Unity does.
        public Material material {
            get {
                if (mats.Length == 0) {
                    return null;
                }
                Own(0);
                return mats[0];
            }
            set {
                if (mats.Length == 0) {
                    mats = new Material[1];
                }
                mats[0] = value;
            }
        }

        public Material[] materials {
            get {
                for (int i = 0; i < mats.Length; i++) {
                    Own(i);
                }
                return (Material[])mats.Clone();
            }
            set { mats = value != null ? (Material[])value.Clone() : new Material[0]; }
        }

        void Own(int i) {
            Material m = mats[i];
            if (own == null) {
                own = new List<Material>();
            }
            if (m != null && !own.Contains(m)) {
                m = m.Copy();
                own.Add(m);
                mats[i] = m;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer {
    }

    public class Material : Object {
        public Color color = Color.white;
        public Shader shader;

        public Material(string name) {
            this.name = name;
            shader = Shader.Find("Diffuse");
        }

        public Material(Shader shader) {
            name = shader.name;
            this.shader = shader;
        }

        public void SetColor(string propertyName, Color color) {
            // Only _Color is stored; Unity keeps every property that is set.
            if (propertyName == "_Color") {
                this.color = color;
            }
        }

        internal Material Copy() {
            Material m = new Material(name + " (Instance)");
            m.color = color;
            m.shader = shader;
            return m;
        }
    }

    public sealed class Shader : Object {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        Shader(string name) {
            this.name = name;
        }

        // One Shader per name.
        public static Shader Find(string name) {
            Shader s;
            // An unknown name gets a new shader here, where Unity returns null.
            if (!found.TryGetValue(name, out s)) {
                s = new Shader(name);
                found[name] = s;
            }
            return s;
        }
    }
}
