// Stand-in for UnityEngine.LayerMask: a bit mask of layers, over the project's fixed table of layer names.
namespace UnityEngine
{
    public struct LayerMask
    {
        /// <summary>
        /// Names come from this fixed table, unlike Unity, which reads them from the project's Tags
        /// and Layers settings.
        /// </summary>
        private static readonly string[] names = BuildNames();

        private int mask;

        public int value
        {
            get { return mask; }
            set { mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask result;
            result.mask = intVal;
            return result;
        }

        /// <summary>The layer index of that name, or -1.</summary>
        public static int NameToLayer(string layerName)
        {
            return layerName == null ? -1 : System.Array.IndexOf(names, layerName);
        }

        /// <summary>The name of that layer, or "" if it has none.</summary>
        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < names.Length && names[layer] != null ? names[layer] : string.Empty;
        }

        public static int GetMask(params string[] layerNames)
        {
            int result = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    result |= 1 << layer;
                }
            }
            return result;
        }

        private static string[] BuildNames()
        {
            string[] table = new string[32];
            table[0] = "Default";
            table[1] = "TransparentFX";
            table[2] = "Ignore Raycast";
            table[4] = "Water";
            table[5] = "UI";
            table[8] = "Environment";
            table[9] = "PlayerOne";
            table[10] = "PlayerTwo";
            table[11] = "PlayerOnePlatform";
            table[12] = "PlayerTwoPlatform";
            table[13] = "Neutral Platform";
            table[14] = "NeutralPlatform";
            table[15] = "MergeTarget";
            table[16] = "DuelColliderChain";
            table[17] = "JellySpriteReferencePoint";
            table[18] = "Shadow";
            table[19] = "PlayerOneColliderChain";
            table[20] = "PlayerTwoColliderChain";
            table[21] = "StandardColliderChain";
            return table;
        }
    }
}
