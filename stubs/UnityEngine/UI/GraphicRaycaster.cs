// Stand-in for UnityEngine.UI's GraphicRaycaster on a screen-space overlay canvas: a result for each
// active, enabled raycast target under the canvas whose rect holds the screen point.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : UIBehaviour
    {
        public void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            foreach (Graphic graphic in GetComponentsInChildren<Graphic>())
            {
                RectTransform rt = graphic.rectTransform;
                if (!graphic.raycastTarget || !graphic.IsActive() || rt == null)
                {
                    continue;
                }
                Vector2 p = eventData.position;
                Vector3 local = rt.InverseTransformPoint(new Vector3(p.x, p.y, rt.position.z));
                Rect r = rt.rect;
                if (local.x >= r.x && local.x <= r.x + r.width && local.y >= r.y && local.y <= r.y + r.height)
                {
                    resultAppendList.Add(new RaycastResult());
                }
            }
        }
    }
}
