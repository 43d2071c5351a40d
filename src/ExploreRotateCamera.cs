/*
 * A hold-to-rotate button for the explore camera. While the pointer is held down, Update calls the
 * horizontal or vertical camera method with dir once per frame. Camera dragging is turned off on
 * press and back on at release through GearHelpManager.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ExploreRotateCamera : MonoBehaviour, IPointerDownHandler,IPointerUpHandler
{
    public enum OperateType
    {
        Horizontal,
        Vertical
    }
    public OperateType _type;
    /// <summary>
    /// Passed unchanged to the camera call on every frame the button is held.
    /// </summary>
    public int dir;

    bool _isPrss = false;

    public void OnPointerDown(PointerEventData data)
    {
        _isPrss = true;

        // Passes the inverse of the press flag, so dragging is off while the button is held.
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(!_isPrss);
    }

    public void OnPointerUp(PointerEventData data)
    {
        _isPrss = false;

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(!_isPrss);
    }

    void Update()
    {
        if (_isPrss)
        {
            switch (_type)
            {
                case OperateType.Horizontal:
                    ExploreCameraControl.Instance.HorizontalCamera(dir);
                    break;
                case OperateType.Vertical:
                    ExploreCameraControl.Instance.VerticalCamera(dir);
                    break;
            }
        }
    }
}
