// Stand-in for the Unity engine (UnityEngine): LayerMask, with Unity's built-in layer names and the project's own layers at fixed indices. Written from the project's callers.
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        int m_Mask;

        // Index = layer number. 0..5 are Unity's built-in layers; 8.. are the project's layers (their
        // numbers come from the project's tag manager, which is not in the repository: these are fixed here).
        static readonly string[] names = new string[32];

        static LayerMask()
        {
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
            names[8] = "UI_3D";
            names[9] = "BatterView Ignore";
            names[10] = "GlobalProjectorLayer";
        }

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        /// <summary>The layer number of a name, or -1 when no layer has that name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layerName == null) return -1;
            return Array.IndexOf(names, layerName);
        }

    }
}
