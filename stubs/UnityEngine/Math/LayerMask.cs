// Stand-in for Unity: LayerMask (layer bit mask; layer names come from a settable table, as the project's tag manager).
using System;

namespace UnityEngine
{
    public struct LayerMask
    {
        // The project's layer table (index = layer number). Unity's built-in layers; the host may set the rest.
        public static readonly string[] layerNames = new string[32];
        static LayerMask()
        {
            layerNames[0] = "Default"; layerNames[1] = "TransparentFX"; layerNames[2] = "Ignore Raycast";
            layerNames[4] = "Water"; layerNames[5] = "UI";
        }

        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(layerNames, layerName);
    }
}
