using UnityEngine;

/// <summary>
/// One input for touch and mouse: with no touch on the screen the mouse stands for touch 0 (its
/// button index is the touch index).
/// </summary>
public static class InputUtils
{
    private static int _mouseFrame = -1;
    private static Vector2 _mousePosition;
    private static Vector2 _mouseDelta;

    public static bool OnPressed(int index = 0)
    {
        if (Input.touchCount == 0)
        {
            return Input.GetMouseButtonDown(index);
        }
        return IsTouchIn(index, TouchPhase.Began, TouchPhase.Began);
    }

    public static bool OnHeld(int index = 0)
    {
        if (Input.touchCount == 0)
        {
            return Input.GetMouseButton(index);
        }
        return IsTouchIn(index, TouchPhase.Moved, TouchPhase.Stationary);
    }

    public static bool OnReleased(int index = 0)
    {
        if (Input.touchCount == 0)
        {
            return Input.GetMouseButtonUp(index);
        }
        return IsTouchIn(index, TouchPhase.Ended, TouchPhase.Canceled);
    }

    public static Vector2 GetTouchPosition(int index = 0)
    {
        if (Input.touchCount == 0)
        {
            return Input.mousePosition;
        }
        return Input.GetTouch(index).position;
    }

    /// <summary>
    /// For the mouse: how far it moved since the last frame, or zero when it was not read then.
    /// </summary>
    public static Vector2 GetTouchDeltaPosition(int index = 0)
    {
        if (Input.touchCount > 0)
        {
            return Input.GetTouch(index).deltaPosition;
        }
        if (_mouseFrame != Time.frameCount)
        {
            Vector2 position = Input.mousePosition;
            _mouseDelta = _mouseFrame == Time.frameCount - 1 ? position - _mousePosition : Vector2.zero;
            _mousePosition = position;
            _mouseFrame = Time.frameCount;
        }
        return _mouseDelta;
    }

    private static bool IsTouchIn(int index, TouchPhase phase, TouchPhase otherPhase)
    {
        return index < Input.touchCount && (Input.GetTouch(index).phase == phase || Input.GetTouch(index).phase == otherPhase);
    }
}
