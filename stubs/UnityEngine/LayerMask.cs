// Stand-in for the Unity engine, written for this project: LayerMask.NameToLayer with the project's fixed layer table.
namespace UnityEngine
{
    public struct LayerMask
    {
        private static readonly string[] layers =
        {
            "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
            "HUD", "ZoomLayer", "InvisibleLayer"
        };

        // -1 for an unknown name, as in Unity.
        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < layers.Length; i++)
            {
                if (layers[i] != null && layers[i] == layerName) return i;
            }
            return -1;
        }
    }
}
