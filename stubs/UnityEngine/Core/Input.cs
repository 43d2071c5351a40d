// Stand-in for UnityEngine's Input (plain C#, no device): state that the host or a test sets with the Set... methods.
// Down and Up states last for the next frame only.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        static readonly bool[] s_mouse = new bool[3];
        static readonly bool[] s_mouseDown = new bool[3];
        static readonly bool[] s_mouseUp = new bool[3];
        static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
        static Touch[] s_touches = new Touch[0];

        public static Vector3 mousePosition { get; private set; }
        public static Vector2 mouseScrollDelta { get; private set; }
        public static bool multiTouchEnabled { get; set; } = true;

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

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysDown.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return s_keysUp.Contains(key);
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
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

        public static void SetMouseScrollDelta(Vector2 delta)
        {
            mouseScrollDelta = delta;
        }

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed && s_keys.Add(key))
                s_keysDown.Add(key);
            else if (!pressed && s_keys.Remove(key))
                s_keysUp.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            s_touches = touches ?? new Touch[0];
        }

        // After each frame: Down and Up end, the scroll delta is spent.
        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                s_mouseDown[i] = false;
                s_mouseUp[i] = false;
            }
            s_keysDown.Clear();
            s_keysUp.Clear();
            mouseScrollDelta = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            for (int i = 0; i < 3; i++)
                s_mouse[i] = false;
            s_keys.Clear();
            s_touches = new Touch[0];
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
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode
    {
        None = 0
    }
}
