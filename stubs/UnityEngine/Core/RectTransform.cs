// Stand-in for UnityEngine's RectTransform (plain C#, no layout pass): pivot and size, anchored at the parent's
// centre (Unity's default anchors); rect from them.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 _sizeDelta = new Vector2(100f, 100f);
        Vector2 _pivot = new Vector2(0.5f, 0.5f);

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
            get { return new Rect(-_pivot.x * _sizeDelta.x, -_pivot.y * _sizeDelta.y, _sizeDelta.x, _sizeDelta.y); }
        }

        // The point in the parent's space that anchoredPosition is measured from: the centre of its rect.
        Vector2 AnchorReference
        {
            get
            {
                RectTransform p = _parent as RectTransform;
                if (p == null)
                    return Vector2.zero;
                Rect r = p.rect;
                return new Vector2(r.x + 0.5f * r.width, r.y + 0.5f * r.height);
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
    }
}
