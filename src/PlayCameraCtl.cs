/*
 * Orbits a camera rig around _lookAtObj, using two angles and a fixed radius to give the rig's
 * rotation and position; touch drags in the OperateGear state change those angles. A smooth move
 * sets targetPos and targetRot, then either switches the state controller to Changing, where Move
 * was registered, or runs a coroutine that calls Move until it snaps; stored callbacks fire on
 * arrival. Two separate close-ups, one on a picked object and one on the successful tipball, are
 * stepped from Update, and each returns to a pose saved when it begins. Awake assigns Instance, so
 * Awake must run before Instance is read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class PlayCameraCtl : MonoBehaviour, ICameraOperateBase
{
    /// <summary>
    /// Orbit radius: the rig sits this far behind _lookAtObj along the rig's own forward axis, and
    /// GetCurDis scales it by the view angle.
    /// </summary>
    public float _currentDis = 110;

    /// <summary>
    /// Child index under _lookAtObj that GetCurrentLayerParent uses, and that GetWorldPosByTouch
    /// uses when no layer is given.
    /// </summary>
    private int _currentLayerIndex = 2;
    [HideInInspector]
    public GameObject _columnParent;
    [HideInInspector]
    public GameObject _select;

    public Transform _lookAtObj;

    /// <summary>
    /// Set by OnDragGear, then run and cleared by Move on arrival, so each call's callback runs at
    /// most once.
    /// </summary>
    private System.Action _onDragCallback;
    /// <summary>
    /// Set by EndDragGear; on arrival Move runs this one before _onDragCallback.
    /// </summary>
    private System.Action _endDragCallback;

    /// <summary>
    /// Master switch checked while a touch is held; a press that starts over UI turns it off for
    /// that whole touch.
    /// </summary>
    private bool _dragEnabled = true;


    public bool DragEnable
    {
        get { return _dragEnabled; }
        set
        {
            _dragEnabled = value;
        }
    }

    /// <summary>
    /// Cleared whenever a new press starts in OperateGear.
    /// </summary>
    private bool _dragOther = false;
    public bool DragOther
    {
        set { _dragOther = value; }
        get { return _dragOther; }
    }
    /// <summary>
    /// Multiplies both angles before they become Euler degrees; at 1, a field value of 30 means a
    /// 30 degree turn.
    /// </summary>
    private float _dragSpeed = 1;

    /// <summary>
    /// Lerp rate per second for Move; at 30 and 60 frames per second, each step covers half the
    /// remaining gap. ShowGroupMoveCamera swaps in _moveBackSpeed while it runs.
    /// </summary>
    private float _moveSpeed = 30;
    [Header("相机自动归位速度")]
    public float _moveBackSpeed = 12;
    [Header("相机自动归位")]
    public bool _moveBack = true;
    [Header("是否启用新手")]
    public bool _tutorial = true;

    private static PlayCameraCtl _instance;

    public static PlayCameraCtl Instance
    {
        get
        {
            return _instance;
        }
    }

    private Camera _camera;
    /// <summary>
    /// Home view stored as [vertical, horizontal, orthographic size]; Reset sets the angle fields
    /// and size back to these values.
    /// </summary>
    private List<int> _angle;
    private float _horizontalVal = 0;
    private float _verticalVal = 0;
    /// <summary>
    /// Orthographic size from ResetCameraView, restored when ShowGroupCamera(true) ends the group
    /// view.
    /// </summary>
    private int _size;

    /// <summary>
    /// Becomes true only once a held touch moves after a still frame; the release then ends the
    /// drag and may trigger move-back.
    /// </summary>
    private bool _isDrag;
    private Vector2 _lastMoveVal = Vector2.zero;
    private Vector3 targetPos;
    private Quaternion targetRot;
    /// <summary>
    /// Pose saved on entering the formula view and restored on leaving it.
    /// </summary>
    private Vector3 lastPosition;
    private Quaternion lastQuaternion;
    /// <summary>
    /// Keeps the first saved pose if TransToFormulaView is called again before
    /// RecoverFromFormulaView.
    /// </summary>
    private bool settedPosAndRot = false;

    /// <summary>
    /// Home angles that move-back and the end of the group view return to; they stay 0 until
    /// ResetCameraView sets them.
    /// </summary>
    private float _oVertical;
    private float _oHorizontal;
    /// <summary>
    /// Fixed group view: pitch -60 degrees, no yaw, orthographic size 20.
    /// </summary>
    private readonly float _showGroupVertical = -60;
    private readonly float _showGroupHorizontal = 0;
    private readonly float _showGroupSize = 20;

    /// <summary>
    /// True while ShowGroup(false) has hidden the tipballs and obstacles; it blocks move-back after
    /// a drag.
    /// </summary>
    public bool _showGroup = false;
    private GameObject _obstacle;
    private GameObject _obstacleGear;
    public GameObject _tipballParent;

    private void Awake()
    {
        // _lookAtObj needs a child named Column, because gameObject is read straight from the
        // search result.
        _columnParent = _lookAtObj.FindChild("Column").gameObject;
        _instance = this;
        _horizontalVal = 0;
        _verticalVal = 0;
        _camera = GetComponentInChildren<Camera>();
        var hightEffect = _camera.GetComponent<HighlightingEffect>();
        hightEffect.blurMinSpread = 0.0f;
        hightEffect.blurSpread = 2.0f;
        hightEffect._blurIntensity = 1;
        // The free build, which never calls ResetCameraView, keeps this view as the home view of Reset.
        _angle = new List<int> { 0, 0, (int)_camera.orthographicSize };
        // With both angles at 0, the rig starts straight behind _lookAtObj, at its position plus
        // (0, 0, -_currentDis), with no rotation.
        SetCameraViewByParam();
    }

    /// <summary>
    /// The list order is [vertical, horizontal, size]; for example, {30, -20, 15} gives pitch 30,
    /// yaw -20 and size 15. Those angles also become the home angles for move-back.
    /// </summary>
    public void ResetCameraView(List<int> angle)
    {
        _angle = angle;
        _horizontalVal = _angle[1];
        _verticalVal = _angle[0];
        _size = _angle[2];

        _oHorizontal = _angle[1];
        _oVertical = _angle[0];
        _camera.orthographicSize = _size;
        SetCameraViewByParam();
    }

    /// <summary>
    /// Hooks drag handling to the OperateGear state and the step function Move to the Changing
    /// state of the state controller.
    /// </summary>
    private void Start()
    {
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, OperateGear);
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.Changing, Move);
    }

    /// <summary>
    /// Both close-up moves are stepped here from Update rather than through the state controller.
    /// </summary>
    private void Update()
    {
        if (_isMoveFocusAxis)
        {
            MoveFocusAxis();
        }
        if (_isMoveFocusTipball)
        {
            MoveFocusTipball();
        }
    }

    public bool IsDragEnabled()
    {
        return _dragEnabled;
    }

    /// <summary>
    /// 设置拖动总开关
    /// </summary>
    /// <param name="val"></param>
    public void SetDragEnableSts(bool val)
    {
        _dragEnabled = val;
    }

    /// <summary>
    /// On press, dragging is allowed only if the press is not over UI, and drag detection is reset.
    /// While held, DZRCamera turns the rig. On release after a real drag, the rig moves back to the
    /// home angles.
    /// </summary>
    private void OperateGear()
    {
        if (InputUtils.OnPressed(0))
        {
            if (_dragOther)
            {
                _dragOther = false;
            }
            SetDragEnableSts(!GearUIUtils.IsClickUI());
            _isDrag = false;
            // Clearing the last delta lets DZRCamera start a drag on the first nonzero movement of
            // this touch.
            _lastMoveVal = Vector2.zero;
        }
        else if (InputUtils.OnHeld(0))
        {
            if (_dragEnabled && !GearUIUtils.IsClickUI())
            {
                DZRCamera();
            }
        }
        else if (InputUtils.OnReleased(0))
        {
            if (_isDrag)
            {
                _isDrag = false;
                if (!_showGroup && _moveBack)
                {
                    // Runs the return as a coroutine, so it advances while the state stays
                    // OperateGear.
                    StartCoroutine(ShowGroupMoveCamera(_oHorizontal, _oVertical));
                }
            }
        }
    }

    /// <summary>
    /// Each call covers the fraction _moveSpeed * deltaTime of the remaining distance and turn, so
    /// the motion slows as it nears the target.
    /// </summary>
    private void Move()
    {
        transform.position = Vector3.Lerp(transform.position, targetPos, _moveSpeed * Time.deltaTime);
        transform.rotation = Quaternion.Lerp(transform.rotation, targetRot, _moveSpeed * Time.deltaTime);
        // Snaps once within 1 unit of position and within 1 degree of rotation, then
        // fires each stored callback once.
        if ((transform.position - targetPos).sqrMagnitude < 1f)
        {
            if (Quaternion.Angle(targetRot, transform.rotation) < 1f)
            {
                transform.position = targetPos;
                transform.rotation = targetRot;
                if (_endDragCallback != null)
                {
                    _endDragCallback();
                    _endDragCallback = null;
                }
                if (_onDragCallback != null)
                {
                    _onDragCallback();
                    _onDragCallback = null;
                }
            }
        }
    }

    /// <summary>
    /// 获取某层到摄像机平面的距离
    /// </summary>
    /// <param name="layerIndex"></param>
    /// <returns></returns>
    private float GetCurDis(int layerIndex)
    {
        // Depth of a layer from the camera plane: the radius scaled by how closely the camera
        // faces along _lookAtObj's forward, plus the layer's local z. Facing straight along it
        // gives 110 + z; at 60 degrees off, 0.5 * 110 gives 55 + z.
        float dis = Mathf.Abs(Vector3.Dot(Camera.main.transform.forward, _lookAtObj.forward)) * _currentDis;
        dis += GetLayerParent(layerIndex).transform.localPosition.z;
        return dis;
    }

    /// <summary>
    /// 复位到初始摄像机位置
    /// </summary>
    public void Reset()
    {
        // Moves the rig to the front view through OnDragGear; on arrival, the callback returns to
        // OperateGear and re-enables dragging.
        OnDragGear(() =>
        {
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            _dragEnabled = true;
        });
        // The angle fields and size jump to the home view at once, while the rig is still moving
        // to the front view.
        _horizontalVal = _angle[1];
        _verticalVal = _angle[0];
        _camera.orthographicSize = _angle[2];
    }

    /// <summary>
    /// A drag starts on the first nonzero delta after a still frame. Each frame of a drag then
    /// turns the rig 0.2 degrees per unit of delta: a delta of (50, 10) adds 10 to the horizontal
    /// angle and subtracts 2 from the vertical one.
    /// </summary>
    public void DZRCamera()
    {
        if (InputUtils.OnHeld(0))
        {
            Vector2 moveVal = InputUtils.GetTouchDeltaPosition(0);
            if (!_isDrag && _lastMoveVal == Vector2.zero && moveVal != Vector2.zero)
            {
                _isDrag = true;
            }
            if (_isDrag)
            {
                _verticalVal -= moveVal.y * 0.2f;
                _horizontalVal += moveVal.x * 0.2f;
                // Both angles are held within plus or minus 89 degrees.
                _verticalVal = Mathf.Clamp(_verticalVal, -89, 89);
                _horizontalVal = Mathf.Clamp(_horizontalVal, -89, 89);
                SetCameraViewByParam();
            }
            // Storing this delta means a drag can only start after a frame with zero movement.
            _lastMoveVal = moveVal;
        }
    }

    /// <summary>
    /// 根据参数设置摄像机视角
    /// </summary>
    private void SetCameraViewByParam()
    {
        // Places the rig on a sphere of radius _currentDis around _lookAtObj, facing the centre;
        // at angles 0 and radius 110, it sits at the centre plus (0, 0, -110).
        Quaternion quat = Quaternion.Euler(_verticalVal * _dragSpeed, _horizontalVal * _dragSpeed, 0);
        Vector3 pos = quat * new Vector3(0, 0, -_currentDis) + _lookAtObj.position;
        transform.position = pos;
        transform.rotation = quat;
    }

    /// <summary>
    /// 手势缩放齿轮
    /// callback：摄像机归位后调用回调
    /// </summary>
    public void OnDragGear(System.Action callback = null)
    {
        // The target is the front view: identity rotation at _lookAtObj plus (0, 0, -_currentDis).
        // Dragging stays off until a callback turns it back on, and switching to Changing hands
        // stepping to Move.
        _onDragCallback = callback;
        targetPos = new Vector3(0, 0, -_currentDis) + _lookAtObj.position;
        targetRot = Quaternion.identity;
        _dragEnabled = false;
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.Changing);
    }

    /// <summary>
    /// 手势归齿轮
    /// callback：摄像机归位后调用回调
    /// </summary>
    public void EndDragGear(System.Action callback = null)
    {
        // The target is the pose SetCameraViewByParam would give for the current angle fields,
        // reached through Move in the Changing state.
        _endDragCallback = callback;
        targetRot = Quaternion.Euler(_verticalVal * _dragSpeed, _horizontalVal * _dragSpeed, 0);
        targetPos = targetRot * new Vector3(0, 0, -_currentDis) + _lookAtObj.position;
        _dragEnabled = false;
        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.Changing);
    }

    /// <summary>
    /// 通过触摸位置获取世界坐标位置
    /// 传入touchPosition
    /// </summary>
    /// <param name="touchPosition"></param>
    public Vector3 GetWorldPosByTouch(Vector2 touchPosition, int layerIndex = -1)
    {
        // Returns where the touch ray reaches the depth GetCurDis gives for the layer, measured
        // along world z from the rig; a layerIndex of -1 means the current layer.
        Ray ray = Camera.main.ScreenPointToRay(touchPosition);
        if (layerIndex == -1)
        {
            layerIndex = GetCurrentLayerIndex();
        }
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(touchPosition);
        // worldPos lies on the camera plane, since a Vector2 passes a depth of 0 to
        // ScreenToWorldPoint.
        float Distz = worldPos.z - transform.position.z;
        // The remaining z gap divided by the ray's z component gives the length along the ray; for
        // example, a gap of 100 with a z component of 0.5 gives 200.
        float DistLenth = ((GetCurDis(layerIndex)) - (Distz)) / Vector3.Dot(Vector3.forward, ray.direction.normalized);
        Vector3 StartPos = DistLenth * ray.direction.normalized + worldPos;
        return StartPos;
    }

    public GameObject GetColumnParent()
    {
        return _columnParent;
    }

    public GameObject GetLookAtObj()
    {
        return _lookAtObj.gameObject;
    }

    public int GetCurrentLayerIndex()
    {
        return _currentLayerIndex;
    }

    public void SetCurrentLayerIndex(int index)
    {
        _currentLayerIndex = index;
    }

    public GameObject GetLayerParent(int layer)
    {
        // layer is a child index of _lookAtObj and must be below its child count.
        return _lookAtObj.GetChild(layer).gameObject;
    }

    public GameObject GetCurrentLayerParent()
    {
        return GetLayerParent(GetCurrentLayerIndex());
    }

    /// <summary>
    /// Saves the pose before switching to ShowFormula, so RecoverFromFormulaView can put it back.
    /// </summary>
    public void TransToFormulaView()
    {
        if (!settedPosAndRot)
        {
            settedPosAndRot = true;
            lastPosition = transform.position;
            lastQuaternion = transform.rotation;
        }
        GearHelpManager.Instance.GearOperateBase.ChangeGearOperateState(GearOperateStateController.GearOperateState.ShowFormula);
    }

    public void RecoverFromFormulaView()
    {
        settedPosAndRot = false;
        // The state switches before the saved pose is written back.
        GearHelpManager.Instance.GearOperateBase.ChangeGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
        transform.position = lastPosition;
        transform.rotation = lastQuaternion;
    }
    /// <summary>
    /// 点击/遮罩时候调用
    /// </summary>
    public void ShowGroup(bool finish = false)
    {
        // Obstacle and ObstacleGear are looked up once and then cached.
        if (_obstacle == null)
        {
            _obstacle = _lookAtObj.Find("Obstacle").gameObject;
        }
        if (_obstacleGear == null)
        {
            _obstacleGear = _lookAtObj.Find("ObstacleGear").gameObject;
        }
        // finish false hides the tipballs and obstacles and marks the group view; finish true
        // shows them again and moves back to the home angles.
        _tipballParent.gameObject.SetActive(finish);
        _obstacle.SetActive(finish);
        _obstacleGear.SetActive(finish);
        _showGroup = !finish;
        if (finish)
        {
            CameraMove(_oHorizontal, _oVertical);
        }
    }

    /// <summary>
    /// 查看铁蛋状态下摄像机变化
    /// </summary>
    public void ShowGroupCamera(bool finish = false)
    {
        // Entering sets size 20 and moves to the fixed group angles; leaving restores _size and
        // the home angles. Both paths then shift or unshift the children of _lookAtObj.
        if (finish)
        {
            _camera.orthographicSize = _size;
            CameraMove(_oHorizontal, _oVertical);
        }
        else
        {
            _camera.orthographicSize = _showGroupSize;
            CameraMove(_showGroupHorizontal, _showGroupVertical);
        }
        ResetDemoParentPosition(finish);
    }

    [Header("摄像机调整幅度")]
    public Vector3 _demoParentPos;

    /// <summary>
    /// 开始移动摄像机.然后调整DemoParent的位置
    /// </summary>
    /// <param name="h"></param>
    /// <param name="v"></param>
    public void CameraMove(float h, float v)
    {
        StartCoroutine(ShowGroupMoveCamera(h, v));
    }
    private bool _isMovingCamera = false;
    /// <summary>
    /// 整体移动动画 h 水平 v 垂直
    /// </summary>
    /// <param name="h"></param>
    /// <param name="v"></param>
    IEnumerator ShowGroupMoveCamera(float h, float v)
    {
        // The angle fields take the destination first, so a drag after the move continues from it.
        _verticalVal = v;
        _horizontalVal = h;
        targetRot = Quaternion.Euler(_verticalVal * _dragSpeed, _horizontalVal * _dragSpeed, 0);
        targetPos = targetRot * new Vector3(0, 0, -_currentDis) + _lookAtObj.position;
        float tempSpeed = _moveSpeed;
        // Move reads _moveSpeed, so the move-back speed applies only during this loop, and the old
        // value is restored afterwards.
        _moveSpeed = _moveBackSpeed;
        // Move snaps exactly onto the target once within range, which is what lets this exact
        // comparison end the loop.
        while (transform.position != targetPos || transform.rotation != targetRot)
        {
            Move();
            yield return null;
        }
        _moveSpeed = tempSpeed;
        SetDragEnableSts(true);
    }

    /// <summary>
    /// 调整DemoParent的位置
    /// </summary>
    /// <param name="finish"></param>
    private void ResetDemoParentPosition(bool finish)
    {
        // _isMovingCamera pairs each shift with its undo: _demoParentPos is added to every child
        // once on entering and subtracted once on leaving, and repeated calls in the same
        // direction change nothing.
        if (finish && _isMovingCamera)
        {
            for (int i = 0; i < _lookAtObj.childCount; i++)
            {
                _lookAtObj.GetChild(i).localPosition -= _demoParentPos;
            }
            _isMovingCamera = false;
        }
        else if (!finish && !_isMovingCamera)
        {
            for (int i = 0; i < _lookAtObj.childCount; i++)
            {
                _lookAtObj.GetChild(i).localPosition += _demoParentPos;
            }
            _isMovingCamera = true;
        }
    }

    #region 聚焦特写

    /// <summary>
    /// While set, Update runs MoveFocusAxis; _isReFocusAxis marks the return leg.
    /// </summary>
    private bool _isMoveFocusAxis;
    private bool _isReFocusAxis;
    private System.Action _focusAxisCallback;
    private Transform _focusTransform;
    private float _focusTargetSize;
    private Vector3 _focusTargetPos;
    private float _lastFocusSize;
    private Vector3 _lastFocusPos;
    private Quaternion _lastQua;

    /// <summary>
    /// Ignored while a focus move is still running. The target is the object plus
    /// CameraFocusPosOffset, plus (0, -CameraFocusDis, 0) turned CameraFocusOffsetAngle degrees
    /// about x. With the field defaults (0, 10, 0), 20 and 30, that is the object plus about (0,
    /// -7.32, -10).
    /// </summary>
    public void BeginFocusAxis(GameObject go, Vector3 lastPos, System.Action callback = null)
    {
        if (_isMoveFocusAxis)
        {
            //没位移完
            return;
        }
        _focusAxisCallback = callback;
        _focusTransform = go.transform;

        Vector3 newPos = _focusTransform.position + PlayConstantData.Instance.CameraFocusPosOffset;
        // The return position comes from the caller; the return size is the current one.
        _lastFocusPos = lastPos;
        _lastFocusSize = _camera.orthographicSize;

        Vector3 origVec = new Vector3(0, -PlayConstantData.Instance.CameraFocusDis, 0);
        Vector3 upVec = Quaternion.AngleAxis(PlayConstantData.Instance.CameraFocusOffsetAngle, Vector3.right) * origVec;
        _focusTargetPos = newPos + upVec;
        _focusTargetSize = PlayConstantData.Instance.CameraFocusCameraSize;

        _isMoveFocusAxis = true;
        _isReFocusAxis = false;
    }

    /// <summary>
    /// Starts the return leg to the saved position and size, turning toward lastQua. It takes over
    /// even in mid-move and clears the callback, so no callback runs on the way back.
    /// </summary>
    public void EndFocusAxis(Quaternion lastQua)
    {
        _focusAxisCallback = null;
        _focusTargetPos = _lastFocusPos;
        _focusTargetSize = _lastFocusSize;
        _focusTransform = _lookAtObj;
        _lastQua = lastQua;
        _isReFocusAxis = true;
        _isMoveFocusAxis = true;
    }

    private void MoveFocusAxis()
    {
        // Each frame closes the fraction speed * deltaTime of the gap, for example 20 * 0.016 =
        // 0.32; within 1 unit, position and size snap and the callback runs once.
        float value = PlayConstantData.Instance.CameraFocusSpeed * Time.deltaTime;
        transform.position = Vector3.Lerp(transform.position, _focusTargetPos, value);
        _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _focusTargetSize, value);
        if (_isReFocusAxis)
        {
            transform.rotation = Quaternion.Lerp(transform.rotation, _lastQua, value);
        }
        else
        {
            //方向时刻对准拾取物体
            transform.LookAt(_focusTransform.position + PlayConstantData.Instance.CameraFocusLookAtOffset);
        }
        if ((transform.position - _focusTargetPos).sqrMagnitude < 1)
        {
            _isMoveFocusAxis = false;
            transform.position = _focusTargetPos;
            _camera.orthographicSize = _focusTargetSize;
            if (_isReFocusAxis)
            {
                transform.rotation = _lastQua;
            }
            else
            {
                //方向时刻对准拾取物体
                transform.LookAt(_focusTransform.position + PlayConstantData.Instance.CameraFocusLookAtOffset);
            }
            if (_focusAxisCallback != null)
            {
                _focusAxisCallback();
                _focusAxisCallback = null;
            }
        }

    }

    private bool _isMoveFocusTipball;
    private System.Action _focusTipballCallback;
    private float _focusTipballTargetSize;
    private Vector3 _focusTipballTargetPos;
    private float _lastFocusTipballSize;
    private Vector3 _lastFocusTipballPos;
    private Vector3 _lookTipballPos;

    /// <summary>
    /// Ignored while a tipball move is still running. The rig is only translated, by the vector
    /// from the screen-centre point on layer 9 to the tipball look point, so that look point lands
    /// at screen centre.
    /// </summary>
    public void BeginFocusTipball(System.Action callback = null)
    {
        if (_isMoveFocusTipball)
        {
            //没位移完
            return;
        }
        _focusTipballCallback = callback;

        _lastFocusTipballPos = transform.position;
        _lastFocusTipballSize = _camera.orthographicSize;

        Vector3 tipballPos = PlayTaskData.Instance.GetSuccessTipball().transform.position;
        _lookTipballPos = tipballPos + PlayConstantData.Instance.CameraFocusTipballPosOffset;
        //注意，这里获取提宝左边的9层是写死的，写死原因是目前假设所有提宝在这层上面，而不是写在当前提宝层
        Vector3 worldPoint = GetWorldPosByTouch(new Vector2(Screen.width * 0.5f, Screen.height * 0.5f), 9);
        _focusTipballTargetPos = _lastFocusTipballPos + (_lookTipballPos - worldPoint);
        _focusTipballTargetSize = PlayConstantData.Instance.CameraFocusTipballCameraSize;


        // Spawns the jian_tou marker one unit above the tipball, and its particle scale grows
        // toward 3 during the move.
        GameObject pointObj = Instantiate(ResourceLoadUtils.Load<GameObject>("Play/jian_tou", false));
        _particleScaler = pointObj.GetComponent<ParticleScaler>();
        _particleScaler.transform.position = tipballPos + new Vector3(0, 1, 0);
        _particleScalerValue = 3;

        // Dragging stays off until EndFocusTipball.
        _dragEnabled = false;

        _isMoveFocusTipball = true;
    }

    /// <summary>
    /// Must follow BeginFocusTipball, since it destroys the marker that call created; the rig then
    /// returns to the saved position and size with no callback.
    /// </summary>
    public void EndFocusTipball()
    {
        _focusTipballCallback = null;
        _focusTipballTargetPos = _lastFocusTipballPos;
        _focusTipballTargetSize = _lastFocusTipballSize;
        Destroy(_particleScaler.gameObject);
        _particleScaler = null;
        _dragEnabled = true;
        _isMoveFocusTipball = true;
    }

    private ParticleScaler _particleScaler;
    private float _particleScalerValue;


    private void MoveFocusTipball()
    {
        float value = PlayConstantData.Instance.CameraFocusTipballSpeed * Time.deltaTime;


        transform.position = Vector3.Lerp(transform.position, _focusTipballTargetPos, value);
        _camera.orthographicSize = Mathf.Lerp(_camera.orthographicSize, _focusTipballTargetSize, value);
        if (_particleScaler != null)
        {
            _particleScaler.particleScale = Mathf.Lerp(_particleScaler.particleScale, _particleScalerValue, value);
        }

        // Finishes only within 0.1 units (squared distance 0.01), a tighter limit than the 1 unit
        // of the axis close-up.
        if ((transform.position - _focusTipballTargetPos).sqrMagnitude < 0.01f)
        {
            _isMoveFocusTipball = false;

            transform.position = _focusTipballTargetPos;
            _camera.orthographicSize = _focusTipballTargetSize;

            if (_focusTipballCallback != null)
            {
                _focusTipballCallback();
                _focusTipballCallback = null;
            }
        }

    }

    #endregion

}
