// Stand-in for UnityEngine.LayerMask (engine): a layer bit mask, plus the fixed layer name table.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // Layers known by name: Unity's built-ins and the ones the game names.
        static readonly string[] names = new string[32];
        static LayerMask()
        {
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            names[8] = "Player"; names[9] = "Enemy"; names[10] = "IgnoreNavigation";
        }

        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask m) => m.m_Mask;
        public static implicit operator LayerMask(int i) => new LayerMask { m_Mask = i };

        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);
    }
}
