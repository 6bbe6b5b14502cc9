// Stand-in for UnityEngine.LayerMask (Unity 4): a 32-bit layer mask, and the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The layer table (Unity keeps it in the project's TagManager, which is not available here).
        // 0-5 are Unity's built-in layers; 8 and up are the named layers the game's scripts look up
        // with NameToLayer, numbered in the order they were found in src/.
        private static readonly string[] s_LayerNames = BuildLayerNames();

        private static string[] BuildLayerNames()
        {
            string[] names = new string[32];
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "Item";
            names[9] = "InvinciblePlayer";
            names[10] = "PlayerCollider";
            names[11] = "WheelMeshCollider";
            names[12] = "PlayerGround";
            names[13] = "InvincibleHelper";
            names[14] = "PlayerObstacle";
            names[15] = "NoPassObstacle";
            names[16] = "TriggerEvent";
            names[17] = "AoE";
            names[18] = "HUDPopup";
            return names;
        }

        private int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask)
        {
            return mask.m_Mask;
        }

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (layerName == null)
            {
                return -1;
            }
            return Array.IndexOf(s_LayerNames, layerName);
        }

        // Empty string when the layer has no name.

    }
}
