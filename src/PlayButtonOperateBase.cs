/*
 * Lets the player drag a gear out of a button. Beginning a drag spawns a preview of _gearType on
 * the current layer, dragging moves it under the first touch and tints it by whether it touches
 * other gears, and ending the drag either places a real wheel with its axis or discards it. Camera
 * dragging and auto-rotation are paused for the drag and restored at the end.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

public class PlayButtonOperateBase : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    GameObject _mineObj;
    public GearData.GearType _gearType;
    bool _collision = false;
    private const int ErrorMat = 2;
    private const int NormalMat = 3;

    /// <summary>
    /// Shared by every button; set only once a preview exists, so OnDrag and OnEndDrag ignore drags
    /// refused by the wheel limit.
    /// </summary>
    public static bool _draging = false;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // When the limit is hit, the returned message is shown as a tip and no preview is made.
        StructUtils.Tuple<bool, string> tuple = PlayTaskData.Instance.IsWheelCountLimitInValid(_gearType);
        if (tuple._item1)
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, tuple._item2);
        }
        else
        {
            _mineObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Demo/" + _gearType.ToString(), false));
            _mineObj.transform.localScale = Vector3.one;
            GearHelpManager.Instance.CameraOperateBase.DragEnable = false;
            _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
            DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);
            _draging = true;
            _collision = false;
            GearHelpManager.Instance.PageBase.DragWheelMode();
            // Once the camera's drag transition ends, the state switches to OperateGear and the
            // preview is placed once; eventData is not read, so null is passed.
            GearHelpManager.Instance.CameraOperateBase.OnDragGear(() =>
            {
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                OnDrag(null);
            });
            GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (_draging)
        {
            // Preview follows touch 0 at the z of the current layer, its rotation reset each time.
            Vector3 v = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(InputUtils.GetTouchPosition(0), -1);
            v.z = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.position.z;
            _mineObj.transform.position = v;
            _mineObj.transform.localRotation = Quaternion.identity;

            v.z++;
            // Any contact with other gears marks the drop invalid and shows material 2 instead of
            // 3.
            List<GameObject> gos = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj, Vector3.forward, ErrorMat);
            if (gos.Count > 0)
            {
                _collision = true;
                GearMatUse.SetMatByObj(_mineObj.transform, ErrorMat);
            }
            else
            {
                _collision = false;
                GearMatUse.SetMatByObj(_mineObj.transform, NormalMat);
            }
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (_draging)
        {
            // Position and rotation are read before the preview is destroyed.
            Vector3 pos = _mineObj.transform.position;
            Quaternion rot = _mineObj.transform.rotation;
            GameObject.Destroy(_mineObj);
            GearHelpManager.Instance.CameraOperateBase.DragEnable = true;
            // Only a drop without contact creates a wheel; its axis goes at the same x and y with
            // z 0 under the column parent, then both are linked and the new wheel is selected.
            if (!_collision)
            {
                GearData.GearWheelData data = new GearData.GearWheelData();
                data._gearPos = pos;
                data._gearRot = rot;
                data._gearType = _gearType;
                data._layer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
                GameObject current = GearHelpManager.Instance.GearDataBase.AddGearWheel(data);
                current.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);

                GearData.GearAxisData axisData = null;
                axisData = new GearData.GearAxisData();
                axisData._axisPos = pos;
                axisData._axisPos.z = 0;
                axisData._axisRot = Quaternion.identity;
                GameObject axis = GearHelpManager.Instance.GearDataBase.AddGearAxis(axisData);
                axis.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetColumnParent().transform);
                Vector3 v = axis.transform.localPosition;
                v.z = 0;
                axis.transform.localPosition = v;

                GearHelpManager.Instance.GearDataBase.AddGearToAxis(data, axisData);
                GearHelpManager.Instance.GearOperateBase.SetNewSelectObj(current);
                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();
            }
            // Runs for every drop, placed or not: camera drag back on, state OperateGear, delete
            // area told the pointer left, auto-rotation resumed if it should run, special mode
            // cancelled.
            GearHelpManager.Instance.CameraOperateBase.EndDragGear(() =>
            {
                GearHelpManager.Instance.CameraOperateBase.DragEnable = true;
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            });
            _draging = false;
            if (GearDelArea.Instance != null)
                GearDelArea.Instance.OnPointerExit(null);

            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true, false, false);
            GearHelpManager.Instance.PageBase.CancelEspecialMode();
        }
    }
}
