// Stand-in for UnityEngine's GameObject (plain C#): components, activation, tags, layers and finding by name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        // Every live object of the scene; prefab assets (CreateAsset) are not in it.
        internal static readonly List<GameObject> s_sceneObjects = new List<GameObject>();

        internal readonly List<Component> _components = new List<Component>();
        internal bool _isAsset;
        internal bool _dontDestroyOnLoad;
        bool _activeSelf = true;
        Transform _transform;
        string _tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type t in components)
                AddComponent(t);
        }

        GameObject(string name, bool isAsset)
        {
            this.name = name;
            _isAsset = isAsset;
            _transform = new Transform();
            _transform._gameObject = this;
            _components.Add(_transform);
            if (!isAsset)
                s_sceneObjects.Add(this);
        }

        // A GameObject outside the scene (a prefab asset): no lifecycle, not found by Find or FindObjectOfType.
        internal static GameObject CreateAsset(string name)
        {
            return new GameObject(name, true);
        }

        // Moves an object built outside the scene (Instantiate's copy) into the scene, running no message.
        internal void EnterScene()
        {
            _isAsset = false;
            s_sceneObjects.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return _transform; }
        }

        /// <summary>
        /// Any int is kept in this stub; Unity only accepts layers 0 to 31.
        /// </summary>
        public int layer { get; set; }

        /// <summary>
        /// Any string is stored and compared in this stub, while Unity rejects a tag not defined in
        /// its tag list, both on set and in CompareTag.
        /// </summary>
        public string tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public bool CompareTag(string tag)
        {
            return _tag == tag;
        }

        public bool activeSelf
        {
            get { return _activeSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform p = _transform._parent;
                return _activeSelf && (p == null || p._gameObject.activeInHierarchy);
            }
        }

        // True when lifecycle messages run for this object: in the scene, alive and active in the hierarchy.
        internal bool IsLive
        {
            get { return !_isAsset && !_destroyed && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            bool was = IsLive;
            _activeSelf = value;
            bool now = IsLive;
            if (was != now)
                Lifecycle.Activation(this, now);
        }

        // Stand-in-only: replace the plain Transform by a RectTransform, keeping the hierarchy.
        internal void SetTransform(Transform t)
        {
            _transform = t;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
                return _transform;
            if (componentType == typeof(RectTransform))
            {
                if (!(_transform is RectTransform))
                    _transform.ReplaceWith(new RectTransform());
                return _transform;
            }
            foreach (RequireComponent r in componentType.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(r.m_Type0) == null)
                    AddComponent(r.m_Type0);
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c._gameObject = this;
            _components.Add(c);
            if (IsLive)
                Lifecycle.Added(c);
            return c;
        }

        // Adds a component made elsewhere (Instantiate) without running messages.
        internal void AttachSilent(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (type.IsInstanceOfType(c) && !c._destroyed)
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            Collect(typeof(T), false, true, list);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            Collect(type, true, includeInactive, list);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            Collect(typeof(T), true, includeInactive, list);
            return list.ToArray();
        }

        // Depth-first, this object first and always, as in Unity; inactive children only when includeInactive.
        void Collect<T>(Type type, bool children, bool includeInactive, List<T> list, bool self = true)
        {
            if (!self && !includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                    list.Add((T)(object)c);
            }
            if (!children)
                return;
            foreach (Transform child in _transform._children)
                child._gameObject.Collect(type, true, includeInactive, list, false);
        }

        // As with SendMessageOptions.DontRequireReceiver: no receiver is no error.
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is MonoBehaviour && !c._destroyed)
                    Lifecycle.Send(c, methodName, value);
            }
        }

        public static GameObject Find(string name)
        {
            bool fromRoot = name.StartsWith("/");
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in s_sceneObjects)
            {
                if (go._destroyed || !go.activeInHierarchy || go.name != parts[parts.Length - 1])
                    continue;
                Transform t = go._transform;
                int i = parts.Length - 2;
                for (; i >= 0; i--)
                {
                    t = t._parent;
                    if (t == null || t.name != parts[i])
                        break;
                }
                if (i < 0 && (!fromRoot || t._parent == null))
                    return go;
            }
            return null;
        }
    }
}
