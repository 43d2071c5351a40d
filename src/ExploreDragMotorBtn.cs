/*
 * Lets the player drag a motor gear from a UI button into the gear scene, or passes the gesture on
 * to the gear scroll view when it is not a prop drag. OnBeginDrag picks the mode once, and OnDrag
 * and OnEndDrag follow it through _dragType. In prop mode BeginDragMotor spawns a preview gear,
 * and DragMotor moves it on each drag event and recomputes _localization and _relaColumn.
 * EndDragMotor destroys the preview; if the last check passed and the delete area is not flagged,
 * it writes the motor, its axis and an undo record to the gear database, then saves. Each of the
 * three event hooks is cleared after it fires, so it runs at most once.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using DG.Tweening;

public class ExploreDragMotorBtn : PropBtnBase,
        IDragHandler,
        IBeginDragHandler,
        IEndDragHandler,
        IPointerDownHandler,
        IPointerUpHandler
{
    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it is null while no button is alive.
    /// </summary>
    public static ExploreDragMotorBtn Instance = null;

    /// <summary>
    /// When a drag starts, the preview prefab is loaded from "Play/" followed by this value's name.
    /// </summary>
    public GearObjType      _gearObjType;
    /// <summary>
    /// Cast to int, this is the gear layer used for parenting, touch projection, the contact test
    /// and the saved data.
    /// </summary>
    public MotorType        _motorType;

    /// <summary>
    /// Preview gear created in BeginDragMotor and destroyed in EndDragMotor; the placement checks
    /// also use it as the moving gear.
    /// </summary>
    private GameObject      _mineObj;

    /// <summary>
    /// True when the last DragMotor check found the current spot valid; EndDragMotor places the
    /// motor only when it is true.
    /// </summary>
    private bool            _localization;

    /// <summary>
    /// The axis the preview snapped to in the last DragMotor, or null for open ground; EndDragMotor
    /// uses it to choose between reusing an axis and creating one.
    /// </summary>
    private GameObject      _relaColumn;
    
    // 拖动到外面
    public System.Action _dragOutEvent = null;
    // 放置成功
    public System.Action _putEvent = null;
    // 放置失败
    public System.Action _putFailEvent = null;

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }

    public void OnPointerDown(PointerEventData data)
    {
        // A press releases the camera's drag-other flag and blocks camera dragging so the touch
        // does not pan the view; OnPointerUp turns camera dragging back on.
        ExploreCameraControl.Instance.DragOther = false;

        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
    }

    public void OnPointerUp(PointerEventData data)
    {
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
    }

    #region 事件回调
    public void OnBeginDrag(PointerEventData eventData)
    {
        // The mode is fixed here for the whole gesture, using IsDragAble on the first movement
        // delta.
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
        }
        else
        {
            _dragType = OperateType.DragScroll;
        }

        // Tips：在拖动模式下，又拽出去了
        if (_dragOutEvent != null)
        {
            // A pending drag-out hook forces prop mode whatever the delta was.
            _dragType = OperateType.DragProp;
        }

        switch (_dragType)
        {
            case OperateType.DragProp:
                BeginDragMotor();
                break;
            case OperateType.DragScroll:
                Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._gearScrollView.OnBeginDrag(eventData);
                break;
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                DragMotor();
                break;
            case OperateType.DragScroll:
                Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._gearScrollView.OnDrag(eventData);
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                EndDragMotor();
                break;
            case OperateType.DragScroll:
                Miroza.UI.PageManager.Instance.CurrentPage.GetNode<ExploreOperateNode>()._gearScrollView.OnEndDrag(eventData);
                break;
        }
    }
    #endregion

    #region Logic
    // 切换颜色
    private void ChgLocalization()
    {
        // Material set 3 is applied when the spot is valid and 2 when it is not.
        int colorType = _localization ? 3 : 2;
        GearMatUse.SetMatByObj(_mineObj.transform, colorType);
    }

    // 开始拖动动力齿轮
    private void BeginDragMotor()
    {
        // Refuses to start once the motor count reaches the park's maximum; _draging then stays
        // false, so DragMotor and EndDragMotor ignore the rest of the gesture.
        if (ExploreDataBase.Instance.GetMotorCount() >= ParkConfig.Instance.GetCurrentMaxMotorCount())
        {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(30114));
            return;
        }

        _draging = true;
        _localization = false;
        _relaColumn = null;

        // Scale is set before and after SetParent because SetParent keeps world scale, which would
        // leave a local scale other than one under a scaled layer.
        _mineObj = Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetLayerParent((int)_motorType).transform);
        _mineObj.transform.localScale = Vector3.one;

        // DestroyImmediate removes the Radius child at once, so it is already gone when the first
        // placement check runs below.
        DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);

        GearHelpManager.Instance.PageBase.DragWheelMode();
        ExploreCameraControl.Instance.DragOther = true;
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);

        // Runs one drag step at once, so the preview jumps to the finger and gets its valid or
        // invalid colour before the first real drag event.
        OnDrag(null);

        // Auto-rotation stays paused until EndDragMotor calls PlayAutoRot.
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);

        GearHelpManager.Instance.GearOperateBase.TransAllLayer();

        // The drag-out hook fires once and is then cleared.
        if (_dragOutEvent != null)
        {
            _dragOutEvent.Invoke();
            _dragOutEvent = null;
        }

        ExploreCameraControl.Instance.CheckEdge(true);
    }

    // 拖动
    private void DragMotor()
    {
        if (_draging)
        {
            // The touch point is raised by a fraction of the screen height; for example, a factor
            // of 0.1 on a 1920-pixel screen lifts it 192 pixels, so the gear sits above the
            // finger.
            Vector2 mp = InputUtils.GetTouchPosition(0);
            // 使齿轮处于手指拖动位置偏上位置
            mp += new Vector2(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
            Vector3 pos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(mp, (int)_motorType);

            // 射线没有点击到目标物体时返回
            if (float.IsNaN(pos.x))
            {
                // A NaN from GetWorldPosByTouch means the ray missed, so the preview keeps its
                // last position and validity.
                return;
            }

            _mineObj.transform.position = pos;
            _mineObj.transform.localRotation =Quaternion.identity;

            // 获得对准的轴轮
            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, mp);

            // 默认对准最近轴
            if (_relaColumn != null)
            {
                // Snapping to the targeted axis overrides the touch position set above.
                _mineObj.transform.localPosition = _relaColumn.transform.localPosition;
            }

            // Tips:判断是否与其它齿轮接触 -- 齿轮是否允许摆放 ？轴上摆放 ： 空白区域摆放
            List<GameObject> contact = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj,
                GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, (int)_motorType);

            // Touching any other gear makes the spot invalid at once.
            if (contact.Count > 0)
            {
                _localization = false;
            }
            else
            {
                // With no contact, a gear that crosses another axis is invalid. Otherwise a
                // targeted axis makes it valid. On open ground it is invalid if its new axis would
                // cross another gear, and any spot still valid is then checked against the ground
                // edge.
                _localization = true;

                // 齿轮投影是否穿过其它轴
                bool thrRes = GearModuleManager.IsGearThroughOtherAxis(_mineObj, _relaColumn, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);

                // 放置轴是否穿过其它齿轮
                bool newAxisThr = GearModuleManager.IsNewAxisThroughOtherGear(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                // 齿轮投影合法  有对准的轴 ？（齿轮投影同合法）：（轴线穿方块 ？非法 ： 齿轮投影合法）
                _localization = thrRes ? false : _relaColumn != null ? true : newAxisThr ? false : true;

                if (_localization)
                {
                    // The gear's external radius, taken from its CylinderMeshGenerator type, is
                    // tested against the ground bounds at pos; overflowing makes the spot invalid.
                    float rad = GearModuleManager.GetExternalRadiusByGear(_mineObj.GetComponent<CylinderMeshGenerator>()._type);
                    _localization = !ExploreGroundManager.Instance.CheckOverFlow(pos, rad);
                }
            }

            ChgLocalization();
        }
    }

    // 拖动结束
    private void EndDragMotor()
    {
        if (_draging)
        {
            // The local transform is read before Destroy and becomes the saved position of the
            // motor and of any new axis.
            Vector3 pos = _mineObj.transform.localPosition;
            Quaternion rot = _mineObj.transform.localRotation;

            Destroy(_mineObj);

            // The put-fail hook fires only when no axis was targeted. It sets GearDelArea._delete,
            // which skips the placement below.
            if (_putFailEvent != null && _relaColumn == null)
            {
                _putFailEvent.Invoke();
                _putFailEvent = null;
                GearDelArea._delete = true;
            }

            if (!GearDelArea._delete)
            {
                if (_localization)
                {
                    // 变更状态下必须处于空白位置 需要建立齿轮轴
                    GearData.GearSpecialObjData specData = new GearData.GearSpecialObjData();
                    specData._gearPos = pos;
                    specData._gearRot = rot;
                    specData._objType = GearObjType.GearMotor;
                    specData._layer = (int)_motorType;

                    // The motor is stored as a special object on the layer given by _motorType.
                    GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(specData);

                    GearData.GearAxisData _mineAxisData = null;

                    // 是否有关联的轮轴
                    if (_relaColumn == null)
                    {
                        // On open ground, a new axis is created at the gear's position with
                        // identity rotation.
                        _mineAxisData = new GearData.GearAxisData();
                        _mineAxisData._axisPos = pos;
                        _mineAxisData._axisRot = Quaternion.identity;
                        GearHelpManager.Instance.GearDataBase.AddGearAxis(_mineAxisData);
                    }
                    else
                    {
                        // On an axis, the existing axis data is reused and the put hook fires
                        // once.
                        _mineAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);

                        // Tips: 拽到轴上 再次节省
                        if (_putEvent != null)
                        {
                            _putEvent.Invoke();
                            _putEvent = null;
                        }
                    }

                    // 关联创建
                    GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(specData, _mineAxisData);

                    // 加入操作记录 -- 逆向
                    GearData.OperateRecord opRecord = new GearData.OperateRecord();
                    // The undo record marks an addition, sets wheel index and related axis to -1,
                    // and keys the motor and the axis by their database indices; those indices are
                    // looked up after the adds above.
                    opRecord._isAdd = true;
                    opRecord._wheelIndex = -1;
                    opRecord._relaAxisId = -1;
                    opRecord._specialDic = new Dictionary<int, GearData.GearSpecialObjData>();
                    opRecord._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(specData._relaObj), specData);
                    opRecord._axisDic = new Dictionary<int, GearData.GearAxisData>();
                    opRecord._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_mineAxisData._relaAxisGo), _mineAxisData);

                    GearHelpManager.Instance.AddOperateRecord(opRecord);

                    // 选择对应层级
                    GearHelpManager.Instance.GearOperateBase.SelectLayer(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex());

                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"));
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);
                }
            }

            // The cleanup below runs whether or not a motor was placed.
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);

            // Resets the delete area as if the pointer had left it.
            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }

            // Resumes the auto-rotation paused in BeginDragMotor, then saves the gear data.
            GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true, false, false);
            GearHelpManager.Instance.GearDataBase.Save();

            // Gear info is refreshed only when no axis was targeted.
            if (_relaColumn == null)
            {
                ExplorePage.Instance._exploreInfoNode.RefreshAllGearInfo();
            }

            ExplorePage.Instance._exploreOperateNode.RefreshInfoUI();

            GearHelpManager.Instance.PageBase.CancelEspecialMode();
            ExploreCameraControl.Instance.CheckEdge(false);

            // Cleared last so the next gesture can start a new drag.
            _draging = false;
        }
    }
    #endregion

    /// <summary>
    /// The values are cast to int and used as layer indices, so changing one moves motors to a
    /// different layer.
    /// </summary>
    public enum MotorType
    {
        FirstEmpty = 3,         // 第一行最左
        ThirdEmpty = 5,         // 第二行最左
    }
}
