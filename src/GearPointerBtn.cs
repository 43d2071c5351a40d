/*
 * Lets the player drag a second, minute or hour pointer from the button list onto an axis column
 * in the gear scene. The gesture either moves a preview or scrolls the list, decided on its first
 * move. BeginDrag spawns the GearPointer prefab showing the chosen hand, and Drag accepts a column
 * only if its axis has no pointer yet. EndDrag stores the pointer as a special object, links it to
 * that axis, optionally saves, and adds an operation record before restoring camera and rotation
 * state.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using Miroza.UI;

public class GearPointerBtn : PropBtnBase,
    IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public GearObjType _gearObjType;
    /// <summary>
    /// Also the child index shown in the prefab and the stored _extraInfo: Second 0, Minute 1, Hour
    /// 2.
    /// </summary>
    public PointerType _pointerType;
    public enum PointerType
    { Second, Minute, Hour }

    private GameObject _mineObj;
    /// <summary>
    /// Placeable flag; when true _relaColumn is always non-null, because Drag clears it whenever no
    /// column is found.
    /// </summary>
    private bool _localization;
    private GameObject _relaColumn;

    #region BeginDrag
    /// <summary>
    /// The first delta decides between moving the preview and scrolling the list, and _dragType
    /// keeps later events on that path.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
            BeginDrag();
        }
        else
        {
            _dragType = OperateType.DragScroll;
            PageManager.Instance.
                CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnBeginDrag(eventData);
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp: Drag(); break;
            case OperateType.DragScroll: PageManager.Instance.
                    CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnDrag(eventData); break;
        }
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp: EndDrag(); break;
            case OperateType.DragScroll: PageManager.Instance.
                    CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData); break;
        }
    }
    public void BeginDrag()
    {
        // The prefab name comes from the _gearObjType enum value, and the preview always lives on
        // layer 1.
        _mineObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent(1).transform);
        // Only the child at the pointer type's index under "Obj" stays visible, e.g. Hour shows
        // child 2.
        GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), (int)_pointerType);
        GearHelpManager.Instance.PageBase.DragWheelMode();

        if (GearHelpManager.Instance._autoDragGear)
        {
            // OnDrag(null) reaches Drag, which ignores the event data, because _dragType is
            // already DragProp here.
            GearHelpManager.Instance.CameraOperateBase.OnDragGear(() =>
            {
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                OnDrag(null);
            });
        }

        _draging = true;
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
    }

    private void ChgLocalization()
    {
        int mat = _localization ? 3 : 2;
        GearMatUse.SetMatByObj(_mineObj.transform, mat);
    }

    public void Drag()
    {
        if (_draging)
        {
            // Lifts the sample point above the finger by DragOffsetUp times the screen height.
            Vector2 touchPos = InputUtils.GetTouchPosition()
                + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);

            Vector3 worldPos = GearHelpManager.Instance.
                CameraOperateBase.GetWorldPosByTouch(touchPos, 1);

            // Returns before _localization changes, so the result of the previous move stays in
            // effect.
            if (float.IsNaN(worldPos.x))
            {
                return;
            }

            _mineObj.transform.position = worldPos;
            _mineObj.transform.localRotation = Quaternion.identity;

            _localization = true;
            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touchPos);
            // An axis holds at most one pointer: if any special object on it is a GearPointer, the
            // spot is invalid and the preview is not snapped.
            if (_relaColumn != null)
            {
                GearData.GearAxisData rAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                for (int i = 0; i < rAxis._relaSpecialList.Count; i++)
                {
                    if (GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(rAxis._relaSpecialList[i])._objType == GearObjType.GearPointer)
                    {
                        _localization = false;
                        break;
                    }
                }
                if (_localization)
                    _mineObj.transform.localPosition = _relaColumn.transform.localPosition;
            }
            else
            {
                _localization = false;
            }

            ChgLocalization();
        }
    }

    public void EndDrag()
    {
        if (_draging)
        {
            // Pose is read before Destroy so the stored data matches the last preview.
            Vector3 pos = _mineObj.transform.localPosition;
            Quaternion rot = _mineObj.transform.localRotation; ;

            GameObject.Destroy(_mineObj);
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);

            // Commits only when the release is outside the delete area and the last Drag found a
            // free column.
            if (!GearDelArea._delete && _localization)
            {
                GearData.GearSpecialObjData specialData = new GearData.GearSpecialObjData();

                specialData._gearPos = pos;
                specialData._gearRot = rot;
                specialData._objType = GearObjType.GearPointer;
                // Same fixed layer as the preview, and _extraInfo keeps which hand it is.
                specialData._layer = 1;
                specialData._extraInfo = (int)_pointerType;
                GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(specialData);

                // _relaColumn is non-null here because _localization is true.
                GearData.GearAxisData rAxis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(specialData, rAxis);

                if (PlaySelectLevelNode._saveEnabled)
                {
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                // Marks an addition with no wheel, tied to the axis index and to the new special
                // object keyed by its data base index; the index is looked up after the object has
                // been added and linked.
                GearData.OperateRecord record = new GearData.OperateRecord();
                record._isAdd = true;
                record._wheelIndex = -1;
                record._relaAxisId = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                record._specialDic = new System.Collections.Generic.Dictionary<int, GearData.GearSpecialObjData>();
                record._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(specialData._relaObj), specialData);
                GearHelpManager.Instance.AddOperateRecord(record);

                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"));
            }

            // Teardown runs whether or not a pointer was placed, reversing BeginDrag's camera,
            // mode and rotation changes.
            if (GearHelpManager.Instance._autoDragGear)
            {
                GearHelpManager.Instance.CameraOperateBase.EndDragGear(() =>
                {
                    GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
                    GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                });
            }

            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }

            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true);
            }

            GearHelpManager.Instance.PageBase.CancelEspecialMode();
        }
    }



    #endregion
}
