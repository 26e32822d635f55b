// Stand-in for UnityEngine's LayerMask (Unity 4 API): an int that converts both ways unchanged, and the
// layer names of the game's project settings.
namespace UnityEngine {
    public struct LayerMask {
        int mask;

        public static implicit operator int(LayerMask mask) {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal) {
            LayerMask m;
            m.mask = intVal;
            return m;
        }

        // The layer index of a name, -1 for a name the project does not define.
        public static int NameToLayer(string layerName) {
            switch (layerName) {
                case "Default": return 0;
                case "TransparentFX": return 1;
                case "Ignore Raycast": return 2;
                case "Water": return 4;
                case "Terrain": return 8;
                case "Agents": return 9;
                case "Ragdoll": return 10;
                case "PreviewCam": return 11;
                case "NGUI": return 12;
                default: return -1;
            }
        }

        public override string ToString() {
            return mask.ToString();
        }
    }
}
