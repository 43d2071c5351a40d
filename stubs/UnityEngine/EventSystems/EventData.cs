// Stand-in for UnityEngine.EventSystems' BaseEventData, PointerEventData and RaycastResult:
// plain data that the host or a test fills before calling a handler.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }
    }

    public struct RaycastResult
    {
    }
}
