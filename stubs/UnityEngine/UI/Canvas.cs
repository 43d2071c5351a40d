// Stand-in for UnityEngine's Canvas and CanvasGroup (no rendering): components that the UI hangs under.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
