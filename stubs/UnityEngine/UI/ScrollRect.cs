// Stand-in for UnityEngine.UI's ScrollRect: a drag moves the content with the pointer along the
// enabled axes, as Unity's unrestricted movement does (no elasticity, inertia or clamping).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;

        public bool horizontal = true;

        public bool vertical = true;

        private Vector2 m_PointerStartLocalCursor;

        private Vector2 m_ContentStartPosition;

        private bool m_Dragging;

        private Vector2 LocalCursor(Vector2 screenPoint)
        {
            RectTransform viewRect = (RectTransform)transform;
            Vector3 local = viewRect.InverseTransformPoint(new Vector3(screenPoint.x, screenPoint.y, viewRect.position.z));
            return new Vector2(local.x, local.y);
        }

        /// <summary>
        /// Unity's ScrollRect ignores any button but the left one here and in OnDrag and OnEndDrag.
        /// This stub lets any pointer button start, move and end a drag.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (!IsActive())
            {
                return;
            }
            m_PointerStartLocalCursor = LocalCursor(eventData.position);
            m_ContentStartPosition = content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || !IsActive())
            {
                return;
            }
            Vector2 position = m_ContentStartPosition + (LocalCursor(eventData.position) - m_PointerStartLocalCursor);
            if (!horizontal)
            {
                position.x = content.anchoredPosition.x;
            }
            if (!vertical)
            {
                position.y = content.anchoredPosition.y;
            }
            content.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            m_Dragging = false;
        }
    }
}
