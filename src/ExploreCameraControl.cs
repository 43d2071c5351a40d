/*
 * Drives the orthographic main camera of the explore view. Init hangs the camera under a new
 * "CameraParent" object, so panning and yaw move the parent while pitch places the camera on a
 * circle of radius _cameraDis in the parent's local space. ManualMove reads mouse or touch input
 * into the _moveType state machine and then acts on that state in the same call: Rotate, Pitching,
 * Translation or Zoom. Update runs the time-based motions independently each frame: auto move,
 * auto zoom, edge panning and focusing on one gear. Init must run first, since it builds the
 * parent, resolves scene objects and sets _inited, which ManualMove checks before doing anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Instance is assigned only inside Init, so it stays null until Init has run.
/// </summary>
public class ExploreCameraControl : MonoBehaviour,ICameraOperateBase {
    public static ExploreCameraControl Instance;

    #region 自由旋转镜头

    /// <summary>
    /// The axis a one-pointer drag locks to once it passes the start threshold; it stays locked
    /// until the next press resets it to None.
    /// </summary>
    public enum HoldType {
        None,
        Horizontal, //水平
        Vertical, //垂直
    }

    /// <summary>
    /// State read by ManualMove after input is processed; Disable makes ManualMove return before
    /// reading input, and it is set by MoveToPos with a callback, by AutoHorizontal and by
    /// SetDragEnableSts(false).
    /// </summary>
    public enum MoveType {
        Disable, //拖拽不可用
        Idle, //空闲
        CheckPress, //检测滑动
        Pitching, //俯仰
        Rotate, //旋转
        Translation, //平移
        Zoom, //缩放
    }

    private HoldType _holdType = HoldType.None;
    private MoveType _moveType = MoveType.Idle;

    private Camera _mainCamera;

    public Transform _cameraTransform;
    public Transform _cameraParentTransform;

    /// <summary>
    /// Sum of per-frame touch deltas while in CheckPress with no axis chosen; ManualMove compares
    /// its squared length with CameraStartRotateDis.
    /// </summary>
    private Vector2 _startMoveDelta; //第一次滑动量
    /// <summary>
    /// Previous pointer position that each drag step diffs against; every step rewrites it, so the
    /// deltas are per frame rather than per gesture.
    /// </summary>
    private Vector2 _lastMousePos;

    /// <summary>
    /// The press points serve the angle test that tells a pinch from a pan; the "last" points give
    /// the frame-to-frame change in distance between the fingers.
    /// </summary>
    private Vector2 _firstTouchPointPressPoint; //第一根手指初始点
    private Vector2 _secondTouchPointPressPoint; //第二根手指初始点
    private Vector2 _firstLastTouchPointPressPoint; //第一根手指初始点
    private Vector2 _secondLastTouchPointPressPoint; //第二根手指初始点
    /// <summary>
    /// Screen width over height, captured once in Init, for example 1920x1080 gives about 1.78; it
    /// is used for the parent offset and the edge-pan speed.
    /// </summary>
    private float _aspect;
    private Vector3 _cameraOffset;

    private bool _inited = false;

    #endregion

    private readonly int FirstTouchIndex = 0;
    private readonly int SecondTouchIndex = 1;
    private readonly int TwoTouchCounts = 2;
    private readonly int OneTouchCount = 1;

    private readonly float FingerAngle = 90f;

    /// <summary>
    /// Edge panning triggers within _edgeWidth pixels of a screen border and moves at
    /// _edgeMoveSpeed times _aspect world units per second.
    /// </summary>
    private bool _edge;
    private float _edgeWidth = 20;
    private float _edgeMoveSpeed = 20;

    private Vector3 _autoMovePos;
    private bool _autoMove;
    private float _autoMoveSpeed = 50;
    private Action _autoMoveCallback;
    private Action _levelUpAnimEnd;

    private bool _autoZoom;
    private float _autoZoomTarget;

    /// <summary>
    /// Degrees already turned by AutoHorizontal; the coroutine stops once this reaches its target
    /// angle.
    /// </summary>
    private float _sumAround;

    private bool _dragOther;

    private readonly int RightButton = 1;

    /// <summary>
    /// Radius of the camera's orbit around the parent in ChangeCameraPitching;
    /// SetCameraToDefaultPos overwrites it with 350.
    /// </summary>
    public float _cameraDis = 40f;
    private float _cameraSize = 50;
    /// <summary>
    /// Pitch in the range 0 to 1, where 0 is nearly top-down and 1 is level; ChangeCameraPitching
    /// turns it into an angle of (1 - value) * 90 degrees below the horizon.
    /// </summary>
    private float _verticalValue = 0.1f; //俯仰收拾值

    [HideInInspector]
    public Transform _lookAtObj = null;

    [HideInInspector]
    public int _currentLayerIndex = 0;

    [HideInInspector]
    public GameObject _columnParent = null;

    public void Init(Vector3 targetPos) {
        // The order matters: the parent must exist before SetCameraToDefaultPos, which skips its
        // work while the parent is null, and ChangeCameraPitching uses the _cameraDis and
        // _verticalValue that it sets.
        Instance = this;
        _aspect = (float) Screen.width / (float) Screen.height;
        _mainCamera = Camera.main;
        _mainCamera.orthographic = true;
        _mainCamera.orthographicSize = _cameraSize;
        _mainCamera.farClipPlane = 1000f;
        _cameraTransform = _mainCamera.transform;
        GameObject go = new GameObject();
        go.name = "CameraParent";
        _cameraParentTransform = go.transform;
        _cameraTransform.SetParent(_cameraParentTransform);
        // The parent sits CameraOffsetY above the ground and CameraOffsetY / _aspect behind it;
        // for example, an offset of 100 with aspect 2 gives (0, 100, -50).
        _cameraOffset = new Vector3(0, ExploreConstantData.Instance.CameraOffsetY,
            -ExploreConstantData.Instance.CameraOffsetY / _aspect);
        // A scene object named "GearParent" with a "Column" child must exist. Rotating it 90
        // degrees about x points its forward down the world y axis, which GetCurDis relies on.
        _lookAtObj = GameObject.Find("GearParent").transform;
        _lookAtObj.rotation = Quaternion.Euler(90f, 0f, 0f);
        _columnParent = _lookAtObj.FindChild("Column").gameObject;
        // ManualMove is handed to the state controller for the OperateGear state and AutoMove for
        // the Changing state, so input only reaches the camera through that controller.
        GearOperateStateController.Instance.RegisterStateAction(
            GearOperateStateController.GearOperateState.OperateGear,
            ManualMove);
        GearOperateStateController.Instance.RegisterStateAction(
            GearOperateStateController.GearOperateState.Changing,
            AutoMove);
        SetCurrentLayerIndex(2);
        SetCameraToDefaultPos();
        ChangeCameraPitching();
        // Assigned again because SetCameraToDefaultPos changed _cameraSize after the first
        // assignment.
        _mainCamera.orthographicSize = _cameraSize;
        _moveType = MoveType.CheckPress;
        _holdType = HoldType.None;
        // The main camera must carry a HighlightingEffect component, or this line throws.
        var obj = _mainCamera.GetComponent<HighlightingEffect>();
        obj.blurMinSpread = 0;
        obj.blurSpread = 2;
        obj._blurIntensity = 1;
        _inited = true;
    }

    // Update is called once per frame
    void Update() {
        // These checks are independent, so auto move, edge panning and focus motion can all move
        // the camera in the same frame.
        if (_autoMove) {
            AutoMoveToPos();
        }

        if (_autoZoom) {
            AutoZoomSize();
        }

        if (_edge) {
            EdgeMoveCamera();
        }

        if (_isMoveFocusAxis) {
            MoveFocusAxis();
        }
    }

    #region 输入处理

    /// <summary>
    /// PC镜头操作
    /// </summary>
    private void UseMouseInput() {
        // A left press starts a new gesture: it re-enables drag if DragOther was raised, clears
        // the chosen axis and accumulated delta, and enters CheckPress.
        if (Input.GetMouseButtonDown(0)) {
            if (DragOther) {
                SetDragEnableSts(true);
                DragOther = false;
            }

            _moveType = MoveType.CheckPress;
            _lastMousePos = Input.mousePosition;
            _holdType = HoldType.None;
            _startMoveDelta = Vector2.zero;
        }

        if (Input.GetMouseButtonUp(0)) {
            _moveType = MoveType.Idle;
        }

        // The right button pans; releasing either button returns to Idle.
        if (Input.GetMouseButtonDown(RightButton)) {
            if (DragOther) {
                SetDragEnableSts(true);
                DragOther = false;
            }

            _moveType = MoveType.Translation;
            _lastMousePos = InputUtils.GetTouchPosition(0);
        }

        if (Input.GetMouseButtonUp(RightButton)) {
            _moveType = MoveType.Idle;
        }

        // A positive wheel delta shrinks the orthographic size, which zooms in.
        if (Input.mouseScrollDelta.y != 0) {
            ZoomCamera(Input.mouseScrollDelta.y);
        }
    }

    /// <summary>
    /// 移动端镜头操作
    /// </summary>
    private void UseTouchInput() {
        //两根手指
        if (Input.touchCount == TwoTouchCounts) {
            // A second finger cancels any one-finger rotate or pitch in progress.
            switch (_moveType) {
                case MoveType.Pitching:
                case MoveType.Rotate:
                    _moveType = MoveType.Idle;
                    break;
            }

            //镜头初始化
            if (InputUtils.OnPressed(FirstTouchIndex) || InputUtils.OnPressed(SecondTouchIndex)) {
                // A new press by either finger resets every baseline and starts as a pan, which
                // ManualMove runs from touch 0.
                _moveType = MoveType.Translation;
                _firstTouchPointPressPoint = InputUtils.GetTouchPosition(FirstTouchIndex);
                _secondTouchPointPressPoint = InputUtils.GetTouchPosition(SecondTouchIndex);
                _firstLastTouchPointPressPoint = InputUtils.GetTouchPosition(FirstTouchIndex);
                _secondLastTouchPointPressPoint = InputUtils.GetTouchPosition(SecondTouchIndex);
                _lastMousePos = InputUtils.GetTouchPosition(0);
            }

            // This is the angle between each finger's movement since its press. Above 90 degrees
            // the fingers move roughly apart or together, so it is a pinch: moving left and right
            // gives 180 degrees and zooms, while both moving up gives about 0 degrees and stays a
            // pan.
            var curDeltaVector1 = InputUtils.GetTouchPosition(FirstTouchIndex) - _firstTouchPointPressPoint;
            var curDeltaVector2 = InputUtils.GetTouchPosition(SecondTouchIndex) - _secondTouchPointPressPoint;
            var angle = Vector2.Angle(curDeltaVector1, curDeltaVector2);
            //认为是缩放的两只手指
            if (angle > FingerAngle) {
                _moveType = MoveType.Zoom;
                // If the fingers spread by 10 pixels since the last frame, 10 is passed on, which
                // lowers the size and zooms in.
                var lastDistance = (_firstLastTouchPointPressPoint - _secondLastTouchPointPressPoint).magnitude;
                var curDistance =
                    (InputUtils.GetTouchPosition(FirstTouchIndex) - InputUtils.GetTouchPosition(SecondTouchIndex))
                    .magnitude;
                ZoomCameraTouchPad(curDistance - lastDistance);
                _firstLastTouchPointPressPoint = InputUtils.GetTouchPosition(FirstTouchIndex);
                _secondLastTouchPointPressPoint = InputUtils.GetTouchPosition(SecondTouchIndex);
            }
        }
        //一根手指
        else if (Input.touchCount == OneTouchCount) {
            // Going down to one finger ends a two-finger pan; a fresh press then starts CheckPress
            // as with the mouse.
            if (_moveType.Equals(MoveType.Translation)) {
                _moveType = MoveType.Idle;
            }

            if (InputUtils.OnPressed(0)) {
                _moveType = MoveType.CheckPress;
                _lastMousePos = InputUtils.GetTouchPosition(0);
                _holdType = HoldType.None;
                _startMoveDelta = Vector2.zero;
            }
        }
        else if (Input.touchCount == 0) {
            _moveType = MoveType.Idle;
        }
    }

    #endregion


    #region 镜头操作

    /// <summary>
    /// 设置相机位置
    /// </summary>
    public void SetCameraToDefaultPos() {
        // Does nothing before Init. It resets the parent pose and stores the default distance,
        // size and pitch, but applying the stored values to the camera is left to
        // ChangeCameraPitching and to the caller that assigns orthographicSize.
        if (_cameraParentTransform != null) {
            _cameraParentTransform.localPosition = _cameraOffset;
            _cameraParentTransform.localRotation = Quaternion.identity;
            _cameraTransform.localEulerAngles = Vector3.zero;
            _cameraDis = 350f;
            _cameraSize = ExploreConstantData.Instance.GetDefaultCameraSize();
            _verticalValue = ExploreConstantData.Instance.GetDefaultCameraPitching();
        }
    }

    /// <summary>
    /// 水平镜头拖动
    /// </summary>
    public void HorizontalCamera() {
        // The pivot for the on-screen geometry is the build layer in Build mode and the world
        // origin otherwise; any other operate type also leaves it at the origin.
        var curMousePos = InputUtils.GetTouchPosition(0);
        Vector3 v;
        v = new Vector3();
        switch (ExplorePage.Instance._exploreOperateNode._operateType) {
            case ExploreOperateNode.OperateType.Build:
                v = ExploreManager.Instance._buildLayer.transform.position;
                break;
            case ExploreOperateNode.OperateType.Gear:
                v = Vector3.zero;
                break;
        }

        var curScreenPos = (Vector2) _mainCamera.WorldToScreenPoint(v);

        // delta1 points from the pivot's screen position to the last pointer position, and delta2
        // is this frame's pointer movement.
        var delta1 = _lastMousePos - curScreenPos;
        var delta2 = curMousePos - _lastMousePos;

        // The result of GetAngle is treated as degrees. A drag at right angles to the pivot radius
        // gives sin 1 and a step of 15, while a drag straight toward or away from the pivot gives
        // about 0, so only circling the pivot turns the view.
        var sin = (Mathf.Abs(Mathf.Sin(ChainUtils.GetAngle(delta1, delta2) * Mathf.Deg2Rad)) * 15); //转动幅度
        // The sign of the 2D cross product's z tells clockwise from counter-clockwise circling on
        // screen.
        var sign = Mathf.Sign(Vector3.Cross(_lastMousePos - curScreenPos, curMousePos - curScreenPos).z); //顺逆方向

        // The parent always turns about the world y axis through the origin, whichever pivot was
        // used above.
        _cameraParentTransform.RotateAround(Vector3.zero, Vector3.up,
            sin * sign * ExploreConstantData.Instance.CameraRotateSpeed);

        _lastMousePos = curMousePos;
    }

    /// <summary>
    /// 点击式水平移动
    /// </summary>
    public void HorizontalCamera(int dir) {
        // Scaled by deltaTime, so it is meant to be called every frame while a button is held; the
        // sign of dir sets the direction.
        _cameraParentTransform.RotateAround(Vector3.zero, Vector3.up,
            ExploreConstantData.Instance.CameraButtonRotateSpeed * dir * Time.deltaTime);
    }

    /// <summary>
    /// 垂直镜头拖动
    /// </summary>
    private void VerticalCamera() {
        // Moving up on screen raises the value toward a level view. The result only takes effect
        // when ChangeCameraPitching is called afterwards, as ManualMove does.
        var delta = new Vector2(InputUtils.GetTouchPosition(0).x, InputUtils.GetTouchPosition(0).y) - _lastMousePos;
        _verticalValue += delta.y * ExploreConstantData.Instance.CameraPitchingSpeed;

        if (_verticalValue < 0) {
            _verticalValue = 0;
        }

        if (_verticalValue > 1) {
            _verticalValue = 1;
        }

        _lastMousePos = new Vector2(InputUtils.GetTouchPosition(0).x, InputUtils.GetTouchPosition(0).y);
    }

    /// <summary>
    /// 点击式垂直
    /// </summary>
    /// <param name="dir"></param>
    public void VerticalCamera(int dir) {
        // Each call steps by a fixed amount that is not scaled by time, and then applies it at
        // once.
        _verticalValue += dir * ExploreConstantData.Instance.CameraButtonPitchingSpeed;
        if (_verticalValue < 0) {
            _verticalValue = 0;
        }

        if (_verticalValue > 1) {
            _verticalValue = 1;
        }

        ChangeCameraPitching();
    }

    /// <summary>
    /// 镜头俯仰
    /// </summary>
    public void ChangeCameraPitching() {
        if (_cameraParentTransform) {
            // The lower bound of 0.01 keeps the camera at 89.1 degrees rather than exactly
            // top-down. The error below can only fire when CameraMaxPitching is above 1.
            _verticalValue = Mathf.Clamp(_verticalValue, 0.01f, ExploreConstantData.Instance.CameraMaxPitching);
            if (_verticalValue < 0 || _verticalValue > 1) {
                Debug.LogError("input pitching value is invalid!!!!");
                return;
            }

            // For a value of 0.5, the angle is 45 degrees and the camera sits at (0, 0.707 * dist,
            // -0.707 * dist), pitched down 45 degrees toward the parent's origin.
            var angle = (1 - _verticalValue) * Mathf.PI / 2;
            _cameraTransform.localPosition = new Vector3(0, _cameraDis * Mathf.Sin(angle),
                -_cameraDis * Mathf.Cos(angle));
            _cameraTransform.localEulerAngles = new Vector3(angle * Mathf.Rad2Deg, 0, 0);
        }
    }

    /// <summary>
    /// 镜头平移 使用Vector3对象移动镜头
    /// </summary>
    private void MoveCamera() {
        // Screen x maps to local x and screen y to local z, and both are negated so the scene
        // follows the pointer, for example dragging right moves the camera left.
        var delta = InputUtils.GetTouchPosition(0) - _lastMousePos;
        delta *= ExploreConstantData.Instance.CameraTranslationSpeed;
        var v = new Vector3(-delta.x, 0, -delta.y);
        MoveCamera(v);
        _lastMousePos = InputUtils.GetTouchPosition(0);
    }

    private void MoveCamera(Vector3 delta) {
        var v = delta;
        // Translating in Space.Self makes the pan follow the parent's current yaw; every move is
        // then clamped by CorrectCamera.
        _cameraParentTransform.transform.Translate(v, Space.Self);
        CorrectCamera();
    }

    /// <summary>
    /// 矫正镜头（ver 1.0）
    /// </summary>
    private void CorrectCamera() {
        // Keeps the parent inside a horizontal disc of radius CameraMoveRange around the world y
        // axis and pins its height to CameraOffsetY. With a range of 100, (150, y, 0) becomes
        // (100, CameraOffsetY, 0); a parent exactly on the axis normalizes to zero and goes to (0,
        // CameraOffsetY, 0).
        var edge = ExploreConstantData.Instance.CameraMoveRange;
        var pos = _cameraParentTransform.position;
        var zeroPos = new Vector3(0, pos.y, 0);
        var dis = Vector3.Distance(pos, zeroPos);
        dis = Mathf.Clamp(dis, 0, edge);
        var temp = (pos - zeroPos).normalized * dis;
        temp.y = ExploreConstantData.Instance.CameraOffsetY;
        _cameraParentTransform.transform.position = temp;
    }

    /// <summary>
    /// 矫正镜头（ver 1.1a）
    /// </summary>
    private void CorrectPosition() {
        // Projects the midpoint of each screen edge onto the parent's plane and measures its
        // horizontal distance from the y axis.
        var edge = ExploreConstantData.Instance.CameraMoveRange;
        var temp = new Vector3();
        var topPoint = new Vector2(Screen.width * 0.5f, Screen.height);
        var bottomPoint = new Vector2(Screen.width * 0.5f, 0);
        var leftPoint = new Vector2(0, Screen.height * 0.5f);
        var rightPoint = new Vector2(Screen.width, Screen.height * 0.5f);
        var center1 = GetWorldPosByTouch(topPoint, _cameraParentTransform);
        var center2 = GetWorldPosByTouch(bottomPoint, _cameraParentTransform);
        var center3 = GetWorldPosByTouch(leftPoint, _cameraParentTransform);
        var center4 = GetWorldPosByTouch(rightPoint, _cameraParentTransform);
        var zeroPoint = new Vector3(0, _cameraParentTransform.position.y, 0);
        var distance1 = Vector3.Distance(center1, zeroPoint);
        var distance2 = Vector3.Distance(center2, zeroPoint);
        var distance3 = Vector3.Distance(center3, zeroPoint);
        var distance4 = Vector3.Distance(center4, zeroPoint);
        // Only the first edge found beyond range, checked top, bottom, left, right, sets a push of
        // the overshoot length along the parent's position direction.
        if (distance1 > edge) {
            temp = _cameraParentTransform.position.normalized * Mathf.Abs(edge - distance1);
        }
        else if (distance2 > edge) {
            temp = _cameraParentTransform.position.normalized * Mathf.Abs(edge - distance2);
        }

        else if (distance3 > edge) {
            temp = _cameraParentTransform.position.normalized * Mathf.Abs(edge - distance3);
        }

        else if (distance4 > edge) {
            temp = _cameraParentTransform.position.normalized * Mathf.Abs(edge - distance4);
        }

        // 判断个数
        int count = 0;
        if (distance1 > edge) {
            count++;
        }

        if (distance2 > edge) {
            count++;
        }

        if (distance3 > edge) {
            count++;
        }

        if (distance4 > edge) {
            count++;
        }

        // If more than one edge is out of range, no push is applied.
        if (count > 1) {
            temp = Vector3.zero;
        }

        MoveCamera(temp);
    }

    /// <summary>
    /// 矫正镜头（ver 1.4）
    /// </summary>
    private void PitchingCorrectCamera() {
        // The top of the view is taken as the camera position plus up times the orthographic size;
        // target is the range edge straight ahead of the parent.
        var edge = ExploreConstantData.Instance.CameraMoveRange;
        var cor = _cameraParentTransform.position;
        var worldPosition = _cameraTransform.position + _cameraTransform.up * _mainCamera.orthographicSize;
        var parentZeroPoint = new Vector3(0, cor.y, 0);
        var targetPosition = parentZeroPoint + _cameraParentTransform.forward * edge;
        var delta = targetPosition - worldPosition;
        var angle = Vector3.Angle(_cameraParentTransform.forward, delta);
        // This maps the angle between the parent's forward and the path from the view top to that
        // edge onto the pitch scale; for example, 30 degrees gives a limit of 1 - 1/3, about
        // 0.667.
        var limit = 1 - angle * Mathf.Deg2Rad / (Mathf.PI / 2);
        if (_verticalValue > limit) {
            var v = -Vector3.forward;
            MoveCamera(v);
        }

        // With the minimum equal to the value itself, this only lowers the value to the limit when
        // it is above it.
        _verticalValue = Mathf.Clamp(_verticalValue, _verticalValue, limit);
        _verticalValue = Mathf.Clamp(_verticalValue, 0.01f, ExploreConstantData.Instance.CameraMaxPitching);
    }

    #endregion

    #region 靠边平移相机

    /// <summary>
    /// Turns edge panning on or off; Update calls EdgeMoveCamera every frame while it is on.
    /// </summary>
    public void CheckEdge(bool b) {
        _edge = b;
    }

    private void EdgeMoveCamera() {
        // The x and z checks are separate, so a pointer in a corner pans diagonally. At 60 fps
        // with aspect 1.78, one step is about 20 / 60 * 1.78, roughly 0.59 units.
        Vector2 pos = InputUtils.GetTouchPosition(0);
        var speed = _edgeMoveSpeed * Time.deltaTime * _aspect;
        if (pos.x < _edgeWidth) {
            MoveCamera(new Vector3(-speed, 0, 0));
        }
        else if (pos.x > Screen.width - _edgeWidth) {
            MoveCamera(new Vector3(speed, 0, 0));
        }

        if (pos.y < _edgeWidth) {
            MoveCamera(new Vector3(0, 0, -speed));
        }
        else if (pos.y > Screen.height - _edgeWidth) {
            MoveCamera(new Vector3(0, 0, speed));
        }
    }

    #endregion

    #region 缩放镜头

    /// <summary>
    /// The size is clamped to the range from CameraMinDis to CameraMaxDis. For example, a zoom
    /// speed of 5 and a wheel step of 1 take the size from 50 to 45.
    /// </summary>
    private void ZoomCamera(float dis) {
        _cameraSize -= dis * ExploreConstantData.Instance.CameraZoomSpeed;
        if (_cameraSize > ExploreConstantData.Instance.CameraMaxDis) {
            _cameraSize = ExploreConstantData.Instance.CameraMaxDis;
        }
        else if (_cameraSize < ExploreConstantData.Instance.CameraMinDis) {
            _cameraSize = ExploreConstantData.Instance.CameraMinDis;
        }

        _mainCamera.orthographicSize = _cameraSize;
    }

    /// <summary>
    /// When a limit is hit, the press points are reset so the pinch-or-pan angle test in
    /// UseTouchInput starts over from the current finger positions.
    /// </summary>
    private void ZoomCameraTouchPad(float dis) {
        dis *= ExploreConstantData.Instance.CameraTouchZoomSpeed;
        _cameraSize -= dis;
        if (_cameraSize < ExploreConstantData.Instance.CameraMinDis) {
            _cameraSize = ExploreConstantData.Instance.CameraMinDis;
            _firstTouchPointPressPoint = InputUtils.GetTouchPosition(FirstTouchIndex);
            _secondTouchPointPressPoint = InputUtils.GetTouchPosition(SecondTouchIndex);
        }

        if (_cameraSize > ExploreConstantData.Instance.CameraMaxDis) {
            _cameraSize = ExploreConstantData.Instance.CameraMaxDis;
            _firstTouchPointPressPoint = InputUtils.GetTouchPosition(FirstTouchIndex);
            _secondTouchPointPressPoint = InputUtils.GetTouchPosition(SecondTouchIndex);
        }

        _mainCamera.orthographicSize = _cameraSize;
    }

    #endregion

    #region 自动移动及相关

    /// <summary>
    /// 镜头平滑地移动
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="callback">回调函数（推荐使用Action）</param>
    public void MoveToPos(Vector3 pos, Action callback = null) {
        // Drag input stays disabled until arrival. The target is used as given, unlike the
        // one-argument overload, which adds _cameraOffset.
        _autoMovePos = pos;
        _autoMove = true;
        _autoMoveCallback = callback;
        _moveType = MoveType.Disable;
    }

    void AutoMoveToPos() {
        // Moves at a constant 50 units per second and stops within 1 unit of the target, without
        // snapping to it; the callback fires once and is then cleared.
        var delta = (_autoMovePos - _cameraParentTransform.position).normalized * _autoMoveSpeed * Time.deltaTime;
        _cameraParentTransform.position += delta;
        if ((_cameraParentTransform.position - _autoMovePos).sqrMagnitude < 1) {
            _autoMove = false;
            _moveType = MoveType.Idle;
            if (_autoMoveCallback != null) {
                _autoMoveCallback();
                _autoMoveCallback = null;
            }
        }
    }

    /// <summary>
    /// 镜头立即移动到指定地点
    /// </summary>
    /// <param name="pos"></param>
    public void MoveToPos(Vector3 pos) {
        // A call with only a position binds here rather than to the overload with the optional
        // callback, so it moves at once and adds _cameraOffset.
        _cameraParentTransform.position = pos + _cameraOffset;
    }

    #endregion

    #region 镜头动画

    /// <summary>
    /// 放置齿轮的镜头动画
    /// </summary>
    public void LevelUpAnim(Vector3 pos, Action LevelUpAnimEnd = null) {
        // Hides the operate UI and sets pitch 0.4, a 54-degree view. It snaps to the position,
        // yaws the parent to -30 degrees, and then the coroutine turns it 30 degrees around the
        // position back to level yaw.
        _levelUpAnimEnd = LevelUpAnimEnd;
        ExplorePage.Instance._exploreOperateNode.gameObject.SetActive(false);
        _verticalValue = 0.4f;
        ChangeCameraPitching();
        _mainCamera.orthographicSize = ExploreConstantData.Instance.CameraSize_2_5;
        MoveToPos(pos);
        _cameraParentTransform.rotation = Quaternion.Euler(0, -30, 0);
        StartCoroutine(AutoHorizontal(pos, 30));
    }

    #endregion

    #region 镜头自动缩放

    /// <summary>
    /// Sets a target for AutoZoomSize, which Update runs every frame until it finishes.
    /// </summary>
    public void ZoomSize(float size) {
        _autoZoomTarget = size;
        _autoZoom = true;
    }

    void AutoZoomSize() {
        // Each frame the size moves by the remaining gap times deltaTime times CameraZoomSpeed,
        // after ZoomCamera's negation, so it eases in and stops within 1 of the target.
        if (Mathf.Abs(_mainCamera.orthographicSize - _autoZoomTarget) > 1) {
            var temp = _autoZoomTarget - _mainCamera.orthographicSize;
            ZoomCamera(-temp * Time.deltaTime);
        }
        else {
            _autoZoom = false;
        }
    }

    #endregion

    #region 协程及相关

    IEnumerator AutoHorizontal(Vector3 tarPos, float tarAngle) {
        _sumAround = 0;
        _moveType = MoveType.Disable;
        // The step is computed once from the first frame's deltaTime, so every later frame turns
        // by the same amount; the loop ends when the sum reaches or passes the target.
        var delta = ExploreConstantData.Instance.LevelUpCameraRotateSpeed * Time.deltaTime * 0.4f;
        while (_sumAround < tarAngle) {
            _sumAround += delta;
            _cameraParentTransform.RotateAround(tarPos, Vector3.up, delta);
            yield return null;
        }

        _moveType = MoveType.Idle;
        if (_levelUpAnimEnd != null) {
            _levelUpAnimEnd();
            _levelUpAnimEnd = null;
        }
    }

    /// <summary>
    /// Setting true resets to Idle rather than only clearing Disable, so any gesture in progress is
    /// dropped; SetDragEnableSts does the same.
    /// </summary>
    public bool DragEnable {
        get { return _moveType != MoveType.Disable; }
        set {
            if (value) {
                _moveType = MoveType.Idle;
            }
            else {
                _moveType = MoveType.Disable;
            }
        }
    }

    /// <summary>
    /// When raised, the next left or right press re-enables drag and clears this flag.
    /// </summary>
    public bool DragOther {
        get { return _dragOther; }
        set { _dragOther = value; }
    }

    public bool IsDragEnabled() {
        return _moveType != MoveType.Disable;
    }

    public void SetDragEnableSts(bool val) {
        if (val) {
            _moveType = MoveType.Idle;
        }
        else {
            _moveType = MoveType.Disable;
        }
    }

    #endregion

    #region 其他基本操作 

    /// <summary>
    /// 拿到parent对象
    /// </summary>
    /// <param name="layer"></param>
    /// <returns></returns>
    public GameObject GetLayerParent(int layer) {
        // The layer index is a child index under GearParent, so an index past the child count
        // throws.
        return _lookAtObj.GetChild(layer).gameObject;
    }

    /// <summary>
    /// 得到触摸点到当前层的距离
    /// </summary>
    /// <param name="touchPos"></param>
    /// <param name="layerIndex"></param>
    /// <returns></returns>
    public float GetCurDis(Vector2 touchPos, int layerIndex) {
        // Projects the touch's world point onto GearParent's forward, which points down, and adds
        // the layer's local z scaled by _RadiusScale to get the depth of that layer.
        var dis = Mathf.Abs(Vector3.Dot(Camera.main.ScreenToWorldPoint(touchPos), _lookAtObj.forward));
        dis += GetLayerParent(layerIndex).transform.localPosition.z * GearModuleManager._RadiusScale;
        return dis;
    }

    public void Reset() {
        // Restores the default pose and applies the pitch and size that SetCameraToDefaultPos
        // stored.
        SetCameraToDefaultPos();
        _moveType = MoveType.Idle;
        ChangeCameraPitching();
        _mainCamera.orthographicSize = _cameraSize;
    }

    #endregion

    #region 滑动齿轮的镜头相关

    private Action _onDragCallback;
    private Action _endDragCallback;

    /// <summary>
    /// 滑动齿轮
    /// </summary>
    public void OnDragGear(Action callback = null) {
        // Finds where the screen center meets the plane y = 16, then puts the camera nearly
        // top-down at the parent's horizontal distance from that point. It saves the previous
        // local position and pitch for EndDragGear, and the callback fires at once.
        _onDragCallback = callback;
        var centerWorldPos = GetWorldPosByTouch(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 16f);
        _lookAtPoint = centerWorldPos;
        var zeroPoint = new Vector3(_lookAtPoint.x, _cameraParentTransform.position.y, _lookAtPoint.z);
        var distance = Vector3.Distance(zeroPoint, _cameraParentTransform.position);
        targetPos = new Vector3(0, _cameraDis, distance);
        _lastPos = _cameraTransform.localPosition;
        _lastPitching = _verticalValue;
        _verticalValue = 0.01f;
        ChangeCameraPitching();
        _cameraTransform.localPosition = targetPos;
        if (_onDragCallback != null) {
            _onDragCallback();
            _onDragCallback = null;
        }
    }

    private Vector3 targetPos;
    private Vector3 _lastPos;
    private Vector3 _lookAtPoint;
    private float _lastPitching;

    public void EndDragGear(Action callback = null) {
        // Restores the saved pitch and records the saved local position in targetPos for AutoMove
        // to use.
        _endDragCallback = callback;
        _verticalValue = _lastPitching;
        ChangeCameraPitching();
        targetPos = _lastPos;
        if (_endDragCallback != null) {
            _endDragCallback();
            _endDragCallback = null;
        }
    }

    private void AutoMove() {
        // Runs for the Changing state and fires whichever drag callback is still pending, each
        // only once.
        _cameraTransform.LookAt(_lookAtPoint);
        _cameraTransform.localPosition = targetPos;
        _verticalValue = 0.1f;
        ChangeCameraPitching();
        if (_endDragCallback != null) {
            _endDragCallback();
            _endDragCallback = null;
        }

        if (_onDragCallback != null) {
            _onDragCallback();
            _onDragCallback = null;
        }
    }

    #endregion

    //整合了原来的
    private void ManualMove() {
        // Input handling updates _moveType first, and the switch below acts on the new state in
        // the same call. Platforms not listed read no input, but the state switch still runs.
        if (!_inited) {
            return;
        }

        // While drag input is off, input is not read.
        if (_moveType == MoveType.Disable) {
            return;
        }

        switch (Application.platform) {
            case RuntimePlatform.OSXEditor:
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                UseMouseInput();

                break;
            case RuntimePlatform.IPhonePlayer:
            case RuntimePlatform.Android:
                UseTouchInput();
                break;
        }

        //根据状态更新
        switch (_moveType) {
            case MoveType.CheckPress:
                if (_holdType.Equals(HoldType.None)) {
                    // Deltas only accumulate before an axis is chosen.
                    _startMoveDelta += InputUtils.GetTouchDeltaPosition(0);
                }

                // Because the test uses sqrMagnitude, CameraStartRotateDis is a squared pixel
                // distance; for example, 100 means 10 pixels. Presses over UI never start a rotate
                // or pitch.
                if (!GearUIUtils.IsClickUI() &&
                    _startMoveDelta.sqrMagnitude > ExploreConstantData.Instance.CameraStartRotateDis) {
                    if (_holdType.Equals(HoldType.None)) {
                        // Equal x and y movement counts as vertical.
                        if (IsHorizontal(_startMoveDelta)) {
                            _holdType = HoldType.Horizontal;
                        }
                        else {
                            _holdType = HoldType.Vertical;
                        }
                    }

                    switch (_holdType) {
                        case HoldType.Horizontal:
                            _moveType = MoveType.Rotate;
                            break;
                        case HoldType.Vertical:
                            _moveType = MoveType.Pitching;
                            break;
                    }
                }

                break;
            case MoveType.Pitching:
                VerticalCamera();
                ChangeCameraPitching();
                break;
            case MoveType.Rotate:
                HorizontalCamera();
                break;
            case MoveType.Translation:
                MoveCamera();
                break;
        }
    }

    /// <summary>
    /// 检测方向
    /// </summary>
    /// <param name="deltaPos"></param>
    /// <returns></returns>
    private bool IsHorizontal(Vector2 deltaPos) {
        // True only when the horizontal movement is strictly larger than the vertical.
        return Mathf.Abs(deltaPos.x) > Mathf.Abs(deltaPos.y);
    }

    /// <summary>
    /// 判断是否是垂直滑动
    /// </summary>
    /// <param name="deltaPos"></param>
    /// <returns></returns>
    private bool IsVertical(Vector2 deltaPos) {
        Vector3 v;
        v = new Vector3();
        switch (ExplorePage.Instance._exploreOperateNode._operateType) {
            case ExploreOperateNode.OperateType.Build:
                v = ExploreManager.Instance._buildLayer.transform.position;
                break;
            case ExploreOperateNode.OperateType.Gear:
                v = Vector3.zero;
                break;
        }

        // tv and vp give the pointer and the pivot in viewport units, from 0 to 1.
        var vp = Camera.main.WorldToViewportPoint(v);
        var tv = ScreenPointToViewportPoint(InputUtils.GetTouchPosition(0));
        switch (_holdType) {
            case HoldType.Horizontal:
                // Once the pointer is farther than the max range horizontally from the pivot, a
                // Horizontal hold reports false and a Vertical hold reports true, before the angle
                // test.
                if (Mathf.Abs(tv.x - vp.x) > ExploreConstantData.Instance.CameraHorizontalMaxRange) {
                    return false;
                }

                break;
            case HoldType.Vertical:
                if (Mathf.Abs(tv.x - vp.x) > ExploreConstantData.Instance.CameraHorizontalMaxRange) {
                    return true;
                }
    
                break;
        }

        // Zero x movement counts as vertical; zero y movement then counts as horizontal, so no
        // movement at all counts as vertical.
        if (Mathf.Approximately(deltaPos.x, 0))
            return true;
        if (Mathf.Approximately(deltaPos.y, 0))
            return false;
        var angle = ExploreConstantData.Instance.CameraHorizontalMinAngle;
        // The threshold angle grows with horizontal distance from the pivot. With a minimum of 30,
        // a maximum of 60, a range of 0.5 and a distance of 0.25, the angle is 45, tan is 1, and
        // the drag is vertical when |dy| > |dx|.
        angle += Mathf.Abs(tv.x - vp.x) / ExploreConstantData.Instance.CameraHorizontalMaxRange *
                 (ExploreConstantData.Instance.CameraHorizontalMaxAngle -
                  ExploreConstantData.Instance.CameraHorizontalMinAngle);
        angle = Mathf.Clamp(angle, ExploreConstantData.Instance.CameraHorizontalMinAngle,
            ExploreConstantData.Instance.CameraHorizontalMaxAngle);

        angle = Mathf.Clamp(angle, 1, 89);

        return Mathf.Abs(deltaPos.y) / Mathf.Abs(deltaPos.x) >
               Mathf.Abs(Mathf.Tan(Mathf.Deg2Rad * angle));
    }

    /// <summary>
    /// 得到屏幕点的比例值
    /// </summary>
    /// <param name="screenPoint"></param>
    /// <returns></returns>
    private Vector2 ScreenPointToViewportPoint(Vector2 screenPoint) {
        // Converts pixels to fractions of the screen size, from 0 to 1.
        return new Vector2(screenPoint.x / Screen.width, screenPoint.y / Screen.height);
    }

    #region  2.1 求交点

    public Vector3 GetWorldPosByTouch(Vector2 touchPosition, int layerIndex) {
        var ray = Camera.main.ScreenPointToRay(touchPosition);
        // -1 stands for the current layer.
        if (layerIndex == -1) {
            layerIndex = GetCurrentLayerIndex();
        }

        // Dividing by the cosine between the ray and straight down turns the vertical depth into a
        // distance along the ray; a horizontal ray makes this a division by zero.
        var dis = GetCurDis(touchPosition, layerIndex) / Vector3.Dot(Vector3.down, ray.direction.normalized);
        var result = dis * ray.direction.normalized + Camera.main.ScreenToWorldPoint(touchPosition);

        return result;
    }

    public Vector3 GetWorldPosByTouch(Vector2 touchPosition, Transform layer) {
        var ray = Camera.main.ScreenPointToRay(touchPosition);
        // Takes the start point's depth along the layer's down axis, less the layer's height, and
        // then converts it to a distance along the ray as above.
        var dis = Mathf.Abs(Vector3.Dot(Camera.main.ScreenToWorldPoint(touchPosition), layer.up * -1));
        dis -= layer.position.y;
        dis /= Vector3.Dot(Vector3.down, ray.direction.normalized);
        var result = dis * ray.direction.normalized + Camera.main.ScreenToWorldPoint(touchPosition);

        return result;
    }

    public Vector3 GetWorldPosByTouch(Vector2 touchPosition, float Y) {
        var ray = Camera.main.ScreenPointToRay(touchPosition);
        // The vertical gap is measured from the camera to height Y. With the camera at y = 100, Y
        // = 16 and a ray 60 degrees from down, the distance is 84 / 0.5 = 168 along the ray.
        var y = Camera.main.transform.position.y - Y;
        var angle = Vector3.Angle(Vector3.down, ray.direction);
        var cos = Mathf.Cos(angle * Mathf.Deg2Rad);
        var dis = y / cos;
        var result = dis * ray.direction.normalized + Camera.main.ScreenToWorldPoint(touchPosition);
        return result;
    }

    #endregion

    public GameObject GetColumnParent() {
        return _columnParent;
    }

    public GameObject GetLookAtObj() {
        return _lookAtObj.gameObject;
    }

    public int GetCurrentLayerIndex() {
        return _currentLayerIndex;
    }


    public void SetCurrentLayerIndex(int index) {
        _currentLayerIndex = index;
    }

    /// <summary>
    /// 得到当前层的Parent对象
    /// </summary>
    /// <returns></returns>
    public GameObject GetCurrentLayerParent() {
        // Same failure as GetLayerParent if the current index is past GearParent's child count.
        return GetLayerParent(GetCurrentLayerIndex());
    }


    public void TransToFormulaView() {
    }

    public void RecoverFromFormulaView() {
    }

    #region 镜头聚焦单一齿轮

    private Action _focusAxisCallback;

    private Transform _focusTransform;
    private float _focusTargetSize;
    private Vector3 _focusTargetPos;

    private float _lastFocusSize;
    private Vector3 _lastFocusPos;

    /// <summary>
    /// Remembers the camera position and size to return to, then computes a spot CameraFocusDis
    /// from the target along the current viewing direction.
    /// </summary>
    public void BeginFocusAxis(GameObject go, Vector3 lastPos, Action callback = null) {
        _focusAxisCallback = callback;
        _focusTransform = go.transform;
        var target = _focusTransform.position + ExploreConstantData.Instance.CameraFocusPosOffset;
        _lastFocusPos = lastPos;
        _lastFocusSize = _mainCamera.orthographicSize;
        var v = (_cameraTransform.position - target).normalized * ExploreConstantData.Instance.CameraFocusDis;
        var flatV = new Vector3(v.x, 0, v.z);
        // Rotating v about the cross product of v and its flat projection turns it toward the
        // horizontal. Turning by its elevation minus CameraFocusOffsetAngle leaves it exactly
        // CameraFocusOffsetAngle above the horizon; for example, 60 degrees with an offset of 30
        // turns it 30 degrees.
        var axis = Vector3.Cross(v, flatV);
        var angle = Vector3.Angle(v, flatV);
        var addV = Quaternion.AngleAxis(angle - ExploreConstantData.Instance.CameraFocusOffsetAngle, axis) * v;
        _focusTargetPos = target + addV;
        _focusTargetSize = ExploreConstantData.Instance.CameraFocusCameraSize;
        _isMoveFocusAxis = true;
    }

    public void EndFocusAxis() {
        // Heads back to the remembered position and size while looking at the parent;
        // MoveFocusAxis runs again to get there.
        _focusTargetPos = _lastFocusPos;
        _focusTargetSize = _lastFocusSize;
        _focusTransform = _cameraParentTransform;
        // A focus let go before the camera got there does not call back on the way back.
        _focusAxisCallback = null;
        _isMoveFocusAxis = true;
    }

    private bool _isMoveFocusAxis;

    private void MoveFocusAxis() {
        // Lerp covers a fixed fraction of the remaining gap each frame, speed times deltaTime; at
        // 5 and 60 fps that is about 8% per frame, which eases out.
        var speed = ExploreConstantData.Instance.CameraFocusSpeed * Time.deltaTime;
        _cameraTransform.position = Vector3.Lerp(_cameraTransform.position, _focusTargetPos, speed);
        _mainCamera.orthographicSize = Mathf.Lerp(_mainCamera.orthographicSize, _focusTargetSize, speed);
        _cameraTransform.LookAt(_focusTransform.position + ExploreConstantData.Instance.CameraFocusLookAtOffset);
        // Within about 0.32 units, a squared distance of 0.1, it snaps to the exact target, stops,
        // and fires the callback once.
        if ((_cameraTransform.position - _focusTargetPos).sqrMagnitude < 0.1f) {
            _isMoveFocusAxis = false;
            _cameraTransform.position = _focusTargetPos;
            _mainCamera.orthographicSize = _focusTargetSize;
            _cameraTransform.LookAt(_focusTransform.position + ExploreConstantData.Instance.CameraFocusLookAtOffset);
            if (_focusAxisCallback != null) {
                _focusAxisCallback();
                _focusAxisCallback = null;
            }
        }
    }

    #endregion
}
