// Stand-in for UnityEngine's LayerMask: layer numbers by name, from the project's settings file
// Resources/Settings/TagsAndLayers.json beside the running assembly.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// It holds no mask value and has no GetMask or LayerToName, unlike Unity's LayerMask.
    /// </summary>
    public struct LayerMask
    {
        static Dictionary<string, int> s_layers;

        public static int NameToLayer(string layerName)
        {
            if (s_layers == null)
            {
                string file = Path.Combine(Resources.Root, "Settings", "TagsAndLayers.json");
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
                {
                    s_layers = new Dictionary<string, int>();
                    foreach (JsonProperty p in doc.RootElement.GetProperty("layers").EnumerateObject())
                        s_layers[p.Value.GetString()] = int.Parse(p.Name);
                }
            }
            int layer;
            return s_layers.TryGetValue(layerName, out layer) ? layer : -1;
        }
    }
}
