// Stand-in for UnityEngine's Object (plain C#): name, identity, destruction, Instantiate and finding objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_nextId;
        internal readonly int _instanceId = ++s_nextId;
        internal bool _destroyed;
        string _name = "";

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetNameInternal()
        {
            return _name;
        }

        internal virtual void SetNameInternal(string value)
        {
            _name = value;
        }

        // Removes by reference: == treats every destroyed object as equal to null.
        internal static void RemoveRef<T>(List<T> list, T item) where T : Object
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0)
                list.RemoveAt(i);
        }

        public override int GetHashCode()
        {
            return _instanceId;
        }

        public override bool Equals(object other)
        {
            if (other != null && !(other is Object))
                return false;
            return this == (Object)other;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = ReferenceEquals(x, null) || x._destroyed;
            bool yNull = ReferenceEquals(y, null) || y._destroyed;
            if (xNull || yNull)
                return xNull && yNull;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !ReferenceEquals(exists, null) && !exists._destroyed;
        }

        public static Object Instantiate(Object original)
        {
            return ObjectCloner.Clone(original, null, false, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Transform parent)
        {
            return ObjectCloner.Clone(original, parent, true, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return ObjectCloner.Clone(original, null, false, true, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Instantiate((Object)original);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Instantiate((Object)original, parent);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Instantiate((Object)original, position, rotation);
        }

        // At the end of the frame.
        public static void Destroy(Object obj)
        {
            if (!obj)
                return;
            Player.QueueDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            Player.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (target is Component)
                go = ((Component)target).gameObject;
            if (go == null)
                return;
            // A child marks its root here, while Unity only logs a warning for an object that is
            // not a root.
            go.transform.root.gameObject._dontDestroyOnLoad = true;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in FindAll(typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }

        public static Object FindObjectOfType(Type type)
        {
            List<Object> all = FindAll(type);
            return all.Count > 0 ? all[0] : null;
        }

        // Active objects only.
        static List<Object> FindAll(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (GameObject go in GameObject.s_sceneObjects)
            {
                if (go._destroyed || !go.activeInHierarchy)
                    continue;
                if (type.IsInstanceOfType(go))
                    found.Add(go);
                foreach (Component c in go._components)
                {
                    if (!c._destroyed && type.IsInstanceOfType(c))
                        found.Add(c);
                }
            }
            return found;
        }
    }
}
