// Stand-in for UnityEngine.UI's CanvasScaler: holds the reference resolution (Unity's default 800 x 600).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }
}
