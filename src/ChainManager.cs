/*
 * Lets the player draw a chain between gears on the current layer by dragging from gear to gear,
 * checks each straight segment against the rules of a valid loop, and commits the finished loop to
 * the gear database. It also builds the visible chain from stretched bar models plus short arc
 * pieces around each gear rim, and animates a chain by scrolling its texture offsets.
 * BeginDrawChain hands control to the DrawChain operate state, whose registered action DrawChain
 * routes press, hold and release to MouseDown, MouseMove and MouseUp. _drawDatas holds one entry
 * per visited gear in chain order, and _leaveGearPos holds the point where each segment leaves its
 * gear. Snapping back onto the first gear commits the chain through AddToGearData; the next
 * release then closes the drawing session through EndDrawChain and the success callback. Texture
 * scrolling runs from Update while _isRotateChain is set, using per-chain speeds passed to
 * BeginRotateChain.
 */
using DG.Tweening;
using Random = UnityEngine.Random;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngineInternal;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Miroza.UI;

public class ChainManager : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and cleared in OnDestroy; when several instances exist, the one that woke
    /// last is the one reached through this field.
    /// </summary>
    public static ChainManager Instance;

    /// <summary>
    /// Loaded in Start; each straight chain segment is one instance of this prefab, stretched along
    /// its local x axis by SetChainModel.
    /// </summary>
    private GameObject _chainPrefab;
    /// <summary>
    /// Loaded in Start; GenerateArcLink places many short instances of this prefab to trace the
    /// part of the chain that wraps around a gear.
    /// </summary>
    private GameObject _arcLinkPrefab;

    /// <summary>
    /// NotBegin means no drag is in progress, HoverGear means the pointer is still over the gear
    /// last added to _drawDatas, and Drawing means a live segment follows the pointer away from
    /// that gear.
    /// </summary>
    private enum DrawState
    {
        NotBegin = 0,
        HoverGear = 1,
        Drawing = 2,
    }

    /// <summary>
    /// Wheel indices of the gears on the current layer, reloaded whenever drawing starts or the
    /// layer changes; CheckGear looks for snap targets in it and HasLineCrossCircle treats its
    /// gears as obstacles.
    /// </summary>
    private List<int> _gearList = new List<int>();

    private ChainManager.DrawState _drawState;
    /// <summary>
    /// Gear the live segment has snapped to, or null while it is still following the pointer; when
    /// it equals the first gear in _drawDatas, CheckFinishDraw reports the loop as closed.
    /// </summary>
    private GameObject _currentSuctionGear;

    /// <summary>
    /// Layer-local point where the pointer first left the start gear; the resets assign a zero
    /// vector, and MouseMove's HoverGear branch records a new point only while the field still
    /// equals Vector3.zero.
    /// </summary>
    private Vector3 _beginLeaveGearPos = new Vector3();
    /// <summary>
    /// One point per segment, parallel to _drawDatas; the last entry is where the segment being
    /// drawn starts, and MouseMove keeps moving it to the tangent point that faces the pointer.
    /// </summary>
    private List<Vector3> _leaveGearPos = new List<Vector3>();

    /// <summary>
    /// Read by FindTagentType, where a non-empty list makes its last entry the reference point in
    /// place of the current leave point; every reset clears it.
    /// </summary>
    private List<Vector3> _suctionPos = new List<Vector3>();

    /// <summary>
    /// One entry per gear in chain order: _gear is the gear, _line the straight segment leaving it
    /// and _chainModle that segment's model; index 0 is the start gear and the last entry is the
    /// gear being drawn from.
    /// </summary>
    private List<GearData.ChainData> _drawDatas = new List<GearData.ChainData>();

    /// <summary>
    /// Matched against child object names under the "First" layer in MouseUp to count how many such
    /// gears level 9 contains.
    /// </summary>
    private readonly string _twelveName = "TwelveGear(Clone)";
    /// <summary>
    /// While true the Drawing branch of MouseMove moves the live segment and looks for a gear to
    /// snap to; CheckGear clears it before Suction runs, each rejected snap sets it again, and
    /// InitChain sets it when the next segment starts.
    /// </summary>
    private bool isCheckSuction = false;

    /// <summary>
    /// Set by BeginDrawChain and invoked at most once, after a successful release, then cleared.
    /// </summary>
    private Action _succeedCallback;

    /// <summary>
    /// Cached result of CheckFinishDraw; it is only rewritten while _drawDatas has a first gear, so
    /// with an empty list the previous result is returned.
    /// </summary>
    private bool _finishDraw = false;
    /// <summary>
    /// Set by BackLastChain after a rejected snap; while it is set MouseMove does not search for a
    /// new gear until the pointer has moved off _backOffGear.
    /// </summary>
    private bool isBackLastChain = false;
    /// <summary>
    /// The gear whose snap was undone by BackLastChain; HoverSuctionGear compares the gear under
    /// the pointer with it.
    /// </summary>
    private GameObject _backOffGear;

    /// <summary>
    /// Speed per chain index for chains scrolled every frame by RotateChain; BeginRotateChain with
    /// type 0 replaces it.
    /// </summary>
    private Dictionary<int, float> _rotateChainManual = new Dictionary<int, float>();
    /// <summary>
    /// Like the manual table but filled through type 1, and RotateChain inverts its direction while
    /// GearOperateBase.IsReverse is set.
    /// </summary>
    private Dictionary<int, float> _rotateChainAuto = new Dictionary<int, float>();
    /// <summary>
    /// Filled through type 2 and used only by RotateEscapeChain, which Update never calls.
    /// </summary>
    private Dictionary<int, float> _rotateChainEscape = new Dictionary<int, float>();

    /// <summary>
    /// Gates the per-frame RotateChain call in Update; Begin and GoOn set it, Pause and End clear
    /// it.
    /// </summary>
    private bool _isRotateChain = false;

    /// <summary>
    /// Arc pieces keyed by chain index; GenerateArcLink rebuilds the whole table and DestroyArcLink
    /// removes one chain's pieces.
    /// </summary>
    private Dictionary<int, List<GameObject>> _arcLink = new Dictionary<int, List<GameObject>>();

    void Awake()
    {
        // Set in Awake so other components can reach the manager from their own Start.
        Instance = this;
    }

    void OnDestroy()
    {
        // Cleared so that code running after destruction finds null instead of a destroyed
        // component.
        Instance = null;
    }

    // Use this for initialization
    void Start()
    {
        // Both prefabs are loaded once here; every chain or arc model later comes from these two
        // references.
        _chainPrefab = ResourceLoadUtils.Load<GameObject>("Play/ChainTempBar", false);
        _arcLinkPrefab = ResourceLoadUtils.Load<GameObject>("Play/ChainArcLink", false);
        // DrawChain is handed to the state controller as the action for the DrawChain state;
        // nothing in this class calls it directly.
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.DrawChain, DrawChain);
    }

    // Update is called once per frame
    void Update()
    {
        // Chain textures scroll only while the flag is set; BeginDrawChain pauses scrolling so
        // drawn segments stay still during editing.
        if (_isRotateChain)
            RotateChain();
    }

    /// <summary>
    /// Every case of the switch is empty, so the only effect is storing the new state.
    /// </summary>
    private void SetDrawState(DrawState state)
    {
        switch (state)
        {
            case DrawState.NotBegin:
                break;
            case DrawState.Drawing:
                break;
            case DrawState.HoverGear:
                break;
        }
        _drawState = state;
    }

    [UnityEngine.ContextMenu("TestFunction")]
    public void TestFunction()
    {

    }

    /// <summary>
    /// The page switches to chain mode and rotation pauses at once, while the operate-state change,
    /// the gear list reload and the draft reset are deferred into the callback passed to
    /// OnDragGear; the success callback is stored immediately.
    /// </summary>
    public void BeginDrawChain(Action callback = null)
    {
        GearHelpManager.Instance.PageBase.DrawChainMode();
        PauseRotateChain();
        // Input is handled only after this callback has switched to the DrawChain state, because
        // DrawChain is the action registered for that state.
        GearHelpManager.Instance.CameraOperateBase.OnDragGear(() =>
        {
            GearHelpManager.Instance.GearOperateBase.ChangeGearOperateState(GearOperateStateController.GearOperateState.DrawChain);
            GearHelpManager.Instance.CameraOperateBase.DragOther = true;
            _gearList = GearHelpManager.Instance.GearDataBase.GetCurrentLayerGears();
            ResetFailDrawState();
        });
        _succeedCallback = callback;
    }

    /// <summary>
    /// Runs only while in chain-drawing mode: it drops the partial chain and reloads the gear list
    /// so snapping and obstacle checks use the newly selected layer.
    /// </summary>
    public void ReSelectLayerInChainMode()
    {
        if (GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain))
        {
            _drawDatas.Clear();
            _suctionPos.Clear();
            _leaveGearPos.Clear();
            _beginLeaveGearPos = new Vector3();
            DestroyChain(_drawDatas);
            GearHelpManager.Instance.CameraOperateBase.DragOther = true;
            _gearList = GearHelpManager.Instance.GearDataBase.GetCurrentLayerGears();
            ResetFailDrawState();
        }
    }

    /// <summary>
    /// Leaves chain mode: the models of any unfinished segments are destroyed, all draft lists are
    /// cleared, and the camera callback restores the gear-operating state and cancels the page's
    /// special mode.
    /// </summary>
    public void EndDrawChain()
    {
        // On the success path MouseUp has already emptied _drawDatas through ResetCompleteState,
        // so this call leaves the committed segment models in place.
        DestroyChain(_drawDatas);
        _drawDatas.Clear();
        _suctionPos.Clear();
        _leaveGearPos.Clear();
        _beginLeaveGearPos = new Vector3();
        GearHelpManager.Instance.CameraOperateBase.EndDragGear(() =>
        {
            GearHelpManager.Instance.GearOperateBase.ChangeGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            GearHelpManager.Instance.PageBase.CancelEspecialMode();
        });
        // Called on every exit from chain mode, whether the chain was finished or abandoned.
        PlayTipBallMove.ReRun();
    }

    /// <summary>
    /// One branch per call, checked in the order press, hold, release for pointer 0, so a frame
    /// that reports a press never runs the move or release handling.
    /// </summary>
    private void DrawChain()
    {
        if (InputUtils.OnPressed(0))
        {
            MouseDown();
        }
        else if (InputUtils.OnHeld(0))
        {
            MouseMove();
        }
        else if (InputUtils.OnReleased(0))
        {
            MouseUp();
        }
    }

    /// <summary>
    /// Starts a chain on the gear under the pointer; the new entry holds only the gear, while its
    /// line and model are filled in once the pointer leaves the gear.
    /// </summary>
    private void MouseDown()
    {
        GameObject gear = FindGear();

        // A gear the database already reports as belonging to a chain cannot start a new one.
        if (GearHelpManager.Instance.GearDataBase.ContainsChain(gear))
            return;

        if (gear != null)
        {
            GearData.ChainData data = new GearData.ChainData();
            data._gear = gear;
            _drawDatas.Add(data);
            SetDrawState(DrawState.HoverGear);
        }
    }

    /// <summary>
    /// In HoverGear the method waits for the pointer to leave the current gear and then creates the
    /// live segment; in Drawing it moves that segment's free end to the pointer and, unless a snap
    /// was just undone, checks whether the end reaches another gear.
    /// </summary>
    private void MouseMove()
    {
        switch (_drawState)
        {
            case DrawState.NotBegin:
                break;
            case DrawState.Drawing:
                // The touch point is raised by a tenth of the screen height so the segment end is
                // drawn above the finger, then taken to world space and into the current layer's
                // local space, the same space as gear positions and chain lines.
                Vector2 touchPos = InputUtils.GetTouchPosition(0) + new Vector2(0, Screen.height * 0.1f);
                Vector3 currentMousePos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(touchPos);
                currentMousePos = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.InverseTransformPoint(currentMousePos);
                if (isCheckSuction)
                {
                    // With fewer than two entries GetLastDrawData returns a fresh object, and the
                    // _gear null test below uses that to detect the first segment.
                    GearData.ChainData lastData = GetLastDrawData();
                    GearData.ChainData currentDrawData = GetCurrentDrawData();
                    GearData.ChainLine lastLine = lastData._line;
                    Vector3 crossLastChain = new Vector3();
                    // For the first segment the winding sign comes from where the pointer left the
                    // start gear compared with where it is now, both seen from the gear centre;
                    // for later segments it comes from the previous segment as it arrives at the
                    // current gear.
                    if (lastData._gear == null)
                        crossLastChain = -Vector3.Cross(_beginLeaveGearPos - currentDrawData._gear.transform.localPosition,
                            currentMousePos - currentDrawData._gear.transform.localPosition);
                    else
                    {
                        Vector3 v1 = lastLine.EndPoint - currentDrawData._gear.transform.localPosition;
                        Vector3 v2 = lastLine.EndPoint - lastLine.StartPoint;
                        crossLastChain = -Vector3.Cross(v1, v2);
                    }

                    Vector3 v = currentMousePos - lastLine.EndPoint;
                    Vector3 currentLast = lastLine.EndPoint - lastLine.StartPoint;
                    // When the pointer swings to the other side of the previous segment, or on the
                    // first segment, the start of the live segment slides to the tangent point
                    // facing the pointer, with the winding sign choosing between the two possible
                    // tangents; otherwise it stays where the previous segment arrived.
                    if (Vector3.Cross(currentLast, v).z * crossLastChain.z < 0 ||
                        lastData._gear == null)
                    {
                        SetChainModel(GetCurrentDrawData()._chainModle, GetTangent(GetCurrentGear(), currentMousePos, crossLastChain.z), currentMousePos);
                        // Keeps the stored leave point on the tangent so FindTagentType and the
                        // next snap start from the point actually drawn.
                        SetCurrentMouseLeavePos(GetTangent(GetCurrentGear(), currentMousePos, crossLastChain.z));
                    }
                    else
                    {
                        SetChainModel(GetCurrentDrawData()._chainModle, lastLine.EndPoint, currentMousePos);
                    }

                    // After an undone snap the search stays off until the pointer is no longer
                    // over the gear that was backed out of, so that gear is not snapped again
                    // straight away.
                    if (isBackLastChain)
                    {
                        if (!HoverSuctionGear())
                        {
                            _currentSuctionGear = null;
                            isBackLastChain = false;
                        }
                    }
                    else
                    {
                        CheckGear(currentMousePos);
                    }
                }
                break;
            case DrawState.HoverGear:
                // Only the first departure from the start gear records _beginLeaveGearPos; later
                // gears get their leave point from Suction, so the list is filled here only while
                // it is empty.
                if (!HoverCurrentGear())
                {
                    if (_beginLeaveGearPos.Equals(Vector3.zero))
                    {
                        _beginLeaveGearPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(InputUtils.GetTouchPosition(0));
                        _beginLeaveGearPos = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.InverseTransformPoint(_beginLeaveGearPos);
                        if (_leaveGearPos.Count.Equals(0))
                            _leaveGearPos.Add(_beginLeaveGearPos);
                    }
                    // Creates the model for the segment leaving the current gear before switching
                    // to Drawing, so the Drawing branch always has a model to move.
                    InitChain();
                    SetDrawState(DrawState.Drawing);
                }

                break;
        }
    }

    /// <summary>
    /// Both HoverGear and Drawing evaluate the release; the state always returns to NotBegin, so
    /// the next press starts a new chain.
    /// </summary>
    private void MouseUp()
    {
        switch (_drawState)
        {
            case DrawState.NotBegin:
                break;
            case DrawState.HoverGear:
            case DrawState.Drawing:
                if (CheckFinishDraw())
                {
                    // The draft lists are cleared without destroying models before EndDrawChain
                    // runs, so the committed chain keeps its segments.
                    ResetCompleteState();
                    EndDrawChain();
                    if (_succeedCallback != null)
                    {
                        _succeedCallback();
                        _succeedCallback = null;
                    }

                    PlayTutorialManager.Instance.CompleteOneEvent(true);

                    // On level 9 the tutorial continues only when exactly two children of the
                    // "First" object carry the name held in _twelveName.
                    if (PlaySelectLevelNode.CurrentLevel.Equals(Level.level_9))
                    {
                        Transform firstLayer = PlayCameraCtl.Instance._lookAtObj.FindChild("First");
                        int count = 0;
                        for (int i = 0; i < firstLayer.childCount; i++)
                        {
                            if (firstLayer.GetChild(i).name == _twelveName)
                            {
                                count += 1;
                            }
                        }
                        if (count == 2)
                        {
                            PlayTutorialManager.Instance.StartTutorial9_2(PlayCameraCtl.Instance._tutorial, null);
                        }
                    }
                }
                else
                {
                    // An unfinished chain is discarded entirely: its segment models are destroyed
                    // and the lists cleared.
                    ResetFailDrawState();
                    PlayTutorialManager.Instance.CompleteOneEvent(false);
                }
                break;
        }
        SetDrawState(DrawState.NotBegin);
    }

    /// <summary>
    /// Destroying has to come before clearing, because DestroyChain walks the list that
    /// ResetCompleteState empties.
    /// </summary>
    private void ResetFailDrawState()
    {
        DestroyChain(_drawDatas);
        ResetCompleteState();
    }

    /// <summary>
    /// Resets the draft without touching any models; used after success, when the segment models
    /// now belong to the committed chain.
    /// </summary>
    private void ResetCompleteState()
    {
        _currentSuctionGear = null;
        _drawDatas.Clear();
        _suctionPos.Clear();
        _leaveGearPos.Clear();
        _beginLeaveGearPos = new Vector3();
    }

    /// <summary>
    /// 销毁齿轮连线队列的模型
    /// </summary>
    /// <param name="list"></param>
    public void DestroyChain(List<GearData.ChainData> list)
    {
        // Destroys only the models; the entries stay in the list, so callers clear it themselves.
        // Unity carries out Destroy at the end of the current frame.
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i]._chainModle != null)
                Destroy(list[i]._chainModle);
        }
    }

    /// <summary>
    /// The loop is closed when the gear currently snapped to is the start gear; for example, after
    /// drawing A to B to C and snapping from C back to A, both are A and the result is true.
    /// </summary>
    private bool CheckFinishDraw()
    {
        GameObject beginGear = GetBeginGear();
        if (beginGear != null)
        {
            _finishDraw = beginGear.Equals(_currentSuctionGear);
        }
        return _finishDraw;
    }

    #region 滑动时生成连线/吸附齿轮/更新连线状态
    /// <summary>
    /// Creates the live segment from the current leave point to the pointer under the current layer
    /// and attaches it to the last entry, then switches on pointer tracking and snap checks.
    /// </summary>
    private void InitChain()
    {
        GearData.ChainData data = GetCurrentDrawData();

        Vector3 currentMousePos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(InputUtils.GetTouchPosition(0));
        currentMousePos = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.InverseTransformPoint(currentMousePos);
        data._chainModle = InstantiateChainModel(GetCurrentMouseLeavePos(), currentMousePos, GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);

        SetDrawData(data);
        isCheckSuction = true;
    }

    /// <summary>
    /// Outside the DrawChain state no gear is reported, so a press cannot start a chain.
    /// </summary>
    private GameObject FindGear()
    {
        if (!GearOperateStateController.IsCurrentState(GearOperateStateController.GearOperateState.DrawChain))
            return null;
        return Raycast();
    }

    /// <summary>
    /// A gear is snapped to when the pointer lies in a thin band around its internal radius: with r
    /// = 3 (r² = 9) a distance of 3.2 gives 10.24, a difference of 1.24 under 2, so it snaps, while
    /// 3.4 gives 11.56 and does not. The first match in _gearList order wins, and the band narrows
    /// as radii grow.
    /// </summary>
    private void CheckGear(Vector3 mousePos)
    {
        for (int i = 0; i < _gearList.Count; i++)
        {
            GearData.GearWheelData gearData = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(_gearList[i]);
            // The gear being drawn from is skipped so the live segment cannot snap back onto its
            // own gear.
            if (GetCurrentGear().Equals(gearData._relaWheelGo))
                continue;
            float internalRadius = GearModuleManager.GetInternalRadiusByGear(gearData._relaWheelGo);

            if (Mathf.Abs((mousePos - gearData._gearPos).sqrMagnitude - internalRadius * internalRadius) < 2f)
            {
                // Tracking stops before Suction runs; each rejection branch in Suction switches it
                // back on.
                isCheckSuction = false;
                _currentSuctionGear = gearData._relaWheelGo;
                Suction(mousePos);
                break;
            }
        }
    }

    /// <summary>
    /// Replaces the free-ended live segment with a common tangent between the current gear and the
    /// snapped gear, runs it through a series of checks, and either accepts it or releases the
    /// snap.
    /// </summary>
    private void Suction(Vector3 mousePos)
    {
        GearData.GearWheelData current = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GetCurrentGear());
        GearData.GearWheelData next = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(_currentSuctionGear);

        // All four tangents are computed so FindTagentType can choose among them.
        Dictionary<GearData.CommonTangentType, GearData.ChainLine> lines = GetAllCommonTangent(current, next);

        GearData.CommonTangentType type = FindTagentType(lines, next, mousePos);

        GearData.ChainLine line = lines[type];

        GearData.ChainData currentData = GetCurrentDrawData();
        // GetCommonTangent starts each line on the gear with the larger external radius; when the
        // current gear has the smaller internal radius the line is reversed, so the segment runs
        // from the current gear toward the snapped one.
        if (GearModuleManager.GetInternalRadiusByGear(current._relaWheelGo) < GearModuleManager.GetInternalRadiusByGear(next._relaWheelGo))
            currentData._line = new GearData.ChainLine(line.EndPoint, line.StartPoint);
        else
            currentData._line = line;

        // The checks run in order, and only the first failure acts: a winding reversal also undoes
        // the last snap, while crossing a motor or axis, crossing another chain, passing through
        // another gear, landing on rim already wrapped, or reusing the snapped gear wrongly just
        // release the snap so tracking continues.
        if (!Reasonable(currentData._line, mousePos))
        {
            // BackLastChain reads _currentSuctionGear into _backOffGear, so it has to run before
            // the field is cleared on the next line.
            BackLastChain();
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else if (ChainCrossMotorOrAxis(currentData))
        {
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else if (CurrentChainCrossOtherChain(currentData))
        {
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else if (HasLineCrossCircle(line))
        {
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else if (SuctionChainReasonable(currentData._line.EndPoint))
        {
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else if (!SuctionGearReasonable(currentData._line))
        {
            _currentSuctionGear = null;
            isCheckSuction = true;
        }
        else
        {
            // The arrival point on the snapped gear becomes the leave point from which the next
            // segment starts.
            _leaveGearPos.Add(currentData._line.EndPoint);

            currentData._tangentType = type;
            SetDrawData(currentData);

            // The model is refitted exactly onto the chosen tangent, so it no longer follows the
            // pointer.
            SetChainModel(currentData._chainModle, currentData._line.StartPoint, currentData._line.EndPoint);

            // When the snap reaches the start gear the chain is committed and its arcs rebuilt;
            // the state is left as it is and tracking stays off, so the segment stays fixed until
            // release, where MouseUp finds CheckFinishDraw still true.
            if (CheckFinishDraw())
            {
                AddToGearData();
                GenerateArcLink();
            }
            else
            {
                // Otherwise the snapped gear becomes the new current gear, and once the pointer
                // leaves it the HoverGear branch of MouseMove starts the next segment from the
                // leave point added above.
                GearData.ChainData data = new GearData.ChainData();
                data._gear = _currentSuctionGear;
                _drawDatas.Add(data);
                SetDrawState(DrawState.HoverGear);
            }
        }
    }

    /// <summary>
    /// Chooses the tangent type: same-side positions call for an outer tangent and opposite sides
    /// for an inner one, and between left and right the one whose point on the current gear lies
    /// nearer the reference point wins.
    /// </summary>
    private GearData.CommonTangentType FindTagentType(Dictionary<GearData.CommonTangentType, GearData.ChainLine> lines, GearData.GearWheelData suctionGear, Vector3 suctionPos)
    {
        // The reference point is the last entry of _suctionPos when that list has any, otherwise
        // the point where the segment currently leaves its gear.
        Vector3 currentLeavePos = _suctionPos.Count > 0 ? _suctionPos[_suctionPos.Count - 1] : GetCurrentMouseLeavePos();
        GearData.GearWheelData currentGear = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GetCurrentGear());
        // If the reference point and the snap point lie on the same side of the line through the
        // two gear centres, the chain does not cross between the gears, so an outer tangent is
        // used.
        if (ChainUtils.PointsSameSideOfLine(currentLeavePos, suctionPos, currentGear._gearPos, suctionGear._gearPos))
        {
            GearData.ChainLine outerLeft = lines[GearData.CommonTangentType.OuterLeft];
            GearData.ChainLine outerRight = lines[GearData.CommonTangentType.OuterRight];
            // GetCommonTangent puts the gear with the larger radius at StartPoint, so StartPoint
            // lies on the current gear when it is not the smaller one; otherwise EndPoint does.
            if (GearModuleManager.GetInternalRadiusByGear(GetCurrentGear()) >= GearModuleManager.GetInternalRadiusByGear(suctionGear._relaWheelGo))
            {
                float length1 = (outerLeft.StartPoint - currentLeavePos).sqrMagnitude;
                float length2 = (outerRight.StartPoint - currentLeavePos).sqrMagnitude;
                // Ties go to the left tangent: with squared distances 4 and 1 the result is
                // OuterRight, and with 2 and 2 it is OuterLeft.
                return length1 > length2 ? GearData.CommonTangentType.OuterRight : GearData.CommonTangentType.OuterLeft;
            }
            else
            {
                float length1 = (outerLeft.EndPoint - currentLeavePos).sqrMagnitude;
                float length2 = (outerRight.EndPoint - currentLeavePos).sqrMagnitude;
                return length1 > length2 ? GearData.CommonTangentType.OuterRight : GearData.CommonTangentType.OuterLeft;
            }
        }
        else
        {
            GearData.ChainLine innerLeft = lines[GearData.CommonTangentType.InnerLeft];
            GearData.ChainLine innerRight = lines[GearData.CommonTangentType.InnerRight];
            if (GearModuleManager.GetInternalRadiusByGear(GetCurrentGear()) >= GearModuleManager.GetInternalRadiusByGear(suctionGear._relaWheelGo))
            {
                float length1 = (innerLeft.StartPoint - currentLeavePos).sqrMagnitude;
                float length2 = (innerRight.StartPoint - currentLeavePos).sqrMagnitude;
                return length1 > length2 ? GearData.CommonTangentType.InnerRight : GearData.CommonTangentType.InnerLeft;
            }
            else
            {
                float length1 = (innerLeft.EndPoint - currentLeavePos).sqrMagnitude;
                float length2 = (innerRight.EndPoint - currentLeavePos).sqrMagnitude;
                return length1 > length2 ? GearData.CommonTangentType.InnerRight : GearData.CommonTangentType.InnerLeft;
            }
        }
    }

    /// <summary>
    /// 将当前DrawData加入到GearManager中
    /// </summary>
    private void AddToGearData()
    {
        // Commits the draft loop to the database, records an undoable add operation for it,
        // restores the current selection, saves in free levels, and plays the chain sound.
        GearHelpManager.Instance.GearDataBase.AddGearChain(_drawDatas);
        // The new chain's index is taken as the last entry of the start gear's chain list after
        // AddGearChain has run.
        List<int> endChainIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(_drawDatas[0]._gear)._relaChainList;

        Dictionary<int, List<GearData.ChainData>> chainDic = new Dictionary<int, List<GearData.ChainData>>();
        // The record gets its own copy of the list, so clearing _drawDatas afterwards does not
        // empty it.
        chainDic.Add(endChainIndex[endChainIndex.Count - 1], new List<GearData.ChainData>(_drawDatas));

        GearData.OperateRecord recordChain = new GearData.OperateRecord();
        recordChain._isAdd = true;
        recordChain._wheelIndex = -1;
        recordChain._chainDic = chainDic;
        GearHelpManager.Instance.AddOperateRecord(recordChain);

        // The selection is reapplied only when the selected object is a gear on the current layer.
        if (GearHelpManager.Instance._select != null)
        {
            GearData.GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(GearHelpManager.Instance._select);
            if (data != null && data._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
            {
                GearHelpManager.Instance.GearOperateBase.SetNewSelectObj(GearHelpManager.Instance._select);
            }
        }

        if (PlayTaskData.Instance.IsFreeLevel())
            GearHelpManager.Instance.GearDataBase.Save();

        AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Chain"), false);

        // The tip-ball reset runs only when the current page is the gear play page, and only after
        // a delay.
        if (PageManager.Instance.CurrentPage is GearPlayPage)
            StartCoroutine(DelayResetTipBall());
    }

    /// <summary>
    /// Waits half a second, then runs the tip-ball reset button's click listeners as if it had been
    /// pressed.
    /// </summary>
    private IEnumerator DelayResetTipBall()
    {
        yield return new WaitForSeconds(0.5f);
        PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._tipBallReset.GetComponent<Button>().onClick.Invoke();
    }

    /// <summary>
    /// Returns true when the segment touches or crosses a motor base or a gear axis; any result
    /// from CircleInSegment other than Leave counts as a hit.
    /// </summary>
    private bool ChainCrossMotorOrAxis(GearData.ChainData data)
    {
        // Both segment ends are lifted to the z of the current gear's parent, so the segment sits
        // at the same depth as the obstacles it is tested against.
        float z = data._gear.transform.parent.localPosition.z;
        Vector3 pos1 = data._line.StartPoint + Vector3.forward * z;
        Vector3 pos2 = data._line.EndPoint + Vector3.forward * z;

        // Motor bases are checked only when the current layer index is not 2, and each motor's z
        // is set to the segment's z before the test.
        List<int> motors = GearHelpManager.Instance.GearDataBase.GetAllMotor();
        for (int i = 0; i < motors.Count; i++)
        {
            GearData.GearSpecialObjData motorData = GearHelpManager.Instance.GearDataBase.GetGearSpecialDataByIndex(motors[i]);
            float radius = GearModuleManager.GetExternalRadiusByGear(motorData._relaObj.GetComponent<CylinderMeshGenerator>()._type);
            //检测是否与电机底座相撞
            if (GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() != 2)
            {
                Vector3 posMotor = motorData._relaObj.transform.localPosition;
                posMotor.z = pos1.z;
                if (!ChainUtils.CircleInSegment(posMotor, radius, pos1, pos2).Equals(CircleRelaLine.Leave))
                    return true;
            }
        }

        // Axes are checked on every layer, using the same axis radius for all of them.
        List<int> gearAxis = GearHelpManager.Instance.GearDataBase.GetAllGearAxis();
        for (int i = 0; i < gearAxis.Count; i++)
        {
            GearData.GearAxisData axisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByIndex(gearAxis[i]);
            Vector3 posGearAxis = axisData._axisPos + Vector3.forward * z;
            if (!ChainUtils.CircleInSegment(posGearAxis, GearModuleManager._axisRadius, pos1, pos2).Equals(CircleRelaLine.Leave))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the segment crosses any segment of a committed chain or any other fitted
    /// segment of the draft.
    /// </summary>
    private bool CurrentChainCrossOtherChain(GearData.ChainData data)
    {
        float z = data._gear.transform.parent.localPosition.z;
        Vector3 pos1 = data._line.StartPoint + Vector3.forward * z;
        Vector3 pos2 = data._line.EndPoint + Vector3.forward * z;
        foreach (var chain in GearHelpManager.Instance.GearDataBase.GetAllGearChain().Values)
        {
            if (chain.Count == 0)
                continue;
            // Each committed chain is placed at the depth of its own first gear's parent.
            float zAnother = chain[0]._gear.transform.parent.localPosition.z;
            for (int i = 0; i < chain.Count; i++)
            {
                // The z of every stored segment is set to zero in place before that chain's depth
                // is added.
                chain[i]._line.StartPoint.z = 0;
                chain[i]._line.EndPoint.z = 0;
                Vector3 pos3 = chain[i]._line.StartPoint + Vector3.forward * zAnother;
                Vector3 pos4 = chain[i]._line.EndPoint + Vector3.forward * zAnother;
                if (ChainUtils.SegMentIntersect(pos1, pos2, pos3, pos4))
                    return true;
            }
        }

        // Draft segments are compared with the new segment in layer space; the new segment skips
        // itself by line equality.
        for (int i = 0; i < _drawDatas.Count; i++)
        {
            if (data._line.Equals(_drawDatas[i]._line))
                continue;
            // Entries whose line has both ends at zero have no fitted segment yet and are left
            // out.
            if (_drawDatas[i]._line.StartPoint.Equals(Vector3.zero) && _drawDatas[i]._line.EndPoint.Equals(Vector3.zero))
                continue;
            if (ChainUtils.SegMentIntersect(data._line.StartPoint, data._line.EndPoint, _drawDatas[i]._line.StartPoint, _drawDatas[i]._line.EndPoint))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Rejects a segment that would reverse the direction the chain wraps around the current gear;
    /// with fewer than two entries there is no previous segment and everything passes.
    /// </summary>
    private bool Reasonable(GearData.ChainLine line, Vector3 suctionPos)
    {
        if (_drawDatas.Count > 1)
        {
            GearData.ChainData currentData = GetCurrentDrawData();

            GearData.ChainData lastData = GetLastDrawData();
            GearData.ChainLine lastLine = lastData._line;
            // The previous segment's winding sign is taken where it arrives at the current gear,
            // and the new segment's where it leaves it; the z of each cross product gives the
            // sign.
            Vector3 v1 = lastLine.EndPoint - currentData._gear.transform.localPosition;
            Vector3 v2 = lastLine.EndPoint - lastLine.StartPoint;
            Vector3 crossLastChain = Vector3.Cross(v1, v2);

            Vector3 v3 = line.StartPoint - currentData._gear.transform.localPosition;
            Vector3 v4 = line.EndPoint - line.StartPoint;
            Vector3 crossCurrent = Vector3.Cross(v3, v4);

            // Opposite signs mean the chain would turn back on itself around this gear.
            if (crossCurrent.z * crossLastChain.z < 0)
            {
                return false;
            }
            // A zero product means one segment is degenerate or passes through the centre, and it
            // is accepted without the crossing test.
            if (crossCurrent.z * crossLastChain.z == 0)
            {
                return true;
            }

            // Same winding is still rejected if the new segment crosses the previous one.
            return !ChainUtils.SegMentIntersect(lastData._line.StartPoint, lastData._line.EndPoint, line.StartPoint, line.EndPoint);
        }
        return true;
    }

    /// <summary>
    /// Limits how often a gear is visited and makes a revisited gear keep the chain's winding
    /// direction.
    /// </summary>
    private bool SuctionGearReasonable(GearData.ChainLine line)
    {
        // The snapped gear is not appended yet, so a count above one means a gear other than the
        // start gear already appears twice in the draft and takes no more.
        if (_currentSuctionGear != _drawDatas[0]._gear && HasLineCount(_currentSuctionGear) > 1)
            return false;
        // A gear not yet in the draft needs no winding check.
        GearData.ChainData data = GetDrawDataByGameObject(_currentSuctionGear);
        if (data == null)
            return true;

        GearData.ChainLine suctionLine = data._line;
        Vector3 v1 = suctionLine.EndPoint - suctionLine.StartPoint;
        Vector3 v2 = suctionLine.StartPoint - _currentSuctionGear.transform.localPosition;
        Vector3 currentCross = Vector3.Cross(v2, v1);

        Vector3 beforeV1 = line.EndPoint - line.StartPoint;
        Vector3 beforeV2 = line.EndPoint - _currentSuctionGear.transform.localPosition;
        Vector3 lastCross = Vector3.Cross(beforeV2, beforeV1);

        // The segment first leaving this gear and the new segment arriving at it must wrap the
        // same way; a zero product is accepted.
        return currentCross.z * lastCross.z >= 0;
    }

    /// <summary>
    /// Returns true, which rejects the snap, when the new contact point falls inside an arc of the
    /// snapped gear's rim that an existing pair of segments already wraps.
    /// </summary>
    private bool SuctionChainReasonable(Vector3 suctionPoint)
    {
        List<StructUtils.Tuple<GearData.ChainLine, GearData.ChainLine>> lines = ChainUtils.GetChainPointByGameObject(_currentSuctionGear);
        for (int i = 0; i < lines.Count; i++)
        {
            Vector3 center = _currentSuctionGear.transform.localPosition;
            //遍历当前齿轮,判断当前连接点是否已经被其他连接线使用过了,如果使用过则计算当前点与旧的使用过的线之间的夹角		
            //如果被使用过则计算此次连线与线之间的夹角                
            float slope1 = -Mathf.Sign(Vector3.Cross(lines[i]._item1.StartPoint - center, lines[i]._item1.EndPoint - lines[i]._item1.StartPoint).z);
            // The wrapped arc runs from _item1.StartPoint to _item2.EndPoint around the centre in
            // the winding direction from slope1; when the cross product's sign disagrees, the
            // angle is taken as 360 minus the unsigned angle.
            float orientation1 = Vector3.Cross(lines[i]._item1.StartPoint - center, lines[i]._item2.EndPoint - center).z;
            float angle1 = 0;
            if (orientation1 * slope1 > 0)
                angle1 = Vector3.Angle(lines[i]._item1.StartPoint - center, lines[i]._item2.EndPoint - center);
            else
                angle1 = 360 - Vector3.Angle(lines[i]._item1.StartPoint - center, lines[i]._item2.EndPoint - center);

            float orientation2 = Vector3.Cross(lines[i]._item1.StartPoint - center, suctionPoint - center).z;
            float angle2 = 0;
            if (orientation2 * slope1 > 0)
                angle2 = Vector3.Angle(lines[i]._item1.StartPoint - center, suctionPoint - center);
            else
                angle2 = 360 - Vector3.Angle(lines[i]._item1.StartPoint - center, suctionPoint - center);

            // For example, if an existing pair wraps 120° and the new point lies 45° along the
            // same direction, 45 < 120 and the snap is rejected; at 200° it is allowed.
            if (angle2 < angle1)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true when the segment touches or crosses any gear on the layer other than the gear
    /// it leaves and the gear it snaps to.
    /// </summary>
    private bool HasLineCrossCircle(GearData.ChainLine line)
    {
        GearData.GearWheelData currentSuctionGear = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(_currentSuctionGear);
        for (int i = 0; i < _gearList.Count; i++)
        {
            if (_gearList[i].Equals(GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(GetCurrentDrawData()._gear)) ||
                _gearList[i].Equals(GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(currentSuctionGear._relaWheelGo)))
            {
                continue;
            }
            if (!ChainUtils.CircleInSegment(_gearList[i], line.StartPoint, line.EndPoint).Equals(CircleRelaLine.Leave))
                return true;
        }

        return false;
    }

    private bool ChainCrossGearWheel(GearData.ChainLine line)
    {
        for (int i = 0; i < _gearList.Count; i++)
        {
            if (ChainUtils.CircleInSegment(_gearList[i], line.StartPoint, line.StartPoint).Equals(CircleRelaLine.Intersect))
                return false;
        }
        return true;
    }
    #endregion

    #region 射线
    /// <summary>
    /// 回退吸附齿轮
    /// </summary>
    private void BackLastChain()
    {
        // Undoes the last snap: the live segment's model is destroyed and the last leave point and
        // entry are removed, each list keeping at least one item, so the previous segment becomes
        // the live one again and follows the pointer.
        GearData.ChainData data = GetCurrentDrawData();
        Destroy(data._chainModle);

        BackMouseLeavePos();
        BackDrawData();

        // Remembered so that MouseMove holds off new snaps until the pointer has left this gear.
        _backOffGear = _currentSuctionGear;
        isBackLastChain = true;
        SetDrawState(DrawState.Drawing);
    }

    private bool HoverGear()
    {
        return Raycast() != null;
    }

    /// <summary>
    /// Compares references, so it is true only while the ray hits the exact gear being drawn from.
    /// </summary>
    private bool HoverCurrentGear()
    {
        return Raycast() == GetCurrentGear();
    }

    private bool HoverSuctionGear()
    {
        return Raycast() == _backOffGear;
    }

    /// <summary>
    /// Returns the first gear wheel on the current layer hit by a ray from the pointer, or null.
    /// The single raycast is a quick test, and RaycastAll then lists every hit because the nearest
    /// one may belong to another layer or not be a wheel.
    /// </summary>
    private GameObject Raycast()
    {
        Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition(0));
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("9")))
        {
            RaycastHit[] hits = Physics.RaycastAll(ray, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("9"));
            if (hits.Length > 0)
            {
                GameObject result = null;
                for (int i = 0; i < hits.Length; i++)
                {
                    // Hit colliders are expected two levels below the gear root, which carries the
                    // CylinderMeshGenerator; objects of any other type are skipped.
                    if (hits[i].transform.parent.parent.gameObject.GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                        continue;
                    // RaycastAll does not sort its hits by distance, so this picks the first
                    // qualifying hit in array order.
                    if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(hits[i].transform.parent.parent.gameObject)._layer == GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                    {
                        result = hits[i].transform.parent.parent.gameObject;
                        break;
                    }
                }

                return result;
            }
        }
        return null;
    }

    #endregion

    #region 辅助方法
    /// <summary>
    /// Writes over the last entry, and does nothing when the list is empty.
    /// </summary>
    private void SetDrawData(GearData.ChainData data)
    {
        if (_drawDatas.Count > 0)
            _drawDatas[_drawDatas.Count - 1] = data;
    }

    /// <summary>
    /// 回退DrawData
    /// </summary>
    private void BackDrawData()
    {
        // The start gear's entry is never removed.
        if (_drawDatas.Count > 1)
            _drawDatas.RemoveAt(_drawDatas.Count - 1);
    }

    private GameObject GetCurrentGear()
    {
        if (_drawDatas.Count > 0)
            return _drawDatas[_drawDatas.Count - 1]._gear;
        return null;
    }

    private GameObject GetBeginGear()
    {
        if (_drawDatas.Count > 0)
            return _drawDatas[0]._gear;
        return null;
    }

    /// <summary>
    /// When the list is empty a fresh object is returned that is not stored, so changes made to it
    /// are lost.
    /// </summary>
    private GearData.ChainData GetCurrentDrawData()
    {
        if (_drawDatas.Count > 0)
            return _drawDatas[_drawDatas.Count - 1];
        return new GearData.ChainData();
    }

    /// <summary>
    /// Returns the entry before the current one, or a fresh unstored object when the chain has
    /// fewer than two entries.
    /// </summary>
    private GearData.ChainData GetLastDrawData()
    {
        if (_drawDatas.Count > 1)
            return _drawDatas[_drawDatas.Count - 2];
        return new GearData.ChainData();
    }

    /// <summary>
    /// Index of the first entry whose gear equals go, or -1.
    /// </summary>
    private int DrawDataContainGear(GameObject go)
    {
        for (int i = 0; i < _drawDatas.Count; i++)
        {
            if (_drawDatas[i]._gear.Equals(go))
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Zero vector when no leave point has been recorded.
    /// </summary>
    private Vector3 GetCurrentMouseLeavePos()
    {
        if (_leaveGearPos.Count > 0)
            return _leaveGearPos[_leaveGearPos.Count - 1];
        return new Vector3();
    }

    /// <summary>
    /// Replaces the last leave point in place, and does nothing on an empty list.
    /// </summary>
    private void SetCurrentMouseLeavePos(Vector3 v)
    {
        if (_leaveGearPos.Count > 0)
            _leaveGearPos[_leaveGearPos.Count - 1] = v;
    }

    /// <summary>
    /// The first leave point, on the start gear, is never removed.
    /// </summary>
    private void BackMouseLeavePos()
    {
        if (_leaveGearPos.Count > 1)
            _leaveGearPos.RemoveAt(_leaveGearPos.Count - 1);
    }
    #endregion

    #region 连线旋转
    /// <summary>
    /// Type 0, 1 or 2 replaces the manual, auto or escape table with the caller's dictionary (the
    /// reference, not a copy); any other type only switches scrolling on.
    /// </summary>
    public void BeginRotateChain(Dictionary<int, float> rotateData, int type)
    {
        switch (type)
        {
            case 0:
                _rotateChainManual = rotateData;
                break;
            case 1:
                _rotateChainAuto = rotateData;
                break;
            case 2:
                _rotateChainEscape = rotateData;
                break;
        }
        _isRotateChain = true;
    }

    public void PauseRotateChain()
    {
        _isRotateChain = false;
    }

    public void GoOnRotateChain()
    {
        _isRotateChain = true;
    }

    /// <summary>
    /// Clear empties the stored dictionaries, which are the same objects the caller passed in; the
    /// escape table is left untouched.
    /// </summary>
    public void EndRotateChain()
    {
        _isRotateChain = false;
        _rotateChainManual.Clear();
        _rotateChainAuto.Clear();
    }

    /// <summary>
    /// Scrolls every segment of each listed chain by its speed. The direction sign is worked out
    /// once per chain from its first segment and that segment's gear, then applied to all its
    /// segments.
    /// </summary>
    public void RotateChain()
    {
        foreach (var rotateData in _rotateChainManual)
        {
            List<GearData.ChainData> dataList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(rotateData.Key);
            if (dataList == null)
                continue;
            // The endpoint of the first segment that lies farther from its gear's centre than the
            // internal radius is used as the contact point, and StartPoint is preferred.
            var point = (dataList[0]._line.StartPoint - dataList[0]._gear.transform.localPosition).magnitude >
                GearModuleManager.GetInternalRadiusByGear(dataList[0]._gear) ? dataList[0]._line.StartPoint : dataList[0]._line.EndPoint;
            Vector3 v1 = point - dataList[0]._gear.transform.localPosition;
            Vector3 v2 = dataList[0]._line.StartPoint - dataList[0]._line.EndPoint;
            // The sign of the cross product between the contact radius and the reversed segment
            // gives the scroll direction.
            float dir = Mathf.Sign(Vector3.Cross(v1, v2).z);

            float transRotate = dir * rotateData.Value;

            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i]._chainModle == null)
                    continue;
                Renderer renderer = dataList[i]._chainModle.transform.FindChild("Obj/Texture").GetComponent<Renderer>();
                if (renderer == null)
                    return;
                // The offset changes by speed times direction each second: a speed of 2 with
                // direction -1 at a 0.02 s frame raises x by 0.04.
                Vector2 textureOffset = renderer.material.mainTextureOffset;
                textureOffset.x -= transRotate * Time.deltaTime;
                renderer.material.mainTextureOffset = textureOffset;
            }
        }

        foreach (var rotateData in _rotateChainAuto)
        {
            List<GearData.ChainData> dataList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(rotateData.Key);
            if (dataList == null)
                continue;
            var point = (dataList[0]._line.StartPoint - dataList[0]._gear.transform.localPosition).magnitude >
                GearModuleManager.GetInternalRadiusByGear(dataList[0]._gear) ? dataList[0]._line.StartPoint : dataList[0]._line.EndPoint;
            Vector3 v1 = point - dataList[0]._gear.transform.localPosition;
            Vector3 v2 = dataList[0]._line.StartPoint - dataList[0]._line.EndPoint;
            float dir = Mathf.Sign(Vector3.Cross(v1, v2).z);

            float transRotate = dir * rotateData.Value;

            // Auto chains reverse their scroll while the operate state reports reverse mode.
            if (GearHelpManager.Instance.GearOperateBase.IsReverse)
                transRotate *= -1;

            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i]._chainModle == null)
                    continue;
                Renderer renderer = dataList[i]._chainModle.transform.FindChild("Obj/Texture").GetComponent<Renderer>();
                if (renderer == null)
                    return;
                Vector2 textureOffset = renderer.material.mainTextureOffset;
                textureOffset.x -= transRotate * Time.deltaTime;
                renderer.material.mainTextureOffset = textureOffset;
            }
        }
    }

    /// <summary>
    /// Same scrolling as RotateChain for the escape table, with speeds scaled by times; it is not
    /// called from Update, so the caller drives it every frame.
    /// </summary>
    public void RotateEscapeChain(float times)
    {
        foreach (var rotateData in _rotateChainEscape)
        {
            List<GearData.ChainData> dataList = GearHelpManager.Instance.GearDataBase.GetGearChainDataByIndex(rotateData.Key);
            if (dataList == null)
                continue;
            var point = (dataList[0]._line.StartPoint - dataList[0]._gear.transform.localPosition).magnitude >
                GearModuleManager.GetInternalRadiusByGear(dataList[0]._gear) ? dataList[0]._line.StartPoint : dataList[0]._line.EndPoint;
            Vector3 v1 = point - dataList[0]._gear.transform.localPosition;
            Vector3 v2 = dataList[0]._line.StartPoint - dataList[0]._line.EndPoint;
            float dir = Mathf.Sign(Vector3.Cross(v1, v2).z);

            // times multiplies the stored speed, so 0.5 halves the scroll rate and a negative
            // value turns it around.
            float transRotate = dir * rotateData.Value * times;

            for (int i = 0; i < dataList.Count; i++)
            {
                if (dataList[i]._chainModle == null)
                    continue;
                Renderer renderer = dataList[i]._chainModle.transform.FindChild("Obj/Texture").GetComponent<Renderer>();
                if (renderer == null)
                    return;
                Vector2 textureOffset = renderer.material.mainTextureOffset;
                textureOffset.x -= transRotate * Time.deltaTime;
                renderer.material.mainTextureOffset = textureOffset;
            }
        }
    }
    #endregion

    #region 生成连线模型
    /// <summary>
    /// 根据齿轮的连线数据生成连线的模型
    /// </summary>
    /// <param name="drawList"></param>
    public List<GameObject> GenerateModel(List<GearData.ChainData> drawList, List<int> correctLayer = null)
    {
        // Creates a model for each entry under its layer's parent, stores it on the entry and
        // returns the list. correctLayer, when given, supplies the layer for each index and needs
        // at least as many items as drawList; otherwise entries without a gear are skipped.
        List<GameObject> result = new List<GameObject>();
        for (int i = 0; i < drawList.Count; i++)
        {
            int layer = 2;
            if (correctLayer != null && correctLayer.Count > 0)
            {
                layer = correctLayer[i];
            }
            else
            {
                if (drawList[i]._gear == null)
                    continue;
                layer = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(drawList[i]._gear)._layer;
            }

            Transform layerParent = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(layer).transform;
            drawList[i]._chainModle = InstantiateChainModel(drawList[i]._line, layerParent);
            result.Add(drawList[i]._chainModle);
        }
        return result;
    }

    /// <summary>
    /// One model per line, all under the same parent, returned in input order.
    /// </summary>
    private List<GameObject> GenerateModelByLine(List<GearData.ChainLine> lines, Transform layer)
    {
        List<GameObject> result = new List<GameObject>();
        for (int i = 0; i < lines.Count; i++)
        {
            result.Add(InstantiateChainModel(lines[i], layer));
        }
        return result;
    }

    private GameObject InstantiateChainModel(GearData.ChainLine line, Transform layer)
    {
        return InstantiateChainModel(line.StartPoint, line.EndPoint, layer);
    }

    /// <summary>
    /// The model is parented before it is fitted, because SetChainModel writes local position,
    /// rotation and scale relative to the layer.
    /// </summary>
    private GameObject InstantiateChainModel(Vector3 start, Vector3 end, Transform layer)
    {
        GameObject go = Instantiate(_chainPrefab);
        go.transform.SetParent(layer);
        SetChainModel(go, start, end);
        return go;
    }

    /// <summary>
    /// Places a bar between two layer-local points: it is centred at their midpoint with z zero,
    /// turned about z to run along start minus end, scaled on x to the length, and its texture is
    /// tiled by the same length. For start (0,0) and end (4,3), the centre is (2,1.5) and the
    /// length 5.
    /// </summary>
    private void SetChainModel(GameObject go, Vector3 start, Vector3 end)
    {
        if (go == null)
            return;
        Vector3 center = (end - start) * 0.5f + start;
        center.z = 0;
        go.transform.localPosition = center;

        go.transform.localRotation = Quaternion.Euler(0, 0, ChainUtils.GetAngle(Vector3.right, start - end));
        float distance = Vector3.Distance(start, end);
        go.transform.localScale = new Vector3(distance, 1, 1);

        Renderer renderer = go.transform.FindChild("Obj/Texture").GetComponent<Renderer>();
        // Tiling by length keeps the chain texture at the same density on short and long segments.
        renderer.material.mainTextureScale = new Vector2(distance, 1);
    }

    /// <summary>
    /// Destroys every arc piece and rebuilds them for all chains in the database: for each gear of
    /// each chain, and each pair of segments meeting there, the wrapped arc is measured and filled
    /// with chord pieces of 20° each.
    /// </summary>
    public void GenerateArcLink()
    {
        // Clearing first means the Add at the end never meets an existing key.
        DestroyAllArcLink();
        Dictionary<int, List<GearData.ChainData>> gearData = GearHelpManager.Instance.GearDataBase.GetAllGearChain();
        foreach (KeyValuePair<int, List<GearData.ChainData>> data in gearData)
        {
            List<GameObject> arcs = new List<GameObject>();
            for (int j = 0; j < data.Value.Count; j++)
            {
                // Each tuple pairs two segments at this gear; the arc runs from _item1.StartPoint
                // to _item2.EndPoint.
                List<StructUtils.Tuple<GearData.ChainLine, GearData.ChainLine>> lines = ChainUtils.GetChainPointByGameObject(data.Value[j]._gear);
                int layer = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(data.Value[j]._gear)._layer;
                Transform layerParent = GearHelpManager.Instance.CameraOperateBase.GetLayerParent(layer).transform;
                Vector3 center = data.Value[j]._gear.transform.localPosition;
                for (int k = 0; k < lines.Count; k++)
                {
                    // The z sign of this cross product shows which way the chain wraps the gear,
                    // and it decides whether the unsigned angle or 360 minus it is the wrapped
                    // arc.
                    Vector3 dir = Vector3.Cross(lines[k]._item1.StartPoint - center, lines[k]._item1.EndPoint - lines[k]._item1.StartPoint);
                    int angle = 0;
                    if (dir.z < 0)
                    {
                        if (Vector3.Cross(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center).z > 0)
                            angle = (int)Vector3.Angle(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center);
                        else
                            angle = (int)(360 - Vector3.Angle(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center));
                    }
                    else
                    {
                        if (Vector3.Cross(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center).z > 0)
                            angle = (int)(360 - Vector3.Angle(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center));
                        else
                            angle = (int)Vector3.Angle(lines[k]._item1.StartPoint - center, lines[k]._item2.EndPoint - center);
                    }

                    int each = 20;
                    // Pieces round the angle up with one extra: 130° gives 130 / 20 + 1 = 7 pieces
                    // covering 140°, so the arc can overshoot by up to one step.
                    int count = angle / each + 1;

                    // Flipping z turns the rotation axis so that positive angles step around the
                    // rim in the chain's direction.
                    dir.z = -dir.z;
                    Vector3 prev = Quaternion.AngleAxis(0, dir) * (lines[k]._item1.StartPoint - center) + center;
                    for (int i = 1; i <= count; i++)
                    {
                        // Each step rotates the starting radius by another 20° around the centre;
                        // the piece is the chord between the previous and the next rim point.
                        Vector3 next = Quaternion.AngleAxis(each * i, dir) * (lines[k]._item1.StartPoint - center) + center;

                        GameObject go = Instantiate(_arcLinkPrefab);
                        go.transform.SetParent(layerParent);
                        // Pieces are placed, rotated and scaled like straight segments, centred on
                        // the chord's midpoint at z zero.
                        Vector3 start = Vector3.Lerp(prev, next, 0.5f);
                        start.z = 0.0f;
                        go.transform.localPosition = start;

                        go.transform.localRotation = Quaternion.Euler(0, 0, ChainUtils.GetAngle(Vector3.right, prev - next));
                        float distance = Vector3.Distance(prev, next);
                        go.transform.localScale = new Vector3(distance, 1, 1);

                        arcs.Add(go);

                        prev = next;
                    }
                }
            }
            // All pieces for one chain share one key, so DestroyArcLink can remove them together.
            _arcLink.Add(data.Key, arcs);
        }
    }

    /// <summary>
    /// Destroys every arc piece and empties the table.
    /// </summary>
    public void DestroyAllArcLink()
    {
        foreach (var list in _arcLink.Values)
        {
            for (int i = 0; i < list.Count; i++)
            {
                Destroy(list[i]);
            }
        }
        _arcLink.Clear();
    }

    /// <summary>
    /// Does nothing when the chain has no arc pieces.
    /// </summary>
    public void DestroyArcLink(int index)
    {
        if (_arcLink.ContainsKey(index))
        {
            var l = _arcLink[index];
            for (int i = 0; i < l.Count; i++)
                Destroy(l[i]);
            _arcLink.Remove(index);
        }
    }
    #endregion

    #region 获得连线
    /// <summary>
    /// 计算任意多个齿轮所绘制出的外公切线
    /// </summary>
    /// <param name="gears"></param>
    /// <returns></returns>
    public List<GearData.ChainLine> GetChains(List<int> gears)
    {
        // Returns the outer tangents that bound all the given gears: every ordered pair is tried,
        // and both outer tangents are kept when IsOuterCommonTangent accepts them. With n gears
        // that is n(n-1) pairs.
        List<GearData.ChainLine> result = new List<GearData.ChainLine>();
        for (int i = 0; i < gears.Count; i++)
        {
            for (int j = 0; j < gears.Count; j++)
            {
                // A gear is never paired with itself.
                if (i.Equals(j))
                    continue;
                Dictionary<GearData.CommonTangentType, GearData.ChainLine> lines = GetAllCommonTangent(gears[i], gears[j]);
                GearData.ChainLine outerLeft = lines[GearData.CommonTangentType.OuterLeft];
                GearData.ChainLine outerRight = lines[GearData.CommonTangentType.OuterRight];
                if (IsOuterCommonTangent(outerLeft, gears))
                {
                    GearData.ChainLine anotherLine = new GearData.ChainLine(outerLeft.EndPoint, outerLeft.StartPoint);
                    // Each line is checked together with its reversed copy, so a tangent found
                    // from both (i, j) and (j, i) is kept only once.
                    if (!result.Contains(outerLeft) && !result.Contains(anotherLine))
                        result.Add(outerLeft);
                }
                if (IsOuterCommonTangent(outerRight, gears))
                {
                    GearData.ChainLine anotherLine = new GearData.ChainLine(outerRight.EndPoint, outerRight.StartPoint);
                    if (!result.Contains(outerRight) && !result.Contains(anotherLine))
                        result.Add(outerRight);
                }
            }
        }

        return result;
    }

    /// <summary>
    /// 获得两个齿轮间的四条公切线
    /// </summary>
    /// <param name="g1">第一个连线齿轮</param>
    /// <param name="g2">第二个连线齿轮</param>
    /// <returns>获得的公切线点集合</returns>
    private Dictionary<GearData.CommonTangentType, GearData.ChainLine> GetAllCommonTangent(GearData.GearWheelData g1, GearData.GearWheelData g2)
    {
        // Converts both wheels to their database indices and uses the index overload.
        return GetAllCommonTangent(GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(g1._relaWheelGo), GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(g2._relaWheelGo));
    }

    /// <summary>
    /// 获得两个齿轮的四条公切线
    /// </summary>
    /// <param name="g1"></param>
    /// <param name="g2"></param>
    /// <returns></returns>
    private Dictionary<GearData.CommonTangentType, GearData.ChainLine> GetAllCommonTangent(int g1, int g2)
    {
        // Each type is computed by its own call; the result is keyed by type so callers can index
        // it directly.
        GearData.ChainLine innerRight = GetCommonTangent(g1, g2, GearData.CommonTangentType.InnerRight);
        GearData.ChainLine innerLeft = GetCommonTangent(g1, g2, GearData.CommonTangentType.InnerLeft);
        GearData.ChainLine outerLeft = GetCommonTangent(g1, g2, GearData.CommonTangentType.OuterLeft);
        GearData.ChainLine outerRight = GetCommonTangent(g1, g2, GearData.CommonTangentType.OuterRight);

        Dictionary<GearData.CommonTangentType, GearData.ChainLine> lines = new Dictionary<GearData.CommonTangentType, GearData.ChainLine>();
        lines.Add(GearData.CommonTangentType.OuterLeft, outerLeft);
        lines.Add(GearData.CommonTangentType.OuterRight, outerRight);
        lines.Add(GearData.CommonTangentType.InnerLeft, innerLeft);
        lines.Add(GearData.CommonTangentType.InnerRight, innerRight);

        return lines;
    }

    /// <summary>
    /// Builds one common tangent between two gears. The larger gear by external radius becomes
    /// wheel1 and supplies StartPoint; the tangent points themselves use internal radii scaled by
    /// the groove factor.
    /// </summary>
    private GearData.ChainLine GetCommonTangent(int g1, int g2, GearData.CommonTangentType type)
    {
        GearData.GearWheelData wheel1 = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(g1);
        GearData.GearWheelData wheel2 = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(g2);

        //保证 g1 最大, 这样可以让内公切线的计算 半径求和 变成 半径求差
        float maxRadius1 = GearModuleManager.GetExternalRadiusByGear(wheel1);
        float maxRadius2 = GearModuleManager.GetExternalRadiusByGear(wheel2);
        // When both external radii are equal the gears keep their order, so g1 supplies
        // StartPoint.
        bool isSame = maxRadius1 == maxRadius2;
        if (!isSame && maxRadius1 < maxRadius2)
        {
            GearData.GearWheelData g = wheel1;
            wheel1 = wheel2;
            wheel2 = g;
        }

        GearData.ChainLine chainLine = new GearData.ChainLine();

        // Only the centre distance is used from this line.
        GearData.ChainLine line = new GearData.ChainLine(wheel1._gearPos, wheel2._gearPos);
        float distance = line.Distance();
        float r1 = GearModuleManager.GetInternalRadiusByGear(wheel1._relaWheelGo);
        float r2 = GearModuleManager.GetInternalRadiusByGear(wheel2._relaWheelGo);
        // The angle between the centre-to-centre line and the radius to the tangent point is
        // acos((r1 + r2) / d) for inner tangents and acos((r1 - r2) / d) for outer ones, converted
        // from radians to degrees. With r1 = 3, r2 = 1 and d = 4 that is 60° for the outer tangent
        // and 0° for the inner one.
        float angle = 0;
        switch (type)
        {
            case GearData.CommonTangentType.InnerLeft:
            case GearData.CommonTangentType.InnerRight:
                // If the circles overlap, (r1 + r2) / d exceeds 1 and Mathf.Acos returns NaN.
                angle = 57.29578f * Mathf.Acos((r1 + r2) / distance);
                break;
            case GearData.CommonTangentType.OuterLeft:
            case GearData.CommonTangentType.OuterRight:
                angle = 57.29578f * Mathf.Acos((r1 - r2) / distance);
                break;
        }
        // Rotating the wheel2-to-wheel1 vector by 180 ± angle is the same as rotating the
        // wheel1-to-wheel2 direction by ± angle.
        Vector3 tempLine = wheel1._gearPos - wheel2._gearPos;
        Vector3 offsetVectorLeftG1 =
            (Quaternion.AngleAxis(180 + angle, Vector3.forward) * tempLine).normalized *
            r1 * ChainUtils._grooveScale;
        Vector3 offsetVectorRightG1 =
            (Quaternion.AngleAxis(180 - angle, Vector3.forward) * tempLine).normalized *
            r1 * ChainUtils._grooveScale;
        Vector3 offsetLeftPointG1 = wheel1._gearPos + offsetVectorLeftG1;
        Vector3 offsetRightPointG1 = wheel1._gearPos + offsetVectorRightG1;

        Vector3 offsetVectorLeftHalfG1 =
            (Quaternion.AngleAxis(180 + angle, Vector3.forward) * tempLine).normalized *
            r1 * ChainUtils._grooveScale;
        Vector3 offsetVectorRightHalfG1 =
            (Quaternion.AngleAxis(180 - angle, Vector3.forward) * tempLine).normalized *
            r1 * ChainUtils._grooveScale;
        Vector3 offsetLeftHalfPointG1 = wheel1._gearPos + offsetVectorLeftHalfG1;
        Vector3 offsetRightHalfPointG1 = wheel1._gearPos + offsetVectorRightHalfG1;

        // The wheel2 offsets turn the wheel1-to-wheel2 direction by ∓angle for Left and Right, and
        // by 180 ± angle for the Half variants, so they point opposite to wheel1's.
        Vector3 tempLine2 = wheel2._gearPos - wheel1._gearPos;
        Vector3 offsetVectorLeftG2 =
            (Quaternion.AngleAxis(180 + 180 - angle, Vector3.forward) * tempLine2).normalized *
            r2 * ChainUtils._grooveScale;
        Vector3 offsetVectorRightG2 =
            (Quaternion.AngleAxis(180 - (180 - angle), Vector3.forward) * tempLine2).normalized *
            r2 * ChainUtils._grooveScale;
        Vector3 offsetLeftPointG2 = wheel2._gearPos + offsetVectorLeftG2;
        Vector3 offsetRightPointG2 = wheel2._gearPos + offsetVectorRightG2;

        Vector3 offsetVectorLeftHalfG2 =
            (Quaternion.AngleAxis(180 + angle, Vector3.forward) * tempLine2).normalized *
            r2 * ChainUtils._grooveScale;
        Vector3 offsetVectorRightHalfG2 =
            (Quaternion.AngleAxis(180 - angle, Vector3.forward) * tempLine2).normalized *
            r2 * ChainUtils._grooveScale;
        Vector3 offsetLeftHalfPointG2 = wheel2._gearPos + offsetVectorLeftHalfG2;
        Vector3 offsetRightHalfPointG2 = wheel2._gearPos + offsetVectorRightHalfG2;

        // Outer tangents pair radii pointing the same way on both gears, and inner tangents pair
        // opposite radii. With unit direction (1,0) and a 60° outer angle, OuterLeft uses the
        // radius direction (0.5, 0.866) at both gears.
        switch (type)
        {
            case GearData.CommonTangentType.InnerLeft:
                chainLine.StartPoint = offsetLeftPointG1;
                chainLine.EndPoint = offsetLeftHalfPointG2;
                break;
            case GearData.CommonTangentType.InnerRight:
                chainLine.StartPoint = offsetRightPointG1;
                chainLine.EndPoint = offsetRightHalfPointG2;
                break;
            case GearData.CommonTangentType.OuterLeft:
                chainLine.StartPoint = offsetLeftHalfPointG1;
                chainLine.EndPoint = offsetRightPointG2;
                break;
            case GearData.CommonTangentType.OuterRight:
                chainLine.StartPoint = offsetRightHalfPointG1;
                chainLine.EndPoint = offsetLeftPointG2;
                break;
        }

        return chainLine;
    }

    /// <summary>
    /// 根据连线特点和齿轮的关系，计算吸附齿轮时的吸附位置
    /// </summary>
    /// <param name="gear"></param>
    /// <param name="point"></param>
    /// <returns></returns>
    private Vector3 GetTangent(GameObject gear, Vector3 point, float dir)
    {
        // Finds the point on the gear's internal circle where a line from the given point touches
        // it. The radius to that point makes an angle of acos(r / d) with the line to the point,
        // and the sign of dir picks which side; with r = 2 and d = 4 the radius is turned by 60°.
        // A point inside the circle gives NaN.
        GearData.GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(gear);
        float radius = GearModuleManager.GetInternalRadiusByGear(data._relaWheelGo);

        //当前点到圆心
        Vector3 oppositeLine = point - data._gearPos;
        //当前点到圆心的距离
        float distance = oppositeLine.magnitude;
        //圆心到当前点与切线交点的角度
        float angle = Mathf.Acos(radius / distance) * 57.29578f * Mathf.Sign(dir);

        Vector3 lineToCircle = Quaternion.AngleAxis(angle, Vector3.forward) * oppositeLine;
        // The rotated direction is cut to the internal radius and moved back from the centre into
        // layer space.
        lineToCircle = lineToCircle.normalized * radius + data._gearPos;

        return lineToCircle;
    }

    private void DrawDebugLine(List<GearData.ChainLine> list)
    {
        for (int i = 0; i < list.Count; i++)
            UnityEngine.Debug.DrawLine(list[i].StartPoint, list[i].EndPoint, Color.red, 10f);
    }

    /// <summary>
    /// 检测是否为最外面的公切线
    /// </summary>
    /// <param name="line"></param>
    /// <returns></returns>
    private bool IsOuterCommonTangent(GearData.ChainLine line, List<int> gears)
    {
        // With exactly two gears both outer tangents qualify. Otherwise the line qualifies only if
        // no gear centre lies on one side while another lies on the other side (centres on the
        // line are ignored) and no gear circle intersects it.
        if (gears.Count.Equals(2))
            return true;

        int left = 0;
        int right = 0;
        for (int i = 0; i < gears.Count; i++)
        {
            GearData.GearWheelData data = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gears[i]);
            // A result of 1 counts toward the right, -1 toward the left, and 0 toward neither.
            switch (ChainUtils.GetPointAsLinePosition(data._gearPos, line.StartPoint, line.EndPoint))
            {
                case 1:
                    right++;
                    break;
                case 0:
                    break;
                case -1:
                    left++;
                    break;
            }
        }

        if (left.Equals(0) || right.Equals(0))
        {
            for (int i = 0; i < gears.Count; i++)
            {
                if (ChainUtils.CircleInLine(gears[i], line.StartPoint, line.EndPoint).Equals(CircleRelaLine.Intersect))
                {
                    return false;
                }
            }
            return true;
        }
        return false;
    }
    #endregion

    #region 碰撞检测
    /// <summary>
    /// Turns an ordered list of canvas points into a closed polygon: from each start point,
    /// following points are added while their slope from the start stays within 0.02 of the slope
    /// to the next point, and each run becomes one world-space edge. A final edge joins the last
    /// point back to the first, so at least two points are needed.
    /// </summary>
    private List<GearData.ChainLine> PointToLine(List<GameObject> list)
    {
        List<GearData.ChainLine> chainLine = new List<GearData.ChainLine>();
        int i = 0;
        while (i < list.Count - 1)
        {
            GearData.ChainLine line = new GearData.ChainLine();
            line.StartPoint = CanvasPointToWorld(list[i].transform.localPosition);
            // Slopes are compared against the start point, so a slow curve can stay in one run
            // until it drifts more than 0.02 from the first slope.
            float slopePrev = ChainUtils.GetSlope(line.StartPoint, list[i + 1].transform.localPosition);
            int j = 2;
            for (j = 2; j < list.Count - i; j++)
            {
                float slopeNext = ChainUtils.GetSlope(line.StartPoint, list[i + j].transform.localPosition);
                if (Mathf.Abs(slopeNext - slopePrev) < 0.02f)
                    continue;
                else
                {
                    line.EndPoint = CanvasPointToWorld(list[i + j - 1].transform.localPosition);
                    chainLine.Add(line);
                    break;
                }
            }

            // A run that reaches the end of the list ends at the last point.
            if (j.Equals(list.Count - i))
            {
                line.EndPoint = CanvasPointToWorld(list[i + j - 1].transform.localPosition);
                chainLine.Add(line);
            }
            // The next run starts at the point where this one ended, so consecutive edges share an
            // endpoint.
            i = i + j - 1;
        }
        GearData.ChainLine l = new GearData.ChainLine();
        l.StartPoint = CanvasPointToWorld(list[i].transform.localPosition);
        l.EndPoint = chainLine[0].StartPoint;
        chainLine.Add(l);
        return chainLine;
    }

    /// <summary>
    /// Point-in-polygon test by horizontal crossings: every edge spanning pos.y is counted as
    /// crossing on the right or the left of pos.x, and the point is inside only when both counts
    /// are odd; for a square around the point each side gives 1.
    /// </summary>
    private bool InnerPolygon(List<GearData.ChainLine> lines, Vector3 pos)
    {
        int pos1 = 0;
        int pos2 = 0;
        for (int i = 0; i < lines.Count; i++)
        {
            // Edges that lie along the horizontal through pos are counted as well.
            if ((lines[i].StartPoint.y >= pos.y && lines[i].EndPoint.y <= pos.y) || (lines[i].StartPoint.y <= pos.y && lines[i].EndPoint.y >= pos.y) || (lines[i].StartPoint.y == pos.y && lines[i].EndPoint.y == pos.y))
            {
                if (ChainUtils.GetIntersectPoint(lines[i].StartPoint, lines[i].EndPoint, pos.y) >= pos.x)
                {
                    pos2++;
                }
                else
                {
                    pos1++;
                }
            }
        }
        return pos2 % 2 == 1 && pos1 % 2 == 1;
    }
    #endregion

    #region 连线基础属性
    /// <summary>
    /// Returns the entry of the first visit to the gear, or null; SuctionGearReasonable compares
    /// against the segment leaving the gear at that visit.
    /// </summary>
    private GearData.ChainData GetDrawDataByGameObject(GameObject go)
    {
        for (int i = 0; i < _drawDatas.Count; i++)
        {
            if (_drawDatas[i]._gear.Equals(go))
                return _drawDatas[i];
        }
        return null;
    }

    /// <summary>
    /// Counts the draft entries for the gear, that is how many times the chain has visited it so
    /// far.
    /// </summary>
    private int HasLineCount(GameObject go)
    {
        int count = 0;
        for (int i = 0; i < _drawDatas.Count; i++)
        {
            if (_drawDatas[i]._gear.Equals(go))
                count++;
        }
        return count;
    }
    #endregion

    //状态栏与全局进行坐标转换
    public Vector3 WorldToCanvasPoint(Vector3 worldPos)
    {
        //先将世界坐标转换为视口坐标  
        Vector3 canvasPos_1 = Camera.main.WorldToViewportPoint(worldPos);

        //知道了画布尺寸  
        float UIRight = this.GetComponent<RectTransform>().rect.width;
        // The viewport position (0 to 1 on each axis) is scaled to this object's RectTransform
        // size and shifted so the centre is at zero: a viewport x of 0.75 on an 800-wide rect
        // gives 600 - 400 = 200.
        float UITop = this.GetComponent<RectTransform>().rect.height;

        //返回的就是UI坐标系下的画布位置  
        float canvasPosX = canvasPos_1.x * UIRight - UIRight * 0.5f;
        float canvasPosY = canvasPos_1.y * UITop - UITop * 0.5f;

        Vector3 canvasPos = new Vector3(canvasPosX, canvasPosY, 0);
        return canvasPos;
    }

    #region UI处理
    /// <summary>
    /// The input is treated as a screen point, whose z ScreenToWorldPoint takes as the distance
    /// from the camera; the resulting z is then replaced by the current layer parent's local z.
    /// </summary>
    public Vector3 CanvasPointToWorld(Vector3 canvasPoint)
    {
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(canvasPoint);
        worldPos.z = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform.localPosition.z;
        return worldPos;
    }
    #endregion
}
