// Stand-in for UnityEngine's Resources: loads the plain files under Resources/ beside the running assembly
// (text, settings assets, prefabs); art is a blank placeholder named after the path.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

        internal static string Root
        {
            get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
        }

        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = systemTypeInstance.FullName + ":" + path;
            Object cached;
            if (s_cache.TryGetValue(key, out cached) && cached)
                return cached;
            Object loaded = LoadNew(path, systemTypeInstance);
            if (loaded)
                s_cache[key] = loaded;
            return loaded;
        }

        static Object LoadNew(string path, Type type)
        {
            string file = Path.Combine(Root, path);
            string name = Path.GetFileName(path);
            if (type == typeof(TextAsset))
            {
                foreach (string ext in new[] { ".json", ".txt" })
                {
                    if (File.Exists(file + ext))
                        return new TextAsset(File.ReadAllText(file + ext)) { name = name };
                }
                return null;
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                string asset = file + ".asset.json";
                return File.Exists(asset) ? AssetFile.LoadAsset(File.ReadAllText(asset), type, name) : null;
            }
            if (typeof(Component).IsAssignableFrom(type))
                return Load<GameObject>(path).GetComponent(type);
            // A missing file still gives an object here: an empty GameObject, or below a blank
            // placeholder of any other type. Unity's Resources.Load returns null for a path with
            // no asset.
            if (type == typeof(GameObject))
            {
                string prefab = file + ".prefab.json";
                return File.Exists(prefab) ? AssetFile.LoadPrefab(File.ReadAllText(prefab), name) : GameObject.CreateAsset(name);
            }
            Object art = (Object)Activator.CreateInstance(type, true);
            art.name = name;
            return art;
        }
    }
}
