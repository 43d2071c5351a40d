/*
 * Lets the player drag a motor out of the prop bar and drop it onto a gear axis or an empty spot.
 * At drag start the gesture is classified either as a prop drag or as a scroll, which is forwarded
 * to the prop-bar scroll view; that choice holds for the rest of the gesture. BeginDrag spawns a
 * preview, pauses rotation and turns off camera dragging. Drag moves the preview under the finger,
 * snaps it to a gear axis found there and runs the placement checks, leaving the verdict in
 * _localization and a message in reason. EndDrag destroys the preview and, when placement is
 * allowed, stores the motor and its axis, saves, logs an undo record and restores rotation and
 * camera state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Miroza.UI;

//关卡机械-电机按钮
public class GearMotorBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    /// <summary>
    /// The numeric values are passed on as the layer index for parenting and hit tests, so they are
    /// more than labels.
    /// </summary>
    public enum MotorType
    {
        //左入口
        FirstEmpty = 3,
        //右入口
        ThirdEmpty = 5,
    }

    //机械对象类型
    public GearObjType _gearObjType;

    //类型
    public MotorType _motorType;

    //实例化出来的对象
    private GameObject _mineObj;

    //可放置
    private bool _localization = false;

    //我身上的齿轮
    private GameObject _relaColumn;

    //原因
    string reason = string.Empty;

    #region implemented abstract members of PropBtnBase

    public void OnBeginDrag(PointerEventData eventData)
    {
        // IsDragAble judges the initial pointer delta, and the result stays in _dragType for
        // OnDrag and OnEndDrag.
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
            BeginDrag();
        }
        else
        {
            _dragType = OperateType.DragScroll;
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                Drag();
                break;
            case OperateType.DragScroll:
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnDrag(eventData);
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                EndDrag();
                break;
            case OperateType.DragScroll:
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData);
                break;
        }
    }

    #endregion

    private void BeginDrag()
    {
        _mineObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;

        //禁止摄像机拖动
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);

        //摄像机父节点
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent((int)_motorType).transform);
        //不再使用的引用
        GameObject.DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);

        //去除路径上的AI
        GearHelpManager.Instance.PageBase.DragWheelMode();

        if (GearHelpManager.Instance._autoDragGear)
        {
            // With auto drag on, the camera callback switches to OperateGear and calls OnDrag with
            // null, which the DragProp path never reads.
            GearHelpManager.Instance.CameraOperateBase.OnDragGear(() => 
            {
                GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                OnDrag(null);
            });
        }

        //暂停旋转
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
        //得到每层对象列表
        GearHelpManager.Instance.GearOperateBase.TransAllLayer();

        // Resets the verdict, so a drag that never gets a valid hit counts as unplaceable at
        // EndDrag.
        _localization = false;
        _relaColumn = null;

        //正在拖拽
        _draging = true;
    }

    //改变材质
    private void ChgLocalization()
    {
        // Material variant 3 marks a placeable preview and 2 a blocked one.
        int type = _localization ? 3 : 2;
        GearMatUse.SetMatByObj(_mineObj.transform, type);
    }

    private void Drag()
    {
        if (_draging)
        {
            // Lifts the touch point by a fraction of the screen height so the preview is not
            // hidden under the finger: with a 1080-pixel screen and DragOffsetUp 0.1 it sits 108
            // pixels higher.
            Vector2 touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);
            // A NaN x marks a missed raycast; the frame is then skipped, leaving the preview, its
            // material and _localization as they were.
            Vector3 wordPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(touchPos, (int)_motorType);

            //射线检测不到
            if (float.IsNaN(wordPos.x)) return;

            _mineObj.transform.position = wordPos;
            _mineObj.transform.localRotation = Quaternion.identity;

            //我搜索到的上方齿轮
            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touchPos);
            //有齿轮，直接将它放齿轮对齐
            if (_relaColumn != null)
            {
                // Snaps to the found gear by copying its local position.
                _mineObj.transform.localPosition = _relaColumn.transform.localPosition;
            }

            //返回周围物体
            List<GameObject> relaList = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj,
                GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, (int)_motorType);
            //如果碰撞到不可放置的物体
            if (relaList.Count > 0)
            {
                // Any contact with another object blocks placement outright, and the remaining
                // checks are skipped.
                _localization = false;
                reason = LocalizationConfig.Instance.GetStringById(10071);
            }
            else
            {
                // Each later check runs only while placement is still allowed, and each failing
                // check overwrites reason.
                _localization = !GearModuleManager.IsGearThroughChain(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, true);
                if (!_localization)
                {
                    reason = LocalizationConfig.Instance.GetStringById(10071);
                }

                //可放置
                if (_localization && _relaColumn == null)
                {
                    // Only a motor that would create a new axis is tested for that axis crossing a
                    // chain.
                    _localization = !GearModuleManager.IsNewAxisThroughChain(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                    if (!_localization)
                    {
                        reason = LocalizationConfig.Instance.GetStringById(10081);
                    }
                }

                //可添加
                if (_localization)
                {
                    //防止重复绑定已有转轴
                    bool rep = GearModuleManager.IsGearThroughOtherAxis(_mineObj, _relaColumn, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                    bool rep2 = GearModuleManager.IsNewAxisThroughOtherGear(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                    // A gear crossing another axis always blocks; a new axis crossing another gear
                    // blocks only when no existing axis was found.
                    _localization = !(rep || (_relaColumn == null && rep2));

                    if (rep)
                    {
                        reason = LocalizationConfig.Instance.GetStringById(10071);
                    }

                    if (rep2)
                    {
                        reason = LocalizationConfig.Instance.GetStringById(10043);
                    }
                }
            }

            //改变材质
            ChgLocalization();
        }
    }

    private void EndDrag()
    {
        if (_draging)
        {
            // Position and rotation are read before the preview is destroyed. They serve as the
            // motor's placement and, for a new axis, as the axis position.
            Vector3 pos = _mineObj.transform.localPosition;
            Quaternion rot = _mineObj.transform.localRotation;

            //删除拖动对象
            GameObject.Destroy(_mineObj);

            //允许摄像机拖动
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);

            //删除区域
            if (!GearDelArea._delete && _localization)
            {
                //特殊对象.与现存逻辑不一样
                GearData.GearSpecialObjData _gearSpecialObj = new GearData.GearSpecialObjData();
                _gearSpecialObj._gearPos = pos;
                _gearSpecialObj._gearRot = rot;
                _gearSpecialObj._objType = GearObjType.GearMotor;
                //motor层级和2589不一样，margin：20
                _gearSpecialObj._layer = (int)_motorType;
                GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(_gearSpecialObj);

                //转轴对象
                GearData.GearAxisData _gearAxisData = null;
                if (_relaColumn == null)
                {
                    // Without a found gear, a new axis is created at the motor position with
                    // identity rotation; otherwise the motor joins the axis found for that gear.
                    _gearAxisData = new GearData.GearAxisData();
                    _gearAxisData._axisPos = pos;
                    _gearAxisData._axisRot = Quaternion.identity;
                    GearHelpManager.Instance.GearDataBase.AddGearAxis(_gearAxisData);
                }
                else
                {
                    _gearAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                }
                GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(_gearSpecialObj, _gearAxisData);

                //存
                if (PlaySelectLevelNode._saveEnabled)
                {
                    // Saving is skipped when the level disables it, but the undo record below is
                    // added either way.
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                //操作记录
                GearData.OperateRecord operateRecord = new GearData.OperateRecord();
                operateRecord._isAdd = true;
                operateRecord._wheelIndex = -1;
                operateRecord._relaAxisId = -1;
                operateRecord._specialDic = new Dictionary<int, GearData.GearSpecialObjData>();
                // The undo record holds the motor and its axis, keyed by the indices found for
                // their _relaObj and _relaAxisGo; the wheel index and axis id stay -1.
                operateRecord._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(_gearSpecialObj._relaObj), _gearSpecialObj);
                operateRecord._axisDic = new Dictionary<int, GearData.GearAxisData>();
                operateRecord._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_gearAxisData._relaAxisGo), _gearAxisData);
                GearHelpManager.Instance.AddOperateRecord(operateRecord);

                //创建声效
                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), false, false);
                if (!PlaySelectLevelNode.CurrentLevel.Equals(Level.Free))
                {
                    // Outside the Free level, a second "Machine" sound is started as well.
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);
                }
            }

            //显示当前相机视角下有东西的层级
            GearHelpManager.Instance.GearOperateBase.SelectLayer(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex());

            //没碰到
            if (!GearDelArea._delete && !_localization)
            {
                // Shown only for a failed drop outside the delete area, with the message from the
                // last failing check.
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, reason);
            }

            if (GearHelpManager.Instance._autoDragGear)
            {
                GearHelpManager.Instance.CameraOperateBase.EndDragGear(() => 
                {
                    // Once the camera finishes, the callback turns camera drag on again and
                    // returns to OperateGear.
                    GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
                    GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                });
            }

            //结束拖动
            _draging = false;

            // Clears the delete area's hover state in case the preview was dropped over it.
            if (GearDelArea.Instance != null) GearDelArea.Instance.OnPointerExit(null);

            //重新旋转
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                // Rotation paused in BeginDrag resumes only when auto-rotation should be running.
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true, false, false);
            }

            //布色
            GearHelpManager.Instance.PageBase.CancelEspecialMode();
        }
    }
}
