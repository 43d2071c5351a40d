/*
 * Drives dragging an escape wheel from a prop button into the gear scene and, on release,
 * registering it in the gear data. A begin-drag either starts a prop drag or hands the gesture to
 * the prop scroll list, and the later drag callbacks follow that choice. BeginDrag, Drag and
 * EndDrag share the preview object, the snapped axis, the collision flag and the current layer
 * index. Drag moves a preview under the touch, snaps it to an axis and tints it by collision. In
 * levels with auto layer shift, Update runs a focus state machine that can move the preview
 * between layers 2, 4 and 6 of the held axis. EndDrag destroys the preview and, when the drop is
 * valid, stores the wheel, its axis and an undo record.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Miroza.UI;

public class EscapeWheelOperateBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    public GearObjType _gearObjType;
    /// <summary>
    /// Material indices passed to GearMatUse.SetMatByObj: ErrorMat tints a colliding preview and
    /// NormalMat a placeable one.
    /// </summary>
    const int ErrorMat = 2;
    const int NormalMat = 3;
    /// <summary>
    /// Preview wheel created in BeginDrag and destroyed in EndDrag; only valid between the two.
    /// </summary>
    GameObject _mineObj;
    bool _collision;//碰到射线
    /// <summary>
    /// Axis the preview is currently snapped to, or null when it floats freely; cleared at the end
    /// of EndDrag.
    /// </summary>
    GameObject _relaColumn;//关联列
    /// <summary>
    /// True only in non-free levels whose level config enables auto layer shift; gates Update and
    /// every focus state change.
    /// </summary>
    bool _isLayerShift; //是否检查落脚
    FocusState _focusState = FocusState.CheckHoldAxis;
    Material _axisShareM;

    #region 
    Vector2 _relaColumnV2;//被关联列的XY坐标点
    Vector3 _firstLayerWorldPos;
    Vector3 _SecondLayerWorldPos;
    Vector3 _thirdLayerWorldPos;

    Material _focusAxisMat;
    #region 逃生齿轮自动选择层 选中轴变粗

    /// <summary>
    /// The focus state machine advances once per frame, and only while auto layer shift is on.
    /// </summary>
    void Update()
    {
        if (_isLayerShift)
            CheckFocus();
    }
    #endregion
    #endregion

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The initial pointer delta decides whether this gesture drags the wheel out or scrolls
        // the button list. The choice is kept in _dragType, so OnDrag and OnEndDrag follow it for
        // the whole gesture.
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
                // A scroll gesture still counts as one tutorial event before the scroll list is
                // told the drag ended.
                PlayTutorialManager.Instance.CompleteOneEvent();
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData);
                break;
        }
    }

    public void BeginDrag()
    {
        // Layer indices here are 2, 4 or 6; 0 means not yet known and is refetched by Drag and
        // EndDrag.
        _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();

        // When the gear data already reports an escape axis, the drag is refused with a floating
        // tip. _draging is cleared so Drag and EndDrag do nothing.
        if (GearHelpManager.Instance.GearDataBase.GetEscapeAxis() != null)
        {
            PropBtnBase._draging = false;
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, LocalizationConfig.Instance.GetStringById(10068));
            return;
        }

        // The prefab is loaded from "Play/" plus the enum name of _gearObjType.
        _mineObj = UnityEngine.Object.Instantiate<GameObject>(ResourceLoadUtils.Load<GameObject>("Play/" + this._gearObjType.ToString()));
        _mineObj.transform.localScale = Vector3.one;
        //鎖鏡頭 鎖層
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        // DestroyImmediate removes the "Radius" child at once, not at frame end, so it is already
        // gone if OnDrag runs later in this same call.
        GameObject.DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);
        PropBtnBase._draging = true;
        _collision = false;
        // Auto layer shift is off in free levels regardless of the level config.
        _isLayerShift = !PlayTaskData.Instance.IsFreeLevel() && GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._isAutoLayerShift;
        if (true == _isLayerShift)
        {
            // The camera pose is saved so a later focus on an axis can start from, and return to,
            // this view.
            _cameraLastPos = PlayCameraCtl.Instance.transform.position;
            _cameraLastQua = PlayCameraCtl.Instance.transform.rotation;
            SetFocusState(FocusState.CheckHoldAxis);
        }
        GearHelpManager.Instance.PageBase.DragWheelMode();
        if (GearHelpManager.Instance._autoDragGear)
        {
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            // Passing null is acceptable here: _dragType is DragProp when called from OnBeginDrag,
            // and that path calls Drag, which never reads the event data.
            OnDrag(null);//滚轮拿起自动
        }
        PropBtnBase._draging = true;
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
    }

    public void Drag()
    {
        if (PropBtnBase._draging)
        {
            // If BeginDrag ran before the camera reported a layer, the layer index is fetched
            // again here.
            if (_currentLayer.Equals(0))
                _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
            // Once the camera is focused on an axis, FocusAxis in Update positions the preview
            // instead.
            if (_focusState.Equals(FocusState.CheckSucceed))
                return;
            // The touch point is raised by a fraction of the screen height so the wheel shows
            // above the finger. For example, a 1920 px screen with an offset of 0.1 raises it by
            // 192 px.
            Vector2 touchPos = InputUtils.GetTouchPosition() + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);

            Vector3 currLayerWorldPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(touchPos, _currentLayer);
            // A NaN x means no world point was found for this touch; the preview keeps its last
            // position for this frame.
            if (float.IsNaN(currLayerWorldPos.x))
            {
                return;
            }
            _mineObj.transform.position = currLayerWorldPos;
            _mineObj.transform.localRotation = Quaternion.identity;

            _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touchPos);

            if (_relaColumn != null)
            {
                // Snapping copies the axis' local position onto the preview, so a snapped wheel
                // sits on the axis rather than under the finger.
                _mineObj.transform.localPosition = _relaColumn.transform.localPosition;
            }
            if (_isLayerShift)
            {
                switch (_focusState)
                {
                    // Idle moves to Check as soon as an axis is found. CheckFail moves back to
                    // CheckHoldAxis once the preview leaves the axis, so the next hover restarts
                    // the hold timer.
                    case FocusState.Idle:
                        if (_relaColumn != null)
                            SetFocusState(FocusState.Check);
                        break;
                    case FocusState.CheckFail:
                        if (_relaColumn == null)
                            SetFocusState(FocusState.CheckHoldAxis);
                        break;
                }
            }

            // The preview collides if it touches other objects. Otherwise it collides if it passes
            // through another axis, or, when free-standing, if the axis that would be created for
            // it passes through another gear. This same test is repeated in FocusAxis and
            // SwichAxis.
            List<GameObject> touchObjList = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
            if (touchObjList.Count > 0)
            {
                _collision = true;
            }
            else
            {
                bool axisFrontGear = GearModuleManager.IsGearThroughOtherAxis(_mineObj, _relaColumn, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                bool newAxisThroughOtherGear = GearModuleManager.IsNewAxisThroughOtherGear(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
                _collision = axisFrontGear || (_relaColumn == null && newAxisThroughOtherGear);
            }

            if (_collision)
                GearMatUse.SetMatByObj(_mineObj.transform, ErrorMat);
            else
                GearMatUse.SetMatByObj(_mineObj.transform, NormalMat);
        }
    }

    public void EndDrag()
    {
        if (PropBtnBase._draging)
        {
            if (_currentLayer.Equals(0))
                _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
            // The local pose is read before the preview is destroyed, because the stored data is
            // built from it.
            Vector3 restorePos = _mineObj.transform.localPosition;
            Quaternion restoreRot = _mineObj.transform.localRotation;
            GameObject.Destroy(_mineObj);
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
            if (_isLayerShift)
            {
                // On release, Idle resets to CheckHoldAxis, an unfinished Check becomes CheckFail,
                // and a completed focus moves to Recovery, which restores the camera and the
                // hidden UI.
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
                }
            }
            bool suc = false;
            bool perfect = true;
            // A tutorial condition set through SetCondition makes the drop perfect only if it
            // lands on the required axis index; the layer part is not compared. The condition is
            // cleared only when the drop hit an axis, so a free drop keeps it for the next try.
            if (_conditionAxis != -1 && _conditionLayer != -1)
            {
                if (_relaColumn == null)
                    perfect = false;
                else
                {
                    perfect = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn) == _conditionAxis;
                    _conditionAxis = -1;
                    _conditionLayer = -1;
                }
            }
            // Computed before the axis-limit check, so the layer is reselected after any drop
            // outside the delete area without collision, even if the axis limit then blocks it.
            bool cancelDrop = !GearDelArea._delete && !_collision;
            if (!GearDelArea._delete && !_collision && perfect)
            {
                var axisCountResult = PlayTaskData.Instance.IsAxisCountLimitInValid();
                // The axis count limit matters only when the drop would create a new axis;
                // snapping to an existing axis skips it.
                if (_relaColumn == null && axisCountResult._item1)
                {
                    PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, axisCountResult._item2);
                    suc = false;
                }
                else
                {
                    GearData.GearSpecialObjData gearSpecialData = new GearData.GearSpecialObjData();
                    gearSpecialData._gearPos = restorePos;
                    gearSpecialData._gearRot = restoreRot;
                    gearSpecialData._objType = GearObjType.EscapeWheel;
                    gearSpecialData._layer = _currentLayer;
                    GearHelpManager.Instance.GearDataBase.AddGearSpecialObj(gearSpecialData);

                    GearData.GearAxisData nearGearAxisData;
                    // A free drop creates a new axis at the wheel's position with identity
                    // rotation. A snapped drop reuses the stored data of the axis it hit, and the
                    // wheel is then linked to that axis.
                    if (_relaColumn == null)
                    {

                        nearGearAxisData = new GearData.GearAxisData();
                        nearGearAxisData._axisPos = restorePos;
                        nearGearAxisData._axisRot = Quaternion.identity;
                        GearHelpManager.Instance.GearDataBase.AddGearAxis(nearGearAxisData);
                    }
                    else
                    {
                       nearGearAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                    }
                    GearHelpManager.Instance.GearDataBase.AddSpecialToAxis(gearSpecialData,nearGearAxisData);

                    if (PlaySelectLevelNode._saveEnabled)
                        GearHelpManager.Instance.GearDataBase.Save();
                    // The undo record is built after the adds. Its dictionaries are keyed by
                    // indices looked up from the objects referenced in the stored wheel and axis
                    // data.
                    GearData.OperateRecord record = new GearData.OperateRecord();
                    record._isAdd = true;
                    record._wheelIndex = -1;
                    record._relaAxisId = -1;
                    record._specialDic = new Dictionary<int, GearData.GearSpecialObjData>();
                    record._specialDic.Add(GearHelpManager.Instance.GearDataBase.GetGearSpecialIndexByGameObject(gearSpecialData._relaObj), gearSpecialData);
                    record._axisDic = new Dictionary<int, GearData.GearAxisData>();
                    record._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(nearGearAxisData._relaAxisGo), nearGearAxisData);
                    GearHelpManager.Instance.AddOperateRecord(record);
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"));

                    GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                    // Maps layer 2, 4 or 6 to colour index 0, 1 or 2; for example layer 4 gives 4
                    // / 2 - 1 = 1.
                    PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(gearSpecialData._layer / 2 - 1);

                    suc = true;
                }
            }

            if (suc)
            {
                // A perfect successful drop completes the tutorial event with true; every other
                // outcome completes it plainly.
                if (perfect)
                    PlayTutorialManager.Instance.CompleteOneEvent(true);
                else
                    PlayTutorialManager.Instance.CompleteOneEvent();
            }
            else
            {
                PlayTutorialManager.Instance.CompleteOneEvent();
            }

            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            PropBtnBase._draging = false;
            // Reset of the shared drag state so the next BeginDrag starts clean; _currentLayer
            // returns to the unset value 0 last, after SelectLayer has used it.
            _relaColumn = null;
            if (GearDelArea.Instance != null)
                GearDelArea.Instance.OnPointerExit(null);
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true);
            }
            GearHelpManager.Instance.PageBase.CancelEspecialMode();
            if (cancelDrop)
                GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
            _currentLayer = 0;
        }
    }

    bool _isCheck;
    float _checkHoldAxisTimer ;
    float _timer;

    Vector3 _cameraLastPos;
    Quaternion _cameraLastQua;
    float _firstLayerScreenY;
    float _secondLayerScreenY;
    int _currentLayer = 0;

    /// <summary>
    /// Entering Check precomputes the axis' layer positions. Entering CheckSucceed starts the
    /// camera focus and hides the tip ball and baffle. Entering Recovery ends the focus and shows
    /// them again. Every transition resets _timer.
    /// </summary>
    void SetFocusState(FocusState state)
    {
        switch (state)
        {
            case FocusState.Check:
                InitFocusData();
                break;
            case FocusState.CheckSucceed:
                // When the focus finishes, the layer positions are recomputed for the new view,
                // and level 11 completes a tutorial event.
                PlayCameraCtl.Instance.BeginFocusAxis(_relaColumn, _cameraLastPos, () => { InitFocusData(); if (PlaySelectLevelNode.CurrentLevel.Equals(Level.level_11)) PlayTutorialManager.Instance.CompleteOneEvent(true); });
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(false);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(false);
                break;
            case FocusState.Recovery:
                PlayCameraCtl.Instance.EndFocusAxis(_cameraLastQua);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(true);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(true);
                break;
        }
        _timer = 0;
        _focusState = state;
    }

    /// <summary>
    /// Requires _relaColumn to be non-null; Check is entered only while an axis is held.
    /// </summary>
    void InitFocusData()
    {
        Transform lookAtObj = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform;
        // Each layer depth is the child's local z added to the look-at object's world z.
        float firstZ = lookAtObj.FindChild("First").localPosition.z + lookAtObj.position.z;
        float secondZ = lookAtObj.FindChild("Second").localPosition.z + lookAtObj.position.z;
        float thirdZ = lookAtObj.FindChild("Third").localPosition.z + lookAtObj.position.z;
        _relaColumnV2 = new Vector2(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y);
        _firstLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, firstZ);
        _SecondLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, secondZ);
        _thirdLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, thirdZ);


        // Only the first two layers' screen heights are kept; FocusAxis uses them as thresholds,
        // and anything below both maps to the third layer.
        _firstLayerScreenY = Camera.main.WorldToScreenPoint(new Vector3(_relaColumnV2.x, _relaColumnV2.y, firstZ)).y;
        _secondLayerScreenY = Camera.main.WorldToScreenPoint(new Vector3(_relaColumnV2.x, _relaColumnV2.y, secondZ)).y;
    }

    void CheckFocus()
    {
        switch (_focusState)
        {
            case FocusState.CheckHoldAxis:
                // The hold timer grows only while the preview stays on an axis and the touch is
                // not released. Once it passes CameraSwitchTimeDelay, the state moves to Check;
                // leaving the axis or releasing resets both timers.
                if (_relaColumn != null && !InputUtils.OnReleased(0))
                {
                    _checkHoldAxisTimer += Time.deltaTime;
                    if (_checkHoldAxisTimer > ExploreConstantData.Instance.CameraSwitchTimeDelay)
                    {
                        SetFocusState(FocusState.Check);
                    }
                }
                else
                {
                    _checkHoldAxisTimer = 0;
                    _timer = 0;
                }
                break;
            case FocusState.Check:
                if (_relaColumn != null && !InputUtils.OnReleased(0))
                {
                    _timer += Time.deltaTime;
                    SwichAxis();
                }
                else
                {
                    // Losing the axis or releasing the touch during Check ends in CheckFail, which
                    // Drag resets once the preview is off the axis.
                    SetFocusState(FocusState.CheckFail);
                }
                break;
            case FocusState.CheckFail:
                break;
            case FocusState.CheckSucceed:
                FocusAxis();
                break;
        }
    }

    void FocusAxis()//查看
    {
        Vector2 touchPos = InputUtils.GetTouchPosition() + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);
        // The layer is reset to 0 first, so one of the three branches runs on every call and
        // reparents and reselects the layer.
        _currentLayer = 0;
        // Chooses a layer by touch height. Above the first layer's projected y gives layer 2,
        // above the second's gives 4, and otherwise 6.
        if (touchPos.y > _firstLayerScreenY && _currentLayer != 2)
        {
            _currentLayer = 2;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer/2-1);
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (touchPos.y > _secondLayerScreenY && _currentLayer != 4)
        {
            _currentLayer = 4;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer / 2 - 1);
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (_currentLayer != 6)
        {
            _currentLayer = 6;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer / 2 - 1);
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }

        // After reparenting under a layer node, only the axis' x and y are kept and local z is
        // zeroed, so the wheel sits on the axis at that layer's depth.
        Vector3 v = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0);
        _mineObj.transform.localPosition = v;
        _mineObj.transform.localRotation = Quaternion.identity;

        Vector3 curWorldPos = _mineObj.transform.position;

        List<GameObject> touchObjList = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
        if (touchObjList.Count > 0)
        {
            _collision = true;
        }
        else
        {
            bool axisFrontGear = GearModuleManager.IsGearThroughOtherAxis(_mineObj, _relaColumn, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
            bool newAxisThroughOtherGear = GearModuleManager.IsNewAxisThroughOtherGear(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
            _collision = axisFrontGear || (_relaColumn == null && newAxisThroughOtherGear);
        }

        if (_collision)
            GearMatUse.SetMatByObj(_mineObj.transform, ErrorMat);
        else
            GearMatUse.SetMatByObj(_mineObj.transform, NormalMat);
        // The preview is hidden while the pointer is over the delete area.
        _mineObj.SetActive(!GearDelArea._delete);
    }

    void SwichAxis()//查看
    {
        Vector2 touchPos = InputUtils.GetTouchPosition() + new Vector2(0, Screen.height * PlayConstantData.Instance.DragOffsetUp);
        // The configured radius is overwritten with 5000 px. Per the existing comment, locking
        // only happens once the wheel is aligned with an axis, so the distance limit is
        // effectively lifted.
        float range = ExploreConstantData.Instance.SwitchRadiusRange * Screen.height;
        range = 5000; //因為當對準了軸的時候　才會觸發鎖定

        Vector3 screenFirstLayerWorldPos = Camera.main.WorldToScreenPoint(_firstLayerWorldPos);
        Vector3 screenSecondLayerWorldPos = Camera.main.WorldToScreenPoint(_SecondLayerWorldPos);
        Vector3 screenThirdLayerWorldPos = Camera.main.WorldToScreenPoint(_thirdLayerWorldPos);
        // Screen z is cleared so the distances are measured in screen x and y only.
        screenFirstLayerWorldPos.z = screenSecondLayerWorldPos.z = screenThirdLayerWorldPos.z = 0;
        float distFirstLayer = Vector3.Distance(touchPos, screenFirstLayerWorldPos);
        float distSecondLayer = Vector3.Distance(touchPos, screenSecondLayerWorldPos);
        float distThirdLayer = Vector3.Distance(touchPos, screenThirdLayerWorldPos);

        // The layer whose projected point is strictly closest to the touch wins. Ties select
        // nothing, and a branch is skipped when that layer is already current. For example,
        // distances of 40, 90 and 150 px pick layer 2.
        if (distFirstLayer < distSecondLayer && distFirstLayer < distThirdLayer && distFirstLayer < range && _currentLayer != 2)
        {
            _currentLayer = 2;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer/2-1);
            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (distSecondLayer < distFirstLayer && distSecondLayer < distThirdLayer && distSecondLayer < range && _currentLayer != 4)
        {
            _currentLayer = 4;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer / 2 - 1);
            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        else if (distThirdLayer < distFirstLayer && distThirdLayer < distSecondLayer && distThirdLayer < range && _currentLayer != 6)
        {
            _currentLayer = 6;
            Transform tr = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineObj.transform.SetParent(tr);
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().UpEscapeColor(_currentLayer / 2 - 1);
            _timer = 0;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }

        // Same placement and collision tinting as FocusAxis, applied after any layer switch above.
        Vector3 v = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0);
        _mineObj.transform.localPosition = v;
        _mineObj.transform.localRotation = Quaternion.identity;

        Vector3 curWorldPos = _mineObj.transform.position;

        List<GameObject> touchObjList = GearModuleManager.GetGearContactOthers(_mineObj, _mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
        if (touchObjList.Count > 0)
        {
            _collision = true;
        }
        else
        {
            bool axisFrontGear = GearModuleManager.IsGearThroughOtherAxis(_mineObj, _relaColumn, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
            bool newAxisThroughOtherGear = GearModuleManager.IsNewAxisThroughOtherGear(_mineObj, _mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
            _collision = axisFrontGear || (_relaColumn == null && newAxisThroughOtherGear);
        }

        if (_collision)
            GearMatUse.SetMatByObj(_mineObj.transform, ErrorMat);
        else
            GearMatUse.SetMatByObj(_mineObj.transform, NormalMat);
        _mineObj.SetActive(!GearDelArea._delete);
    }
    int _conditionAxis=-1;
    int _conditionLayer=-1;
    /// <summary>
    /// Parses "axis-layer", for example "3-4" gives axis 3 and layer 4. A string without a dash or
    /// with non-numeric parts throws.
    /// </summary>
    public void SetCondition(string s)
    {
        string[] array = s.Split('-');
        _conditionAxis = int.Parse(array[0]);
        _conditionLayer = int.Parse(array[1]);
    }
    /// <summary>
    /// Values are in declaration order; CheckHoldAxis is the initial state and the one a new drag
    /// starts in.
    /// </summary>
    enum FocusState
    {
        CheckHoldAxis,
        Idle,
        Check,
        CheckFail,
        CheckSucceed,
        Recovery
    }
}
