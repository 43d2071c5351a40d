// Stand-in for Unity's asset import: reads the plain JSON prefab (.prefab.json) and settings asset (.asset.json)
// files under Resources/ into GameObject trees and ScriptableObjects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// These files name an object inside the prefab by its path from the root (empty for the root
    /// itself) and any other asset by "res:" plus its Resources path, unlike Unity's own asset
    /// files, which refer to objects by file and local IDs.
    /// </summary>
    internal static class AssetFile
    {
        static readonly JsonDocumentOptions s_options = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };
        static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();

        // {"name","active","layer","tag","components":[{"type","fields"}],"children":[...]}; fields are set once the
        // whole tree exists, so that paths inside the prefab resolve.
        public static GameObject LoadPrefab(string json, string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, s_options))
            {
                List<KeyValuePair<object, JsonElement>> pending = new List<KeyValuePair<object, JsonElement>>();
                GameObject root = Build(doc.RootElement, null, pending, name);
                foreach (KeyValuePair<object, JsonElement> p in pending)
                    SetFields(p.Key, p.Value, root);
                return root;
            }
        }

        public static ScriptableObject LoadAsset(string json, Type type, string name)
        {
            using (JsonDocument doc = JsonDocument.Parse(json, s_options))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(type);
                asset.name = name;
                SetFields(asset, doc.RootElement, null);
                return asset;
            }
        }

        static GameObject Build(JsonElement e, Transform parent, List<KeyValuePair<object, JsonElement>> pending, string name)
        {
            JsonElement v;
            GameObject go = GameObject.CreateAsset(e.TryGetProperty("name", out v) ? v.GetString() : name);
            if (parent != null)
                go.transform.SetParent(parent, false);
            if (e.TryGetProperty("layer", out v))
                go.layer = v.GetInt32();
            if (e.TryGetProperty("tag", out v))
                go.tag = v.GetString();
            if (e.TryGetProperty("components", out v))
            {
                foreach (JsonElement c in v.EnumerateArray())
                {
                    Component component = go.AddComponent(FindType(c.GetProperty("type").GetString()));
                    JsonElement fields;
                    if (c.TryGetProperty("fields", out fields))
                        pending.Add(new KeyValuePair<object, JsonElement>(component, fields));
                }
            }
            if (e.TryGetProperty("children", out v))
            {
                foreach (JsonElement child in v.EnumerateArray())
                    Build(child, go.transform, pending, "GameObject");
            }
            if (e.TryGetProperty("active", out v) && !v.GetBoolean())
                go.SetActive(false);
            return go;
        }

        // A component type by name: UnityEngine, UnityEngine.UI, the global namespace, then any namespace.
        static Type FindType(string name)
        {
            Type found;
            if (s_types.TryGetValue(name, out found))
                return found;
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (string full in new[] { "UnityEngine." + name, "UnityEngine.UI." + name, name })
            {
                foreach (Assembly a in assemblies)
                    found = found ?? a.GetType(full);
            }
            // Any namespace: only assemblies built against this one can hold a component.
            string self = typeof(Component).Assembly.GetName().Name;
            foreach (Assembly a in assemblies)
            {
                if (found != null || (a != typeof(Component).Assembly && !Array.Exists(a.GetReferencedAssemblies(), n => n.Name == self)))
                    continue;
                found = Array.Find(a.GetTypes(), t => t.Name == name && typeof(Component).IsAssignableFrom(t));
            }
            if (found == null)
                throw new InvalidDataException("Prefab names an unknown component type: " + name);
            return s_types[name] = found;
        }

        static void SetFields(object target, JsonElement fields, GameObject root)
        {
            foreach (JsonProperty p in fields.EnumerateObject())
            {
                MemberInfo member = FindMember(target.GetType(), p.Name);
                FieldInfo field = member as FieldInfo;
                if (field != null)
                    field.SetValue(target, Value(p.Value, field.FieldType, root));
                else
                    ((PropertyInfo)member).SetValue(target, Value(p.Value, ((PropertyInfo)member).PropertyType, root));
            }
        }

        // A public field or a private [SerializeField] one; else a public writable property (the engine's own components).
        static MemberInfo FindMember(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (f != null && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                    return f;
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.CanWrite)
                    return p;
            }
            throw new InvalidDataException(type.Name + " has no serialized field " + name);
        }

        static object Value(JsonElement v, Type type, GameObject root)
        {
            if (v.ValueKind == JsonValueKind.Null)
                return null;
            if (type == typeof(string))
                return v.GetString();
            if (type == typeof(bool))
                return v.GetBoolean();
            if (type.IsEnum)
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString()) : Enum.ToObject(type, v.GetInt64());
            if (type.IsPrimitive)
                return Convert.ChangeType(v.GetDouble(), type);
            if (typeof(Object).IsAssignableFrom(type))
            {
                string path = v.GetString();
                if (path.StartsWith("res:"))
                    return Resources.Load(path.Substring(4), type);
                Transform t = path.Length == 0 ? root.transform : root.transform.Find(path);
                // A path that finds nothing makes the whole load fail here, where Unity would
                // leave a missing reference as null.
                if (t == null)
                    throw new InvalidDataException("Prefab " + root.name + " has no object at " + path);
                return type == typeof(GameObject) ? (object)t.gameObject : t.GetComponent(type);
            }
            if (type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                foreach (JsonElement item in v.EnumerateArray())
                    list.Add(Value(item, element, root));
                if (!type.IsArray)
                    return list;
                Array array = Array.CreateInstance(element, list.Count);
                list.CopyTo(array, 0);
                return array;
            }
            if (v.ValueKind == JsonValueKind.Array)
            {
                // Vectors, colours, quaternions, rects: the constructor that takes that many floats.
                List<object> args = new List<object>();
                foreach (JsonElement item in v.EnumerateArray())
                    args.Add(item.GetSingle());
                return Activator.CreateInstance(type, args.ToArray());
            }
            // Any class or struct is filled here, whereas Unity's serializer fills only custom
            // types marked [Serializable].
            object plain = Activator.CreateInstance(type, true);
            SetFields(plain, v, root);
            return plain;
        }
    }
}
