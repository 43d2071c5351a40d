/*
 * Turns a UI button into a drag source that places a new gear of type _gearType into the explore
 * scene, or passes the drag on to the gear scroll view when it is not a prop drag. BeginDrag
 * creates a moving gear and a shadow copy, Drag moves both under the touch and checks placement,
 * and EndDrag commits the shadow's pose as gear data, an axle if needed, mesh links and an operate
 * record. Alongside this, Update runs a focus state machine. Holding the gear over an existing
 * axle moves the camera onto it and lets the touch pick one of three layers. The static actions
 * are one-shot hooks that are cleared after they fire.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Pointer and drag callbacks, plus Update, all act on the same per-drag fields, so only one drag
/// per button instance is in flight at a time.
/// </summary>
public class ExploreDragGearBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Selects the prefab loaded from "Play/" plus this enum's name when a drag begins.
    /// </summary>
    public GearData.GearType _gearType;
    private GameObject _mineObj = null;
    private GameObject _mineShadow = null;
    /// <summary>
    /// True when the current shadow position passes both the area check and the mesh check. It
    /// picks the shadow material and decides whether EndDrag adds the gear.
    /// </summary>
    private bool _localization = false;
    /// <summary>
    /// Set when no axle lies under the touch, so EndDrag creates a new axle at the shadow position
    /// instead of attaching to _relaColumn.
    /// </summary>
    private bool _autoColumn = false;
    /// <summary>
    /// Filled by MatchGearWheel through ref and appended to the near-match list on a successful
    /// drop.
    /// </summary>
    private GameObject _nearMathch = null;
    private GameObject _relaColumn = null;

    /// <summary>
    /// One-shot hook: while set, any drag from this button counts as a prop drag, and BeginDrag
    /// invokes it once and then clears it.
    /// </summary>
    public static System.Action _dragOutEvent = null;

    /// <summary>
    /// Gears the placed gear should be linked to, replaced by every MatchGearWheel call and handed
    /// to AddNearGear on drop.
    /// </summary>
    private List<GameObject> _addNearMatchList = new List<GameObject>();
    private List<GameObject> _errorList = new List<GameObject>();

    /// <summary>
    /// Derived in BeginDrag from the look-at object's tilt and always lands in the range 0.2 to
    /// 0.4.
    /// </summary>
    private float _rotV3Time = 0f;

    /// <summary>
    /// One-shot hooks: _putEvent fires when a drop creates a new axle, and _putFailEvent fires when
    /// a drop fails or lands in the checked area.
    /// </summary>
    public static System.Action _putEvent = null;
    public static System.Action _putFailEvent = null;

    #region 对焦
    /// <summary>
    /// Focus flow: CheckHoldAxis waits for a hold over an axle, and Check tracks layer choice until
    /// a timer expires. CheckSucceed moves the camera onto the axle, and Recovery returns it.
    /// CheckFail waits for the touch to leave the axle.
    /// </summary>
    private enum FocusState
    {
        CheckHoldAxis,
        Idle,
        Check,
        CheckFail,
        CheckSucceed,
        Recovery
    }
    private ExploreDragGearBtn.FocusState _focusState;
    private Vector2 _relaColumnV2;
    private Vector3 _firstLayerWorldPos;
    private Vector3 _SecondLayerWorldPos;
    private Vector3 _thirdLayerWorldPos;
    /// <summary>
    /// Both timers are reset to zero on every SetFocusState call, so each state starts its own
    /// countdown.
    /// </summary>
    private float _checkHoldAxisTimer;
    private float _timer = 0;
    private Vector3 _cameraLastPos;
    /// <summary>
    /// Screen Y thresholds computed in InitFocusData. FocusAxis compares the touch Y against them
    /// to choose a layer.
    /// </summary>
    private float _firstLayerScreenY;
    private float _secondLayerScreenY;
    /// <summary>
    /// Layer value 2, 4 or 6 chosen during focus, or 0 when none was chosen. Child index is value /
    /// 2 - 1, so 2, 4 and 6 show children 0, 1 and 2.
    /// </summary>
    private int _currentLayer;
    #endregion

    /// <summary>
    /// Drives the focus state machine every frame, independently of drag events, so camera focus
    /// can progress while the finger is held still.
    /// </summary>
    private void Update()
    {
        CheckFocus();
    }

    /// <summary>
    /// Blocks camera dragging as soon as the button is pressed so the press cannot also pan the
    /// view. OnPointerUp re-enables it.
    /// </summary>
    public void OnPointerDown(PointerEventData data)
    {
        ExploreCameraControl.Instance.DragOther = false;
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
    }

    public void OnPointerUp(PointerEventData data)
    {
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
    }

    /// <summary>
    /// IsDragAble judges the first movement delta to choose between dragging a gear out and
    /// scrolling the list. Later OnDrag and OnEndDrag calls follow the same choice through
    /// _dragType.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (IsDragAble(eventData.delta))
        {
            _dragType = OperateType.DragProp;
        }
        else
        {
            _dragType = OperateType.DragScroll;
        }

        // A pending drag-out hook overrides the delta test, so the drag always pulls a gear.
        if (_dragOutEvent != null)
        {
            _dragType = OperateType.DragProp;
        }

        switch (_dragType)
        {
            case OperateType.DragProp:
                BeginDrag();
                break;
            case OperateType.DragScroll:
                ExplorePage.Instance._exploreOperateNode._gearScrollView.OnBeginDrag(eventData);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Drag takes no event data; gear position is read from InputUtils rather than from eventData.
    /// </summary>
    public void OnDrag(PointerEventData eventData)
    {
        switch (_dragType)
        {
            case OperateType.DragProp:
                Drag();
                break;
            case OperateType.DragScroll:
                ExplorePage.Instance._exploreOperateNode._gearScrollView.OnDrag(eventData);
                break;
            default:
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
                ExplorePage.Instance._exploreOperateNode._gearScrollView.OnEndDrag(eventData);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Material id 3 is used while the placement is valid and 2 otherwise; applied to the shadow
    /// only.
    /// </summary>
    private void ChgLocalization()
    {
        int type = _localization==true ? 3 : 2;
        GearMatUse.SetMatByObj(_mineShadow.transform, type);
    }

    /// <summary>
    /// Hides the error tip and resets the material of every remembered error gear, then empties the
    /// list. Null entries, such as gears already destroyed, are skipped.
    /// </summary>
    private void ClearErrorInfo()
    {
        GearHelpManager.Instance.GearInfoBase.HideErrorTip();
        foreach (var item in _errorList)
        {
            if (item != null)
            {
                // Gears on the camera's current layer get their normal material back, while gears
                // on other layers get material 0.
                if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(item)._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                {
                    GearMatUse.ResetNormalMatByObj(item.transform, true);
                }
                else
                {
                    GearMatUse.SetMatByObj(item.transform, 0);
                }
            }
        }

        _errorList.Clear();
    }

    /// <summary>
    /// Order matters here: the object is built and parented before the shadow is cloned from it, so
    /// the shadow inherits the hidden Groove. Focus state is set before OnDrag(null) runs the first
    /// Drag, which positions both copies at once.
    /// </summary>
    private void BeginDrag()
    {
        _currentLayer = 0;

        // Layer 0 means no focus layer has been picked yet; EndDrag then falls back to the
        // camera's current layer.
        _mineObj = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearType.ToString()));

        // Integer division maps the camera layer index to a child: index 4 gives 4 / 2 - 1 = 1.
        GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() / 2 - 1);

        _mineObj.transform.localScale = Vector3.one;

        _mineObj.transform.FindChild("Groove").gameObject.SetActive(false);

        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        _mineObj.transform.localScale = Vector3.one;

        // The shadow is a clone of the already-parented object, so it starts with the same hidden
        // Groove and active child.
        _mineShadow = GameObject.Instantiate(_mineObj);

        GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() / 2 - 1);

        _mineShadow.name = _mineObj.name + "Shadow";

        _mineShadow.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        _mineShadow.transform.localScale = Vector3.one;

        // DestroyImmediate removes the Radius children right away rather than at frame end, so
        // later lookups in this drag never find them.
        GameObject.DestroyImmediate(_mineShadow.transform.FindChild("Radius").gameObject);
        GameObject.DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);

        _relaColumn = null;
        _localization = false;

        // Worked example: a dot of 1 (look-at up matches world up) gives 1 - (1 + 1) * 0.5 = 0,
        // then (0 + 1) * 0.2 = 0.2. A dot of -1 gives 0.4, and a dot of 0 gives 0.3.
        _rotV3Time = Vector3.Dot(Vector3.up, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.up);
        _rotV3Time = 1 - (_rotV3Time + 1) * 0.5f;
        _rotV3Time = (_rotV3Time + 1) * 0.2f;

        _draging = true;

        // Camera position at drag start, handed to BeginFocusAxis when focus succeeds.
        _cameraLastPos = ExploreCameraControl.Instance._cameraTransform.position;

        SetFocusState(FocusState.CheckHoldAxis);

        GearHelpManager.Instance.PageBase.DragWheelMode();

        ExploreCameraControl.Instance.DragOther = true;

        // 开始拖拽置为拖拽模式
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
        // _dragType is already DragProp here, so this routes straight to Drag and places both
        // copies under the finger before any move event arrives.
        OnDrag(null);

        // The hook is cleared after firing, so it runs only for the first drag after it is set.
        if (_dragOutEvent != null)
        {
            _dragOutEvent();
            _dragOutEvent = null;
        }

        // 拖拽的时候 始终转动轴停止
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot();
    }
    /// <summary>
    /// Skipped while focus has succeeded, because FocusAxis then positions the gear from Update.
    /// Otherwise it moves both copies, finds the axle under the touch, and checks area and meshing.
    /// The result is shown through shadow visibility and material.
    /// </summary>
    private void Drag()
    {
        if (_draging && !_focusState.Equals(FocusState.CheckSucceed))
        {
            // The touch point is shifted up by DragOffsetUp times the screen height so the gear
            // sits above the finger. With height 1000 and offset 0.1, the point moves up 100
            // pixels.
            var mp = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
            
            Vector3 pos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(mp, -1);

            // A NaN position means the touch did not map into the world; the method returns early,
            // so both copies keep their last pose.
            if (float.IsNaN(pos.x))
            {
                return;
            }

            _mineObj.transform.position = pos;
            _mineObj.transform.localRotation = Quaternion.identity;

            _addNearMatchList.Clear();
            ClearErrorInfo();

            _localization = true;

            // Axle lookup uses the shifted screen point and the look-at forward direction; null
            // means no axle lies under the touch.
            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, mp);

            _autoColumn = _relaColumn == null;

            _mineShadow.transform.position = pos;
            _mineShadow.transform.localRotation = Quaternion.identity;

            // Only two transitions start here: Idle moves to Check once an axle is found, and
            // CheckFail moves to CheckHoldAxis once the touch leaves the axle.
            switch (_focusState)
            {
                case FocusState.Idle:
                    if (_relaColumn != null)
                    {
                        SetFocusState(FocusState.Check);
                    }
                    break;
                case FocusState.CheckFail:
                    if (_relaColumn == null)
                    {
                        SetFocusState(FocusState.CheckHoldAxis);
                    }
                    break;
            }

            // 检查是否在区域内 引导中第一个齿轮半径8
            float radius = GearModuleManager.GetInternalRadiusByGear(_mineObj);
            // The tutorial's first step overrides the scaled radius with 8, as the comment above
            // notes, so the area check uses that fixed size.
            radius *= GearModuleManager._RadiusScale;
            if (ExploreDataBase.Instance.TutorialStep.Equals(1))
            {
                radius = 8;
            }
            // CheckOverFlow returning true means the gear would overflow the ground area, so
            // localcheck is true when it fits.
            bool localcheck = !ExploreGroundManager.Instance.CheckOverFlow(pos, radius);
            _localization = localcheck;

            // 检查碰撞
            if (_localization)
            {
                // MatchGearWheel may adjust the shadow and reports whether placement is valid,
                // which gears it meshes with, and a reason to show on failure.
                var adjust = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch, true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                _localization = adjust._isAdjust;
                _addNearMatchList = adjust._relaList;

                if (!_localization)
                {
                    GearHelpManager.Instance.GearInfoBase.ShowErrorTip(adjust._reason);
                }
            }

            // Inside the area but failing the mesh check, the shadow stays visible with the
            // invalid material. Outside the area, it is hidden.
            if (!_localization)
            {
                _mineShadow.SetActive(localcheck);
            }
            else
            {
                _mineShadow.SetActive(true);
            }

            ChgLocalization();
        }
    }

    /// <summary>
    /// Runs only for prop drags that began. It captures the shadow pose, then either commits a
    /// gear, axle, links, undo record and save, or fires the fail hook, and then restores camera,
    /// state and UI.
    /// </summary>
    private void EndDrag()
    {
        if (_draging)
        {
            // The shadow's local pose is read before the Destroy calls. Unity's Destroy takes
            // effect at end of frame, so the shadow transform read further down still returns
            // values.
            var localPos = _mineShadow.transform.localPosition;
            var localRot = _mineShadow.transform.localRotation;

            GameObject.Destroy(_mineObj);
            GameObject.Destroy(_mineShadow);

            // No layer chosen during focus (value 0) means the gear goes to the camera's current
            // layer.
            if (_currentLayer.Equals(0))
            {
                _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
            }

            // 检查是否垂直可放置
            if (_putFailEvent != null)
            {
                // When a fail hook is pending, a drop inside checked area 2 fires it once and
                // raises the delete flag, which also blocks the add below.
                float radius = GearModuleManager.GetExtendedRadiusByGear(_gearType);
                if (ExploreDataBase.Instance.TutorialStep.Equals(1))
                {
                    radius = 8;
                }
                if (ExploreGroundManager.Instance.CheckOverFlowOneArea(2, _mineShadow.transform.position, radius))
                {
                    _putFailEvent();
                    _putFailEvent = null;
                    GearDelArea._delete = true;
                }
            }

            // Each drop moves focus out of its active state: CheckSucceed goes to Recovery so the
            // camera returns, Check goes to CheckFail, and all others go to CheckHoldAxis.
            switch (_focusState)
            {
                case FocusState.Idle:
                    SetFocusState(FocusState.CheckHoldAxis);
                    break;
                case FocusState.Check:
                    SetFocusState(FocusState.CheckFail);
                    break;
                case FocusState.CheckSucceed:
                    SetFocusState(FocusState.Recovery);
                    break;
                default:
                    SetFocusState(FocusState.CheckHoldAxis);
                    break;
            }

            // A gear is committed only when the delete flag is clear and the last placement check
            // passed.
            if (!GearDelArea._delete && _localization)
            {
                var gearData = new GearData.GearWheelData();
                gearData._gearPos = localPos;
                gearData._gearRot = localRot;
                gearData._gearType = _gearType;
                gearData._layer = _currentLayer;

                var go = GearHelpManager.Instance.GearDataBase.AddGearWheel(gearData);
                GearData.GearAxisData axis = null;

                // With no axle under the gear, a new axle is created at the shadow's local
                // position and becomes _relaColumn, so the record below can look up its index.
                if (_autoColumn)
                {
                    var column = new GearData.GearAxisData();
                    column._axisPos = _mineShadow.transform.localPosition;
                    column._axisRot = Quaternion.identity;

                    var axisObj = GearHelpManager.Instance.GearDataBase.AddGearAxis(column);

                    _relaColumn = axisObj;

                    if (_putEvent != null)
                    {
                        _putEvent();
                        _putEvent = null;
                    }

                    axis = column;
                }
                else
                {
                    // Otherwise the gear is attached to the data of the existing axle found during
                    // the drag.
                    axis = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                }

                GearHelpManager.Instance.GearDataBase.AddGearToAxis(gearData, axis);

                // The gear found through ref by MatchGearWheel is linked along with the listed
                // gears.
                if (_nearMathch != null)
                {
                    _addNearMatchList.Add(_nearMathch);
                }

                // 添加齿轮匹配
                if (_addNearMatchList.Count > 0)
                {
                    GearHelpManager.Instance.GearDataBase.AddNearGear(gearData, _addNearMatchList);
                }

                GearData.OperateRecord record;
                record = new GearData.OperateRecord();
                record._isAdd = true;
                record._wheelIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(go);
                record._wheelData = gearData;

                // The axle dictionary is filled only when this drop created the axle, keyed by the
                // new axle's index.
                if (_autoColumn)
                {
                    record._axisDic = new Dictionary<int, GearData.GearAxisData>();
                    record._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn), axis);
                }

                GearHelpManager.Instance.AddOperateRecord(record);
                GearHelpManager.Instance.GearOperateBase.SetNewSelectObj(go);

                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), false, false);
            }
            else
            {
                if (_putFailEvent != null)
                {
                    _putFailEvent();
                    _putFailEvent = null;
                }
            }


            // Cleared so the next Update sees no axle and CheckHoldAxis stays idle.
            _relaColumn = null;

            GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true, false, false);
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);

            _draging = false;

            if (GearDelArea.Instance != null)
            {
                GearDelArea.Instance.OnPointerExit(null);
            }

            ClearErrorInfo();

            // 如果是外部卡槽 更新齿轮信息
            if (_autoColumn)
            {
                ExplorePage.Instance._exploreInfoNode.RefreshAllGearInfo();
            }

            GearHelpManager.Instance.PageBase.CancelEspecialMode();

            GearHelpManager.Instance.GearDataBase.Save();
        }
    }

    /// <summary>
    /// Entering Check computes focus positions, CheckSucceed starts the camera focus and can hide
    /// buildings, and Recovery ends the focus and can show buildings. Every call then zeroes both
    /// timers before storing the new state.
    /// </summary>
    private void SetFocusState(FocusState state)
    {
        switch (state)
        {
            case FocusState.Check:
                InitFocusData();
                break;
            case FocusState.CheckSucceed:
                if (ExplorePage.Instance._exploreOperateNode._isShowAllInfo)
                {
                    ExploreManager.Instance.SetAllBuildingActive(false);
                }

                // InitFocusData is passed as the callback, and _cameraLastPos is the camera
                // position saved at drag start.
                ExploreCameraControl.Instance.BeginFocusAxis(_relaColumn, _cameraLastPos, InitFocusData);
                break;
            case FocusState.Recovery:
                if (ExplorePage.Instance._exploreOperateNode._isShowAllInfo)
                {
                    ExploreManager.Instance.SetAllBuildingActive(true);
                }
                ExploreCameraControl.Instance.EndFocusAxis();
                break;
            default:
                break;
        }

        _timer = 0;
        _checkHoldAxisTimer = 0;
        _focusState = state;
    }

    /// <summary>
    /// Builds one world point per layer from the axle's local x and y, scaled by _RadiusScale. Each
    /// layer's depth is its child's negated local z, also scaled. SwichAxis measures against all
    /// three points, and FocusAxis compares against the first two screen Ys.
    /// </summary>
    private void InitFocusData()
    {
        float focalLength0 = -GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First").localPosition.z * GearModuleManager._RadiusScale;
        float focalLength1 = -GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second").localPosition.z * GearModuleManager._RadiusScale;
        float focalLength2 = -GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third").localPosition.z * GearModuleManager._RadiusScale;

        // Requires _relaColumn to be set; it is only called on entering Check or through the focus
        // callback, both of which follow finding an axle.
        _relaColumnV2 = new Vector2(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y) * GearModuleManager._RadiusScale;

        // These use _relaColumnV2 after it is updated above, so they hold the current axle position.
        _firstLayerWorldPos = new Vector3(_relaColumnV2.x, focalLength0, _relaColumnV2.y);
        // Layer depth goes into the world y component and the axle's local y into world z.
        _SecondLayerWorldPos = new Vector3(_relaColumnV2.x, focalLength1, _relaColumnV2.y);
        _thirdLayerWorldPos = new Vector3(_relaColumnV2.x, focalLength2, _relaColumnV2.y);

        _firstLayerScreenY = Camera.main.WorldToScreenPoint(_firstLayerWorldPos).y;
        _secondLayerScreenY = Camera.main.WorldToScreenPoint(_SecondLayerWorldPos).y;
    }

    /// <summary>
    /// Only CheckHoldAxis, Check and CheckSucceed do work each frame; Idle, CheckFail and Recovery
    /// wait for Drag or EndDrag to move them.
    /// </summary>
    private void CheckFocus()
    {
        switch (_focusState)
        {
            case FocusState.CheckHoldAxis:
                if (_relaColumn != null)
                {
                    // The hold timer grows only while an axle is under the touch and the finger is
                    // down; release or losing the axle resets it.
                    if (!InputUtils.OnReleased(0) )
                    {
                        _checkHoldAxisTimer += Time.deltaTime;

                        if (_checkHoldAxisTimer > ExploreConstantData.Instance.CameraSwitchTimeDelay)
                        {
                            SetFocusState(FocusState.Check);
                        }
                    }
                    else
                    {
                        _checkHoldAxisTimer = 0f;

                        _timer = 0;
                    }
                }
                else
                {
                    _checkHoldAxisTimer = 0f;
                    _timer = 0;
                }
                break;
            case FocusState.Check:
                if (_relaColumn != null)
                {
                    if (!InputUtils.OnReleased(0))
                    {
                        _timer += Time.deltaTime;

                        SwichAxis();
                    }
                    else
                    {
                        // Releasing during Check sets CheckFail, and the timer reset inside
                        // SetFocusState keeps the check below from also succeeding in the same
                        // frame.
                        SetFocusState(FocusState.CheckFail);
                    }

                    // SwichAxis zeroes _timer whenever the layer changes, so success needs the
                    // touch to stay on one layer for CameraFocusTimeDelay.
                    if (_timer > ExploreConstantData.Instance.CameraFocusTimeDelay)
                    {
                        SetFocusState(FocusState.CheckSucceed);
                    }
                }
                else
                {
                    SetFocusState(FocusState.CheckFail);
                }
                break;
            case FocusState.CheckSucceed:
                FocusAxis();
                break;
        }
    }

    // 对焦 切换位置
    private void FocusAxis()
    {
        // Called every frame while focus has succeeded. It picks a layer from the touch height,
        // re-parents both copies under that layer's child and centres them on the axle. It then
        // reruns the area and mesh checks.
        var mp = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
        // Because the layer is reset to 0 first, the choice is remade each frame from the touch Y
        // alone.
        _currentLayer = 0;
        // Above the first threshold gives layer 2, else above the second gives 4, else layer 6.
        if (mp.y > _firstLayerScreenY && _currentLayer != 2)
        {
            _currentLayer = 2;

            var firstTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineObj.transform.SetParent(firstTrans);
            _mineShadow.transform.SetParent(firstTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (mp.y > _secondLayerScreenY && _currentLayer != 4)
        {
            _currentLayer = 4;

            var secondTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineObj.transform.SetParent(secondTrans);
            _mineShadow.transform.SetParent(secondTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (_currentLayer != 6)
        {
            _currentLayer = 6;

            var thirdTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineObj.transform.SetParent(thirdTrans);
            _mineShadow.transform.SetParent(thirdTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }

        // The axle's local x and y with z 0 place the gear on the axle within whichever layer
        // parent it now has.
        Vector3 focusTargetLocalPos = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0);

        _mineObj.transform.localPosition = focusTargetLocalPos;
        _mineShadow.transform.localPosition = focusTargetLocalPos;

        _mineObj.transform.localRotation = Quaternion.identity;
        _mineShadow.transform.localRotation = Quaternion.identity;

        Vector3 pos = _mineShadow.transform.position;

        _addNearMatchList.Clear();
        ClearErrorInfo();
        _localization = true;

        // 检查是否在区域内 
        float internalRadius = GearModuleManager.GetInternalRadiusByGear(_mineObj);
        internalRadius *= GearModuleManager._RadiusScale;
        bool localcheck = !ExploreGroundManager.Instance.CheckOverFlow(pos, internalRadius);
        _localization = localcheck;

        // 检查碰撞
        if (_localization)
        {
            var adjust = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch, true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
            _localization = adjust._isAdjust;
            _addNearMatchList = adjust._relaList;

            if (!_localization)
            {
                GearHelpManager.Instance.GearInfoBase.ShowErrorTip(adjust._reason);
            }
        }

        // While the delete flag is raised, both copies are hidden.
        _mineObj.SetActive(!GearDelArea._delete);
        _mineShadow.SetActive(!GearDelArea._delete);

        ChgLocalization();
    }

    // 实时切换
    private void SwichAxis()
    {
        // Picks the layer whose projected world point is nearest the shifted touch, re-parents the
        // shadow under it and resets the focus timer. It then centres both copies on the axle and
        // reruns the placement checks.
        var mp = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * ExploreConstantData.Instance.DragOffsetUp);
        float range = ExploreConstantData.Instance.SwitchRadiusRange * Screen.height;

        range = 5000;

        var firstScreen = Camera.main.WorldToScreenPoint(_firstLayerWorldPos);

        var secondScreen = Camera.main.WorldToScreenPoint(_SecondLayerWorldPos);

        var thirdScreen = Camera.main.WorldToScreenPoint(_thirdLayerWorldPos);

        // Zeroing z makes these distances purely on-screen; the Vector2 touch point converts to a
        // Vector3 with z 0.
        firstScreen.z = 0;
        secondScreen.z = 0;
        thirdScreen.z = 0;

        var firstD = Vector3.Distance(mp, firstScreen);
        var secondD = Vector3.Distance(mp, secondScreen);
        var thirdD = Vector3.Distance(mp, thirdScreen);

        // A layer is picked only when strictly nearer than both others and not already current, so
        // ties and repeats change nothing and leave the timer running.
        if (firstD < secondD && firstD < thirdD && firstD < range && _currentLayer != 2)
        {
            _currentLayer = 2;
            var firstTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineShadow.transform.SetParent(firstTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (secondD < firstD && secondD < thirdD && secondD < range && _currentLayer != 4)
        {
            _currentLayer = 4;
            var secondTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineShadow.transform.SetParent(secondTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (thirdD < firstD && thirdD < secondD && thirdD < range && _currentLayer != 6)
        {
            _currentLayer = 6;
            var thirdTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineShadow.transform.SetParent(thirdTrans);

            //  开始拖拽后选中
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }

        // The shadow may now sit under a different layer parent than the dragged object, but both
        // get the same local offset.
        Vector3 focusTargetLocalPos = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0);

        _mineObj.transform.localPosition = focusTargetLocalPos;
        _mineShadow.transform.localPosition = focusTargetLocalPos;

        _mineObj.transform.localRotation = Quaternion.identity;
        _mineShadow.transform.localRotation = Quaternion.identity;

        Vector3 pos = _mineShadow.transform.position;

        _addNearMatchList.Clear();
        ClearErrorInfo();
        _localization = true;

        // 检查是否在区域内 
        float internalRadius = GearModuleManager.GetInternalRadiusByGear(_mineObj);
        internalRadius *= GearModuleManager._RadiusScale;
        bool localcheck = !ExploreGroundManager.Instance.CheckOverFlow(pos, internalRadius);
        _localization = localcheck;

        // 检查碰撞
        if (_localization)
        {
            var adjust = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch, true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
            _localization = adjust._isAdjust;
            _addNearMatchList = adjust._relaList;

            if (!_localization)
            {
                GearHelpManager.Instance.GearInfoBase.ShowErrorTip(adjust._reason);
            }
        }

        // As in FocusAxis, the delete flag hides both copies while it is raised.
        _mineObj.SetActive(!GearDelArea._delete);
        _mineShadow.SetActive(!GearDelArea._delete);

        ChgLocalization();
    }
}
