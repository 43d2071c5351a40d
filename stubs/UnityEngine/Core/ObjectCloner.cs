// Part of the stand-in for UnityEngine's Object.Instantiate (plain C#): deep-copies a GameObject tree and its
// components' fields; references inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool hasParent, bool placed, Vector3 position, Quaternion rotation)
        {
            if (ReferenceEquals(original, null) || original._destroyed)
                throw new ArgumentException("Instantiate: the original is null or destroyed.");
            GameObject go = original as GameObject;
            if (original is Component)
                go = ((Component)original).gameObject;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            if (go == null)
            {
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                CopyFields(original, copy, typeof(Object), map);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            GameObject root = CopyTree(go, map);
            root.name = go.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component)
                    CopyFields(pair.Key, pair.Value, pair.Key is Transform ? typeof(Transform) : typeof(Component), map);
            }
            bool intoAsset = parent != null && parent.gameObject._isAsset;
            foreach (KeyValuePair<object, object> pair in map)
            {
                GameObject copy = pair.Value as GameObject;
                if (copy != null && !intoAsset)
                    copy.EnterScene();
            }

            Transform t = root.transform;
            Transform source = go.transform;
            if (placed)
            {
                t.SetParent(null, false);
                t.position = position;
                t.rotation = rotation;
            }
            else if (hasParent)
            {
                t.SetParent(parent, false);
            }
            else
            {
                t.SetParent(null, false);
                t.position = source.position;
                t.rotation = source.rotation;
            }
            if (root.IsLive)
                Lifecycle.Activation(root, true);
            return (Object)map[original];
        }

        // Copies the objects and their components (blank), recording each original's copy.
        static GameObject CopyTree(GameObject go, Dictionary<object, object> map)
        {
            GameObject copy = GameObject.CreateAsset(go.name);
            map[go] = copy;
            copy.layer = go.layer;
            copy.tag = go.tag;
            if (!go.activeSelf)
                copy.SetActive(false);
            foreach (Component c in go._components)
            {
                if (c._destroyed)
                    continue;
                Component cc;
                if (c is Transform)
                {
                    if (c is RectTransform)
                        copy.AddComponent(typeof(RectTransform));
                    cc = copy.transform;
                }
                else
                {
                    cc = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.AttachSilent(cc);
                }
                map[c] = cc;
            }
            foreach (Transform child in go.transform._children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform._parent = copy.transform;
                copy.transform._children.Add(childCopy.transform);
            }
            return copy;
        }

        // Copies the fields declared below the engine's base type, mapping references.
        static void CopyFields(object from, object to, Type stop, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && t != stop && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(MonoBehaviour) || t == typeof(Behaviour))
                    break;
                // Every instance field of each class below the engine base is copied, private and
                // [NonSerialized] ones included, whereas Unity's Instantiate copies only the
                // fields its serializer keeps.
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly && f.FieldType.IsClass && !typeof(Object).IsAssignableFrom(f.FieldType))
                        continue;
                    object value;
                    if (TryCopyValue(f.GetValue(from), map, out value))
                        f.SetValue(to, value);
                }
            }
            if (stop == typeof(Transform))
            {
                Transform a = (Transform)from;
                Transform b = (Transform)to;
                b._localPosition = a._localPosition;
                b._localRotation = a._localRotation;
                b._localScale = a._localScale;
            }
            else if (from is Behaviour)
            {
                ((Behaviour)to).enabled = ((Behaviour)from).enabled;
            }
        }

        // A value for the copy; false keeps the copy's own value (delegates, dictionaries and other runtime state).
        static bool TryCopyValue(object value, Dictionary<object, object> map, out object result)
        {
            result = value;
            // A null field stays null in the copy, whereas Unity's serializer gives a null field
            // of a [Serializable] class a new instance.
            if (value == null)
                return true;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType)
                return true;
            if (value is Object)
            {
                object mapped;
                if (map.TryGetValue(value, out mapped))
                    result = mapped;
                return true;
            }
            object done;
            // An object reached twice within one Clone becomes one shared copy, whereas Unity,
            // without [SerializeReference], gives each reference its own copy.
            if (map.TryGetValue(value, out done))
            {
                result = done;
                return true;
            }
            if (value is Array)
            {
                Array a = (Array)value;
                if (a.Rank != 1)
                    return false;
                Array copy = Array.CreateInstance(type.GetElementType(), a.Length);
                map[value] = copy;
                for (int i = 0; i < a.Length; i++)
                {
                    object item;
                    copy.SetValue(TryCopyValue(a.GetValue(i), map, out item) ? item : a.GetValue(i), i);
                }
                result = copy;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                map[value] = list;
                foreach (object e in (IList)value)
                {
                    object item;
                    list.Add(TryCopyValue(e, map, out item) ? item : e);
                }
                result = list;
                return true;
            }
            // [Serializable] classes of the game are copied deeply, as Unity serializes them; System ones are not.
            bool serializable = type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate);
            if (serializable && type.Namespace != null && type.Namespace.StartsWith("System"))
                return false;
            if (serializable)
            {
                // The copy takes the value's runtime type, whereas Unity, without
                // [SerializeReference], rebuilds the field's declared type and drops the fields of
                // a subclass.
                object copy = type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
                map[value] = copy;
                CopyFields(value, copy, typeof(object), map);
                result = copy;
                return true;
            }
            return false;
        }
    }
}
