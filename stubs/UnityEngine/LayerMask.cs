// Stand-in for Unity's LayerMask (UnityEngine): a bit mask of layers and the fixed table of layer names.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Maps layer names to mask bits through a fixed table of twenty names, where Unity reads the
    /// names from the project's layer settings.
    /// </summary>
    public struct LayerMask
    {
        // Unity's built-in layers plus the game's own (Game.cs), from 8 up.
        private static readonly string[] s_names = {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Clickable", "Touchable", "Obstacle", "Door", "Character", "Cover", "Breakable", "Ground",
            "Sound", "Bridge", "No Pathing", "No Clicking",
        };

        private int m_Mask;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) { return mask.m_Mask; }

        public static implicit operator LayerMask(int mask) { return new LayerMask { m_Mask = mask }; }

        public static int NameToLayer(string layerName)
        {
            return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
        }

        public static string LayerToName(int layer)
        {
            return layer >= 0 && layer < s_names.Length ? s_names[layer] : "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames) {
                int layer = NameToLayer(name);
                if (layer >= 0) {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
