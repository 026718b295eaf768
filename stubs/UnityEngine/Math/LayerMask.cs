// A stand-in for the Unity engine's math module, written from this project's callers.
using System;

namespace UnityEngine
{
    /// A bit per layer. The layer names are the project's settings: the engine's own layers (0 to 5),
    /// the project's layers from 8 on (the numbers ProjectUtils holds), and each other name gets
    /// the first free layer when it is first asked for.
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] s_LayerNames = new string[32]
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Ground", "Environment", "Interactable", "Obstacle", "Player", "PlayerBlue", "PlayerRed", "PlayerPassThrough",
            "ForceZone", "AspireZone", "PowerUp", "PlayerBlueWall", "PlayerRedWall", "UI3D", "", "",
            "", "", "", "", "", "", "", ""
        };

        public int m_Mask;

        public int value
        {
            get { return m_Mask; }
            set { m_Mask = value; }
        }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask l_Mask;
            l_Mask.m_Mask = intVal;
            return l_Mask;
        }

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName))
            {
                return -1;
            }
            lock (s_LayerNames)
            {
                int l_Index = Array.IndexOf(s_LayerNames, layerName);
                if (l_Index >= 0)
                {
                    return l_Index;
                }
                for (int i = 8; i < 32; i++)
                {
                    if (s_LayerNames[i].Length == 0)
                    {
                        s_LayerNames[i] = layerName;
                        return i;
                    }
                }
                return -1;
            }
        }

        public static int GetMask(params string[] layerNames)
        {
            int l_Mask = 0;
            foreach (string l_Name in layerNames)
            {
                int l_Layer = NameToLayer(l_Name);
                if (l_Layer != -1)
                {
                    l_Mask |= 1 << l_Layer;
                }
            }
            return l_Mask;
        }
    }
}
