/*
 * Lets the player drag a gear from a prop button onto the play field and place it on an axis, or
 * hands the gesture to the button scroll list when it is not a gear drag. BeginDrag spawns a
 * dragged gear and a shadow copy, Drag moves both under the finger and asks GearModuleManager
 * whether the shadow fits, and EndDrag destroys both and, on a valid drop, writes the wheel, its
 * axis and its neighbours into the gear data and records the operation. When the level enables
 * automatic layer shift, Update runs a focus state machine on top of this: holding over an axis
 * for a delay lets the player move the shadow between three depth layers. All of these methods
 * share the drag fields, so Drag and EndDrag only act while _draging is set by a BeginDrag that
 * passed its limit check.
 */
using System.Collections.Generic;
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Miroza;
using Miroza.UI;

public class GearPropOperateBtn : PropBtnBase, IDragHandler, IBeginDragHandler, IEndDragHandler {

    /// <summary>
    /// States of the layer-focus machine run from Update; transitions happen in Drag, EndDrag,
    /// CheckFocus and SetFocusState.
    /// </summary>
    enum FocusState {
        CheckHoldAxis,
        Idle,
        Check,
        CheckFail,
        CheckSucceed,
        Recovery,
    }

    /// <summary>
    /// Also names the prefab to load under "Play/" and the gear type saved with the placed wheel.
    /// </summary>
    public GearData.GearType _gearType;
    /// <summary>
    /// True while the shadow's current pose is a valid placement, as reported by MatchGearWheel; it
    /// picks the shadow material and gates saving in EndDrag.
    /// </summary>
    private bool _localization;
    /// <summary>
    /// True when no existing axis is under the gear, so a valid drop must also create a new axis
    /// for it.
    /// </summary>
    private bool _autoColumn;
    /// <summary>
    /// The dragged gear and its shadow copy; both are created in BeginDrag and destroyed in
    /// EndDrag.
    /// </summary>
    private GameObject _mineObj;
    private GameObject _mineShadow;
    /// <summary>
    /// Filled by reference by MatchGearWheel; if set on drop it is added to the near-gear list.
    /// </summary>
    private GameObject _nearMathch;
    /// <summary>
    /// Axis the gear would attach to, or null; found again on every Drag and cleared at the end of
    /// EndDrag.
    /// </summary>
    private GameObject _relaColumn;
    private float _rotV3Time;
    /// <summary>
    /// Neighbouring gears from the last match, replaced by each MatchGearWheel result.
    /// </summary>
    private List<GameObject> _addNearMatchList = new List<GameObject>();
    private List<GameObject> _errorList = new List<GameObject>();
    /// <summary>
    /// Required axis index and layer set by SetCondition; -1 in either means no placement condition
    /// applies.
    /// </summary>
    private int _conditionAxis = -1;
    private int _conditionLayer = -1;
    /// <summary>
    /// Set per drag from the level config, and always false on free levels; while true, Update runs
    /// CheckFocus.
    /// </summary>
    private bool _isLayerShift;

    FocusState _focusState;
    Material _axisShareM;

    Vector2 _relaColumnV2;
    /// <summary>
    /// Points above the attach axis on each of the three layers, built by InitFocusData and
    /// projected to screen to choose a layer.
    /// </summary>
    Vector3 _firstLayerWorldPos;
    Vector3 _SecondLayerWorldPos;
    Vector3 _thirdLayerWorldPos;
    Material _focusAxisMat;

    bool _isCheck;
    /// <summary>
    /// Time the finger has stayed over an axis in CheckHoldAxis; reset when the finger leaves the
    /// axis or is released.
    /// </summary>
    float _checkHoldAxisTimer;
    float _timer;

    /// <summary>
    /// Camera pose saved at drag start, used to begin the axis focus and to restore rotation on
    /// Recovery.
    /// </summary>
    Vector3 _cameraLastPos;
    Quaternion _cameraLastQua;

    /// <summary>
    /// Screen Y of the first and second layer points, the thresholds FocusAxis compares the touch
    /// against.
    /// </summary>
    float _firstLayerScreenY;
    float _secondLayerScreenY;
    /// <summary>
    /// Layer index 2, 4 or 6; 0 means unknown, and several methods then reload it from the camera.
    /// The shown child index is _currentLayer / 2 - 1, so 2, 4 and 6 map to children 0, 1 and 2.
    /// </summary>
    int _currentLayer;

    /// <summary>
    /// Runs the layer-focus state machine every frame while automatic layer shift is on, even when
    /// no drag is active. Outside a drag the state stays put unless it is CheckHoldAxis, Check or
    /// CheckSucceed.
    /// </summary>
    private void Update() {
        if (_isLayerShift)
            CheckFocus();
    }

    /// <summary>
    /// IsDragAble decides from the first movement delta whether this is a gear drag or a scroll;
    /// the choice is kept in _dragType for the rest of the gesture.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData) {

        if (IsDragAble(eventData.delta)) {
            _dragType = OperateType.DragProp;
            BeginDrag();
        } else {
            _dragType = OperateType.DragScroll;
            // Forwarding the begin event keeps the scroll list's own drag state consistent with
            // the later OnDrag and OnEndDrag it will receive.
            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnBeginDrag(eventData);
        }
    }

    public void OnDrag(PointerEventData eventData) {
        switch (_dragType) {
            case OperateType.DragProp:
                Drag();
                break;
            case OperateType.DragScroll:
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnDrag(eventData);
                break;
        }
    }

    /// <summary>
    /// Ends whichever gesture OnBeginDrag chose; a scroll gesture also reports one tutorial event
    /// before forwarding.
    /// </summary>
    public void OnEndDrag(PointerEventData eventData) {
        switch (_dragType) {
            case OperateType.DragProp:
                EndDrag();
                break;
            case OperateType.DragScroll:
                #region Play Tutorial
                PlayTutorialManager.Instance.CompleteOneEvent();
                #endregion
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._propBtnScroll.OnEndDrag(eventData);
                break;
        }
    }

    /// <summary>
    /// If the wheel count limit for this gear type is reached, shows the tip and returns without
    /// setting _draging, so Drag and EndDrag do nothing for this gesture.
    /// </summary>
    public void BeginDrag() {
        var temp = PlayTaskData.Instance.IsWheelCountLimitInValid(_gearType);
        if (temp._item1) {
            PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, temp._item2);
            return;
        }
        // The layer is read once here; the prefab's "Obj" child for that layer is shown, e.g.
        // layer 4 shows child 1.
        _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        _mineObj = UnityEngine.Object.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _gearType.ToString()));
        GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
        _mineObj.transform.localScale = Vector3.one;
        // Camera dragging is turned off for the duration of the gear drag and turned back on in
        // EndDrag.
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
        _mineObj.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        // The shadow is cloned from the gear after its layer child is chosen, then parented to the
        // same layer so both share local coordinates.
        _mineShadow = UnityEngine.Object.Instantiate(_mineObj);
        GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);
        _mineShadow.name = _mineObj.name + "Shadow";
        _mineShadow.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        // The "Radius" child is removed from both copies after cloning, so the shadow cannot still
        // carry one taken from the gear.
        UnityEngine.Object.DestroyImmediate(_mineShadow.transform.FindChild("Radius").gameObject);
        UnityEngine.Object.DestroyImmediate(_mineObj.transform.FindChild("Radius").gameObject);
        _relaColumn = null;
        _localization = false;

        _rotV3Time = Vector3.Dot(Vector3.up, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.up);
        _rotV3Time = 1 - (_rotV3Time + 1) * .5f;
        _rotV3Time = (_rotV3Time + 1) * .2f;

        _draging = true;
        // Layer shift only applies in configured levels; the camera pose is saved before any focus
        // move so Recovery can return to it.
        _isLayerShift = PlayTaskData.Instance.IsFreeLevel() ? false : GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._isAutoLayerShift;
        if (_isLayerShift) {
            _cameraLastPos = PlayCameraCtl.Instance.transform.position;
            _cameraLastQua = PlayCameraCtl.Instance.transform.rotation;
            SetFocusState(FocusState.CheckHoldAxis);
        }
        GearHelpManager.Instance.PageBase.DragWheelMode();
        // In auto-drag mode the gear is positioned at once by a synthetic OnDrag; its null
        // eventData is only harmless because the DragProp branch calls Drag, which ignores it.
        if (GearHelpManager.Instance._autoDragGear) {
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            OnDrag(null);
        }
        GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
    }

    void ChgLocalization() {
        var index = _localization ? 3 : 2;
        GearMatUse.SetMatByObj(_mineShadow.transform, index);
    }

    /// <summary>
    /// Moves both gear and shadow to the touch point, finds the axis under them, advances the focus
    /// state and lets MatchGearWheel snap the shadow and report whether the pose is valid.
    /// </summary>
    public void Drag() {
        if (!_draging)
            return;
        if (_currentLayer.Equals(0)) {
            _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        }
        // In CheckSucceed the gear is driven by FocusAxis from Update, so the finger position is
        // ignored here.
        if (_focusState.Equals(FocusState.CheckSucceed))
            return;
        // The touch is shifted up by DragOffsetUp times the screen height so the gear is drawn
        // above the finger; e.g. 0.1 on a 1080-pixel screen adds 108 pixels.
        Vector2 touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0f, Screen.height * PlayConstantData.Instance.DragOffsetUp);
        Vector3 inputPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(touchPos
            , -1);
        // A NaN world position means the touch could not be mapped, so the previous pose is kept
        // for this frame.
        if (float.IsNaN(inputPos.x)) {
            return;
        }
        _mineObj.transform.position = inputPos;
        _mineObj.transform.localRotation = Quaternion.identity;
        _mineShadow.transform.position = inputPos;
        _mineShadow.transform.localRotation = Quaternion.identity;

        // Matches start from a clean slate each frame: old neighbours and error highlights are
        // cleared before the new match.
        _addNearMatchList.Clear();
        ClearErrorInfo();
        _localization = true;
        _relaColumn = GearModuleManager.GetAxisGearAttachTo(_mineObj, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, touchPos);
        _autoColumn = _relaColumn == null;

        // Finding an axis in Idle starts the layer check; losing it after a failed check returns
        // to waiting for a hold.
        if (_isLayerShift) {
            switch (_focusState) {
                case FocusState.Idle:
                    if (_relaColumn != null) {
                        SetFocusState(FocusState.Check);
                    }
                    break;
                case FocusState.CheckFail:
                    if (_relaColumn == null) {
                        SetFocusState(FocusState.CheckHoldAxis);
                    }
                    break;
            }
        }
        // The final argument is the look-at forward; the shadow is the object adjusted, the gear
        // is passed alongside it.
        GearModuleManager.AdjustGearResult result = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch,
        true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward);
        _localization = result._isAdjust;
        _addNearMatchList = result._relaList;

        if (!_localization) {
            GearHelpManager.Instance.GearInfoBase.ShowErrorTip(result._reason);
        }
        // Runs after the match result is stored, so the shadow material reflects the final
        // validity of this frame.
        ChgLocalization();
    }

    public void EndDrag() {
        if (!_draging)
            return;
        if (_currentLayer.Equals(0)) {
            _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        }
        // The shadow's local pose is the placement result and is read before the drag objects are
        // destroyed.
        Vector3 gearPos = _mineShadow.transform.localPosition;
        Quaternion gearRot = _mineShadow.transform.localRotation;
        GameObject.Destroy(_mineObj);
        GameObject.Destroy(_mineShadow);

        // Releasing advances the focus machine: Idle goes back to waiting for a hold, Check
        // becomes CheckFail, and CheckSucceed starts camera Recovery.
        if (_isLayerShift) {
            switch (_focusState) {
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

        #region "Del"
        bool isLevelFinish = false;

        bool poseSatisfied = true;
        // With a condition set, the drop counts only if it lands on axis _conditionAxis in layer
        // _conditionLayer; dropping with no axis fails it without clearing the condition, so it
        // stays for the next drag.
        if (_conditionAxis != -1 && _conditionLayer != -1) {
            if (_relaColumn == null) {
                poseSatisfied = false;
            } else {
                int index = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                poseSatisfied = _currentLayer.Equals(_conditionLayer) && index.Equals(_conditionAxis);
                _conditionAxis = -1;
                _conditionLayer = -1;
            }
        }
        // Taken before the condition check, so a valid drop outside the delete area still selects
        // its layer at the end even if the condition failed.
        bool changelayer = (!GearDelArea._delete) && _localization;
        GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
        // A wheel is added only when it is not over the delete area, the pose is valid and any
        // condition is met.
        if ((!GearDelArea._delete) && _localization && poseSatisfied) {
            #region Play Tutorial
            isLevelFinish = _localization;
            #endregion
            var tempBool = PlayTaskData.Instance.IsAxisCountLimitInValid();
            // The axis count limit matters only when this drop would create a new axis; dropping
            // on an existing axis ignores it.
            if (_autoColumn && tempBool._item1) {
                isLevelFinish = false;
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, tempBool._item2);
            } else {
                GearData.GearWheelData mineData = new GearData.GearWheelData();
                mineData._gearPos = gearPos;
                mineData._gearRot = gearRot;
                mineData._gearType = _gearType;
                mineData._layer = _currentLayer;

                // The wheel is added first; the axis is then either created at the shadow's
                // position or looked up from the attach object, and the wheel is linked to it.
                GameObject wheelAddded = GearHelpManager.Instance.GearDataBase.AddGearWheel(mineData);

                GearData.GearAxisData relaAxisData = null;
                if (_autoColumn) {
                    relaAxisData = new GearData.GearAxisData();
                    relaAxisData._axisPos = _mineShadow.transform.localPosition;
                    relaAxisData._axisRot = Quaternion.identity;

                    var temp = GearHelpManager.Instance.GearDataBase.AddGearAxis(relaAxisData);
                    _relaColumn = temp;
                } else {
                    relaAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                }

                GearHelpManager.Instance.GearDataBase.AddGearToAxis(mineData, relaAxisData);
                // The single near match from MatchGearWheel joins the neighbour list so all
                // contacts are stored together.
                if (_nearMathch != null) {
                    _addNearMatchList.Add(_nearMathch);
                }
                if (_addNearMatchList.Count > 0) {
                    GearHelpManager.Instance.GearDataBase.AddNearGear(mineData, _addNearMatchList);
                }

                if (PlaySelectLevelNode._saveEnabled) {
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                // For a new axis the record keeps _relaAxisId at -1 and stores the created axis
                // data in _axisDic under its index instead.
                GearData.OperateRecord operateRecord = new GearData.OperateRecord();
                operateRecord._isAdd = true;
                operateRecord._wheelIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(wheelAddded);
                operateRecord._wheelData = mineData;
                operateRecord._relaAxisId = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                if (_autoColumn) {
                    operateRecord._relaAxisId = -1;
                    operateRecord._axisDic = new Dictionary<int, GearData.GearAxisData>();
                    operateRecord._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn), relaAxisData);
                }
                GearHelpManager.Instance.AddOperateRecord(operateRecord);

                if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting) {
                    GearHelpManager.Instance.GearOperateBase.PlayAutoRot();
                }

                #region "将齿轮选中表现"
                GearHelpManager.Instance.GearOperateBase.SetNewSelectObj(wheelAddded);
                #endregion "将齿轮选中表现"
                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                #region add-extra
                PlayTaskData.Instance.UseCheckExtra((int)mineData._gearType);
                #endregion

                //使用了市场中的道具之后，会打开PlayPanel，播放声音的时候，PlayPanel的mutex发生混乱，导致了这里的声音不能被播放
                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), _mutex: false);
            }
        } else {
            // On a rejected drop auto rotation is resumed with different arguments from the
            // successful path.
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting) {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, false);
            }
        }
        PlayTipBallMove.ReRun();
        // Auto-drag mode re-enables camera dragging and restores the OperateGear state after every
        // drop, placed or not.
        if (GearHelpManager.Instance._autoDragGear) {
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
        }
        // Clearing _relaColumn and _draging ends the drag; Drag and EndDrag return early until the
        // next successful BeginDrag.
        _relaColumn = null;
        _draging = false;
        if (GearDelArea.Instance != null)
            GearDelArea.Instance.OnPointerExit(null);
        ClearErrorInfo();
        GearHelpManager.Instance.PageBase.CancelEspecialMode();
        #endregion

        #region "完成当前的操作任务"
        // Only a placed wheel that met the condition reports the tutorial event with true; every
        // other outcome reports it without the flag.
        if (isLevelFinish) {
            if (poseSatisfied) {
                PlayTutorialManager.Instance.CompleteOneEvent(true);
            } else {
                PlayTutorialManager.Instance.CompleteOneEvent();
            }
        } else {
            PlayTutorialManager.Instance.CompleteOneEvent();
        }
        #endregion
        if (changelayer)
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        // Resetting to 0 makes the next drag read the layer from the camera again.
        _currentLayer = 0;
        PlayTipBallMove.ResetAllTipBall(false);
    }

    /// <summary>
    /// Hides the error tip and restores each highlighted wheel: wheels on the current layer get
    /// their normal material, others get material 0. Destroyed entries are skipped and the list is
    /// emptied.
    /// </summary>
    private void ClearErrorInfo() {
        if (_currentLayer.Equals(0)) {
            _currentLayer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
        }
        GearHelpManager.Instance.GearInfoBase.HideErrorTip();
        foreach (var error in _errorList) {
            if (error != null) {
                if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(error)._layer == _currentLayer) {
                    GearMatUse.ResetNormalMatByObj(error.transform, true);
                } else {
                    GearMatUse.SetMatByObj(error.transform, 0);
                }
            }
        }
        _errorList.Clear();
    }

    /// <summary>
    /// Runs the entry action for the new state, then always resets _timer and stores the state, so
    /// this assignment happens after any nested call.
    /// </summary>
    void SetFocusState(FocusState state) {
        switch (state) {
            case FocusState.Check:
                // Entering Check needs _relaColumn set, because InitFocusData reads its position;
                // callers enter Check only when an axis is present.
                InitFocusData();
                break;
            case FocusState.CheckFail:
                if (_relaColumn == null) {
                    SetFocusState(FocusState.CheckHoldAxis);
                }
                break;
            case FocusState.CheckSucceed:
                // The focus data is rebuilt once the camera has moved to the axis, since the old
                // screen positions no longer match; level 6 also reports a tutorial event then.
                PlayCameraCtl.Instance.BeginFocusAxis(_relaColumn, _cameraLastPos, delegate {
                    InitFocusData();
                    if (PlaySelectLevelNode.CurrentLevel.Equals(Level.level_6)) {
                        PlayTutorialManager.Instance.CompleteOneEvent(true);
                    }
                });
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(false);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(false);
                break;
            case FocusState.Recovery:
                // Restores the camera rotation saved in BeginDrag and shows the baffle and tip
                // ball hidden on CheckSucceed.
                PlayCameraCtl.Instance.EndFocusAxis(_cameraLastQua);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetBaffleActive(true);
                PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetTipballActive(true);
                break;
        }
        _timer = 0f;
        _focusState = state;
    }

    /// <summary>
    /// Each layer point takes the axis's local x and y and a z equal to that layer child's local z
    /// plus the look-at object's world z. Only the first two layers' screen Y is cached, because
    /// FocusAxis treats everything below the second threshold as the third layer.
    /// </summary>
    void InitFocusData() {
        Transform lookAtTrans = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform;
        float firstLocalZ = lookAtTrans.FindChild("First").localPosition.z + lookAtTrans.position.z;
        float secondZocalZ = lookAtTrans.FindChild("Second").localPosition.z + lookAtTrans.position.z;
        float thirdZocalZ = lookAtTrans.FindChild("Third").localPosition.z + lookAtTrans.position.z;

        _relaColumnV2 = new Vector2(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y);
        _firstLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, firstLocalZ);
        _SecondLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, secondZocalZ);
        _thirdLayerWorldPos = new Vector3(_relaColumnV2.x, _relaColumnV2.y, thirdZocalZ);
        _firstLayerScreenY = Camera.main.WorldToScreenPoint(_firstLayerWorldPos).y;
        _secondLayerScreenY = Camera.main.WorldToScreenPoint(_SecondLayerWorldPos).y;
    }

    /// <summary>
    /// Called every frame while layer shift is on; only three states do work here, the rest wait
    /// for Drag or EndDrag.
    /// </summary>
    void CheckFocus() {
        switch (_focusState) {
            case FocusState.CheckHoldAxis:
                // Holding over an axis for longer than CameraSwitchTimeDelay seconds enters Check;
                // e.g. with 0.5 the switch happens on the first frame past 0.5 seconds of
                // continuous hold.
                if (_relaColumn != null && (!InputUtils.OnReleased(0))) {
                    _checkHoldAxisTimer += Time.deltaTime;
                    _timer += Time.deltaTime;
                    if (_checkHoldAxisTimer > ExploreConstantData.Instance.CameraSwitchTimeDelay) {
                        SetFocusState(FocusState.Check);
                    }
                } else {
                    _checkHoldAxisTimer = 0f;
                    _timer = 0f;
                }
                break;
            case FocusState.Check:
                // Losing the axis or releasing the finger cancels the check and goes back to
                // waiting for a new hold.
                if (_relaColumn != null && (!InputUtils.OnReleased(0))) {
                    _timer += Time.deltaTime;
                    SwichAxis();
                } else {
                    SetFocusState(FocusState.CheckHoldAxis);
                }
                break;
            case FocusState.CheckSucceed:
                FocusAxis();
                break;
        }
    }

    /// <summary>
    /// Chooses a layer from the touch height against the cached thresholds, moves gear and shadow
    /// onto the axis in that layer and re-runs the fit check for it.
    /// </summary>
    void FocusAxis() {

        Vector2 touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0f, Screen.height * PlayConstantData.Instance.DragOffsetUp);
        //1层的y是否在上层的y的上面
        _currentLayer = 0;
        // Because _currentLayer was just set to 0, the inequality tests always pass and only the Y
        // thresholds choose; e.g. with first at 800 and second at 500, a touch at 600 gives layer
        // 4 and one at 300 gives layer 6.
        if (touchPos.y > _firstLayerScreenY && _currentLayer != 2) {
            #region "激活对应的_firstLayerWorldPos"
            _currentLayer = 2;
            Transform layer_one = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineObj.transform.SetParent(layer_one);
            _mineShadow.transform.SetParent(layer_one);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
            #endregion
        } else if (touchPos.y > _secondLayerScreenY && _currentLayer != 4) {
            #region "激活对应的_SecondLayerWorldPos"
            _currentLayer = 4;
            Transform layer_two = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineObj.transform.SetParent(layer_two);
            _mineShadow.transform.SetParent(layer_two);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
            #endregion
        } else if (_currentLayer != 6) {
            #region "激活对应的_thirdLayerWorldPos"
            _currentLayer = 6;
            Transform layer_three = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineObj.transform.SetParent(layer_three);
            _mineShadow.transform.SetParent(layer_three);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
            #endregion
        }
        GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        // Both objects are now children of the chosen layer, so local x and y from the axis with z
        // 0 put them on the axis within that layer.
        Vector3 worldPos = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0f);
        _mineObj.transform.localPosition = worldPos;
        _mineShadow.transform.localPosition = worldPos;
        _mineObj.transform.localRotation = Quaternion.identity;
        _mineShadow.transform.localRotation = Quaternion.identity;



        Vector3 inputPos = _mineShadow.transform.position;

        _addNearMatchList.Clear();
        ClearErrorInfo();
        // The flag is set true just before the test, so the match always runs and then overwrites
        // it with the real result.
        _localization = true;
        if (_localization) {
            GearModuleManager.AdjustGearResult result = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch,
            true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
            _localization = result._isAdjust;
            _addNearMatchList = result._relaList;

            if (!_localization) {
                GearHelpManager.Instance.GearInfoBase.ShowErrorTip(result._reason);
            }
        }
        // Over the delete area both objects are hidden rather than destroyed, so they reappear
        // when the finger leaves it.
        _mineObj.SetActive(!GearDelArea._delete);
        _mineShadow.SetActive(!GearDelArea._delete);
        ChgLocalization();
    }

    /// <summary>
    /// Moves only the shadow to the layer whose projected axis point is nearest the touch, keeping
    /// the gear under the finger, then re-checks the fit.
    /// </summary>
    void SwichAxis() {

        Vector2 touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0f, Screen.height * PlayConstantData.Instance.DragOffsetUp);
        float maxDistance = ExploreConstantData.Instance.SwitchRadiusRange * Screen.height;
        maxDistance = 5000f;

        // Projected points get z 0 so the distance is measured in screen pixels only.
        Vector3 firstLayer = Camera.main.WorldToScreenPoint(_firstLayerWorldPos);
        Vector3 secondLayer = Camera.main.WorldToScreenPoint(_SecondLayerWorldPos);
        Vector3 thirdLayer = Camera.main.WorldToScreenPoint(_thirdLayerWorldPos);

        firstLayer.z = 0f;
        secondLayer.z = 0f;
        thirdLayer.z = 0f;

        float firstLayerDis = Vector3.Distance(touchPos, firstLayer);
        float secondLayerDis = Vector3.Distance(touchPos, secondLayer);
        float thirdLayerDis = Vector3.Distance(touchPos, thirdLayer);

        // The nearest point must be strictly nearer than both others, so on a tie no layer
        // changes; e.g. distances 120, 80 and 200 pick layer 4 unless it is already current.
        if (firstLayerDis < secondLayerDis && firstLayerDis < thirdLayerDis && (firstLayerDis < maxDistance) && _currentLayer != 2) {

            _currentLayer = 2;
            Transform layer_one = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("First");
            _mineShadow.transform.SetParent(layer_one);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            // Each real layer change resets _timer.
            _timer = 0f;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        } else if (secondLayerDis < firstLayerDis && secondLayerDis < thirdLayerDis && (secondLayerDis < maxDistance) && _currentLayer != 4) {

            _currentLayer = 4;
            Transform layer_second = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Second");
            _mineShadow.transform.SetParent(layer_second);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            _timer = 0f;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        } else if (thirdLayerDis < firstLayerDis && thirdLayerDis < secondLayerDis && (thirdLayerDis < maxDistance) && _currentLayer != 6) {

            _currentLayer = 6;
            Transform layer_three = GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.FindChild("Third");
            _mineShadow.transform.SetParent(layer_three);
            GearUIUtils.ShowOneChild(_mineObj.transform.FindChild("Obj"), _currentLayer / 2 - 1);
            GearUIUtils.ShowOneChild(_mineShadow.transform.FindChild("Obj"), _currentLayer / 2 - 1);

            _timer = 0f;
            GearHelpManager.Instance.GearOperateBase.SelectLayer(_currentLayer);
        }
        
        // Whether or not the layer changed, the shadow is snapped onto the axis in its current
        // parent and checked again.
        Vector3 worldPos = new Vector3(_relaColumn.transform.localPosition.x, _relaColumn.transform.localPosition.y, 0f);
        _mineShadow.transform.localPosition = worldPos;
        _mineShadow.transform.localRotation = Quaternion.identity;

        Vector3 inputPos = _mineShadow.transform.position;

        _addNearMatchList.Clear();
        ClearErrorInfo();
        _localization = true;
        if (_localization) {
            GearModuleManager.AdjustGearResult result = GearModuleManager.MatchGearWheel(_mineShadow, _mineObj, _relaColumn, ref _nearMathch,
            true, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, _currentLayer);
            _localization = result._isAdjust;
            _addNearMatchList = result._relaList;

            if (!_localization) {
                GearHelpManager.Instance.GearInfoBase.ShowErrorTip(result._reason);
            }
        }

        _mineObj.SetActive(!GearDelArea._delete);
        _mineShadow.SetActive(!GearDelArea._delete);
        ChgLocalization();
    }

    /// <summary>
    /// Expects "axis-layer", e.g. "3-4" requires axis 3 on layer 4. Text without a '-' throws
    /// IndexOutOfRangeException and a non-integer part throws FormatException.
    /// </summary>
    public void SetCondition(string s) {
        var temp = s.Split('-');
        _conditionAxis = int.Parse(temp[0]);
        _conditionLayer = int.Parse(temp[1]);
    }
}
