// Stand-in for UnityEngine's Input (plain C#, no device, no touches): state that the host or a test sets with the
// Set... methods. Down and Up states last for the next frame only.
namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] s_mouse = new bool[3];
        static readonly bool[] s_mouseDown = new bool[3];
        static readonly bool[] s_mouseUp = new bool[3];
        static readonly Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }

        public static bool GetMouseButton(int button)
        {
            return s_mouse[button];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return s_mouseDown[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return s_mouseUp[button];
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        public static void SetMouseButton(int button, bool pressed)
        {
            if (s_mouse[button] == pressed)
                return;
            s_mouse[button] = pressed;
            if (pressed)
                s_mouseDown[button] = true;
            else
                s_mouseUp[button] = true;
        }

        public static void SetMouseScroll(float delta)
        {
            mouseScrollDelta = new Vector2(0, delta);
        }

        // After each frame: Down and Up end, and so does a wheel turn.
        internal static void EndFrame()
        {
            mouseScrollDelta = Vector2.zero;
            for (int i = 0; i < 3; i++)
            {
                s_mouseDown[i] = false;
                s_mouseUp[i] = false;
            }
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++)
                s_mouse[i] = false;
            mousePosition = Vector3.zero;
        }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public Vector2 position { get; }
        public Vector2 deltaPosition { get; }
        public TouchPhase phase { get; }
    }
}
