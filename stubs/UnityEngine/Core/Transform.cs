// Stand-in for UnityEngine's Transform (plain C#, no rendering): hierarchy and local/world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition = Vector3.zero;
        internal Quaternion _localRotation = Quaternion.identity;
        internal Vector3 _localScale = Vector3.one;

        internal Transform()
        {
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t._parent != null)
                    t = t._parent;
                return t;
            }
        }

        public int childCount
        {
            get { return _children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _children[index];
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < _children.Count; i++)
                yield return _children[i];
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                Transform found = null;
                foreach (Transform c in t._children)
                {
                    if (c.name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                    return null;
                t = found;
            }
            return t;
        }

        // Unity's older name for Find.
        public Transform FindChild(string n)
        {
            return Find(n);
        }

        List<Transform> Siblings
        {
            get
            {
                if (_parent != null)
                    return _parent._children;
                List<Transform> roots = new List<Transform>();
                foreach (GameObject go in GameObject.s_sceneObjects)
                {
                    if (go.transform._parent == null && !go._destroyed)
                        roots.Add(go.transform);
                }
                return roots;
            }
        }

        public int GetSiblingIndex()
        {
            return Siblings.FindIndex(x => ReferenceEquals(x, this));
        }

        public void SetSiblingIndex(int index)
        {
            // A root Transform keeps its place in this stub, unlike Unity, which reorders the
            // scene's root objects.
            if (_parent == null)
                return;
            List<Transform> list = _parent._children;
            RemoveRef(list, this);
            list.Insert(Mathf.Clamp(index, 0, list.Count), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _parent))
                return;
            for (Transform t = parent; t != null; t = t._parent)
            {
                if (t == this)
                {
                    Debug.LogError("Cannot parent a Transform to itself or its child.");
                    return;
                }
            }
            GameObject go = _gameObject;
            bool wasLive = go.IsLive;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (_parent != null)
                RemoveRef(_parent._children, this);
            _parent = parent;
            if (parent != null)
                parent._children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
                _localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool nowLive = go.IsLive;
            if (wasLive != nowLive)
                Lifecycle.Activation(go, nowLive);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        // Swaps this Transform for another (RectTransform) on the same GameObject, keeping place and hierarchy.
        internal void ReplaceWith(Transform t)
        {
            GameObject go = _gameObject;
            t._gameObject = go;
            t._localPosition = _localPosition;
            t._localRotation = _localRotation;
            t._localScale = _localScale;
            t._parent = _parent;
            if (_parent != null)
                _parent._children[_parent._children.FindIndex(x => ReferenceEquals(x, this))] = t;
            foreach (Transform c in _children)
            {
                c._parent = t;
                t._children.Add(c);
            }
            _children.Clear();
            _parent = null;
            go._components[go._components.FindIndex(x => ReferenceEquals(x, this))] = t;
            go.SetTransform(t);
            _destroyed = true;
        }

        public Vector3 localPosition
        {
            get { return _localPosition; }
            set { _localPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _localRotation; }
            set { _localRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _localScale; }
            set { _localScale = value; }
        }

        public Vector3 position
        {
            get { return _parent == null ? _localPosition : _parent.TransformPoint(_localPosition); }
            set { _localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
            set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            // This is the component-wise product of the local scales and ignores the parents'
            // rotations. Unity derives lossyScale from the world matrix, so the two differ under a
            // rotated parent that is not scaled evenly.
            get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 localEulerAngles
        {
            get { return _localRotation.eulerAngles; }
            set { _localRotation = Quaternion.Euler(value); }
        }

        public Vector3 right
        {
            get { return rotation * Vector3.right; }
        }

        public Vector3 up
        {
            get { return rotation * Vector3.up; }
        }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 v = _localPosition + _localRotation * Vector3.Scale(_localScale, p);
            return _parent == null ? v : _parent.TransformPoint(v);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = _parent == null ? p : _parent.InverseTransformPoint(p);
            return InverseScale(Quaternion.Inverse(_localRotation) * (v - _localPosition), _localScale);
        }

        public Vector3 TransformDirection(Vector3 direction)
        {
            return rotation * direction;
        }

        static Vector3 InverseScale(Vector3 v, Vector3 s)
        {
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        // Only Space.Self exists: the move is along this transform's own axes.
        public void Translate(Vector3 translation, Space relativeTo)
        {
            position += TransformDirection(translation);
        }

        public void Rotate(Vector3 eulers)
        {
            _localRotation = _localRotation * Quaternion.Euler(eulers.x, eulers.y, eulers.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle)
        {
            Rotate(new Vector3(xAngle, yAngle, zAngle));
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void LookAt(Transform target)
        {
            LookAt(target.position, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition)
        {
            LookAt(worldPosition, Vector3.up);
        }

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 dir = worldPosition - position;
            if (dir != Vector3.zero)
                rotation = Quaternion.LookRotation(dir, worldUp);
        }
    }
}
