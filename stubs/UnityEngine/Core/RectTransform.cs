// Stand-in for UnityEngine's RectTransform (plain C#, no layout pass): anchors, pivot and size; rect from them.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { _anchorMin = value; }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { _anchorMax = value; }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { _sizeDelta = value; }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { _pivot = value; }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = _sizeDelta + Vector2.Scale(ParentSize, _anchorMax - _anchorMin);
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        Vector2 ParentSize
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                return p == null ? Vector2.zero : p.rect.size;
            }
        }

        // The point in the parent's space that anchoredPosition is measured from.
        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                if (p == null)
                    return Vector2.zero;
                Rect r = p.rect;
                Vector2 a = new Vector2(Mathf.Lerp(_anchorMin.x, _anchorMax.x, _pivot.x), Mathf.Lerp(_anchorMin.y, _anchorMax.y, _pivot.y));
                return new Vector2(r.x + a.x * r.width, r.y + a.y * r.height);
            }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 reference = AnchorReference;
                return new Vector2(_localPosition.x - reference.x, _localPosition.y - reference.y);
            }
            set
            {
                Vector2 reference = AnchorReference;
                _localPosition = new Vector3(value.x + reference.x, value.y + reference.y, _localPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, _localPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                _localPosition.z = value.z;
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(_sizeDelta, _pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                _sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                _sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, _pivot);
            }
        }

    }
}
