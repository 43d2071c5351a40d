/*
 * Turns a press-and-drag on a gear wheel into placing a new gear. AutoMatchGearUpdate, registered
 * in Start for the OperateGear and Changing states, arms the gesture after a still 0.2 s hold;
 * CustomHeld then spawns a translucent shadow, picks a gear size from how far the touch is from
 * the clicked gear, and CheckLocalization asks GearModuleManager.MatchGearWheel whether that spot
 * is valid. On release GenerateObjReplaceShadow either builds the wheel, with a new axis unless
 * stacking on an existing one, records it and saves, or just drops the shadow. The fields carry
 * the gesture state across frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GearAutoMatchManager : MonoBehaviour
{
    public static GearAutoMatchManager Instance;

    private GameObject _clickGameObject;

    private GameObject _shadow;
    private Vector2 _beginMousePos;
    private bool _beginCalculate;
    private bool _runing;
    private bool _ingnoreToRun;

    /// <summary>
    /// True when the new gear will share the clicked gear's axis instead of getting a new axis
    /// beside it.
    /// </summary>
    private bool _isOverlayInAxis; //自动吸附是否重叠在轴上
    private int _curIndex; //当前索引，对应 齿轮类型，外径等数组
    /// <summary>
    /// _raidusAry[i] is the external radius of _typeAry[i]; both are rebuilt together in
    /// ResetAutoMatchGear.
    /// </summary>
    private float[] _raidusAry; //齿轮外径数组
    private GearData.GearType[] _typeAry; //齿轮类型数组
    /// <summary>
    /// Axis to stack onto; null means a new axis is created.
    /// </summary>
    private GameObject _relaColumn;

    private float _countTimer; //计数器
    private float _countTime = .2f; //计数时间

    private bool _Counting;

    /// <summary>
    /// Whether the shadow's current spot is a valid placement; release only builds a gear when
    /// true.
    /// </summary>
    private bool _localization;

    /// <summary>
    /// Gear the shadow meshes with, updated by MatchGearWheel through ref and added to
    /// _addNearMatchList on placement.
    /// </summary>
    private GameObject _nearMathch;

    private List<GameObject> _addNearMatchList = new List<GameObject>(); //在某一点吸附时，将所有有关联的齿轮纳入为列表
    private List<GameObject> _errorList = new List<GameObject>(); //当前状态下是否存在错误提示
    private static Action rs;

    private void Awake()
    {
        Instance = this;
        ResetAutoMatchGearToFree(); //默认全能辅助
    }

    void OnDestory()
    {
        Instance = this;
    }

    /// <summary>
    /// 当在机器中调整到某个关卡时调用
    /// </summary>
    public void ResetAutoMatchGear(List<GearData.GearType> classList)
    {
        // Sorts the caller's list in place by enum value, so the size steps follow that order.
        classList.Sort();

        _typeAry = classList.ToArray();
        _raidusAry = new float[_typeAry.Length];
        for (int i = 0; i < _typeAry.Length; ++i)
        {
            _raidusAry[i] = GearModuleManager.GetExternalRadiusByGear(_typeAry[i]);
        }
    }

    /// <summary>
    /// 初始化自动吸附
    /// </summary>
    public void ResetAutoMatchGearToFree()
    {
        GearData.GearType[] typeAry = new GearData.GearType[]
        {
            GearData.GearType.SixGear,
            GearData.GearType.EightGear,
            GearData.GearType.TenGear,
            GearData.GearType.TwelveGear,
            GearData.GearType.SixteenGear,
            GearData.GearType.EighteenGear,
            GearData.GearType.TwentyGear,
            GearData.GearType.TwentyFourGear,
            GearData.GearType.ThirtyGear
        };
        this.ResetAutoMatchGear(new List<GearData.GearType>(typeAry));
    }

    private void Start()
    {
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, AutoMatchGearUpdate);
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.Changing, AutoMatchGearUpdate);
    }

    public void AutoMatchGearUpdate()
    {
        if (InputUtils.OnPressed(0))
        {
            // A new press restarts the hold timer and disarms any previous gesture.
            _countTimer = 0f;
            _beginCalculate = false;
            _Counting = true;
        }
        else if (_Counting && !_beginCalculate && InputUtils.OnHeld(0))
        {
            // Any movement during the hold abandons the gesture until the next press.
            if (InputUtils.GetTouchDeltaPosition(0).sqrMagnitude > 0)
            {
                _Counting = false;
                _beginCalculate = false;
                return;
            }
            _countTimer += Time.deltaTime;
            // After 0.2 s held still, the press is resolved against the scene.
            if (_countTimer > _countTime)
            {
                _Counting = false;
                CustomPress();
            }
        }
        else if (_beginCalculate && InputUtils.OnHeld(0))
        {
            CustomHeld();
        }
        else if (_beginCalculate && InputUtils.OnReleased(0))
        {
            // Release gives camera dragging back; a gear is placed or discarded only if the shadow
            // had started following the touch.
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
            if (_runing)
            {
                GenerateObjReplaceShadow();
            }
        }
    }

    private void CustomPress()
    {
        // Every press starts from the smallest size and no stacking axis.
        _beginCalculate = false;
        _ingnoreToRun = false;
        _runing = false;
        _curIndex = 0;
        _relaColumn = null;
        if (!GearUIUtils.IsClickUI())
        {
            RaycastHit hit;
            Ray ray = Camera.main.ScreenPointToRay(InputUtils.GetTouchPosition(0));
            // Raycasts 300 units against the layer named "9"; the hit collider sits on a child
            // such as Radius/External, as built by CylinderMeshGenerator, so parent.parent is the
            // gear object.
            if (Physics.Raycast(ray, out hit, 300, 1 << LayerMask.NameToLayer("9")))
            {
                _isOverlayInAxis = false;

                var go = hit.transform.parent.parent.gameObject;
                if (go.GetComponent<CylinderMeshGenerator>()._objType != GearObjType.GearWheel)
                {
                    _beginCalculate = false;
                    return;
                }
                // A gear on another layer than the one being edited means the new gear goes onto
                // that gear's axis.
                if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(go)._layer !=
                    GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                {
                    _isOverlayInAxis = true;
                }
                // Only armed when at least one gear type is available.
                _beginCalculate = _typeAry.Length > 0;
                _clickGameObject = go;
                _beginMousePos = InputUtils.GetTouchPosition(0);

                //重叠在轴上
                if (_isOverlayInAxis)
                {
                    _relaColumn = GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(_clickGameObject);
                    var gearAxisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(_relaColumn);
                    // If the axis already carries a wheel on the current layer, the gesture
                    // switches to that wheel and places beside it instead of stacking.
                    for (int i = 0; i < gearAxisData._relaWheelList.Count; i++)
                    {
                        if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearAxisData._relaWheelList[i])._layer ==
                                GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                        {
                            _isOverlayInAxis = false;
                            _relaColumn = null;
                            _clickGameObject = GearHelpManager.Instance.GearDataBase.GetGearWheelDataByIndex(gearAxisData._relaWheelList[i])._relaWheelGo;
                            break;
                        }
                    }
                }
            }
        }
    }

    private void CustomHeld()
    {
        // _ingnoreToRun, set by the OnDragGear callback, forces one pass even without movement.
        if (InputUtils.GetTouchDeltaPosition(0) != Vector2.zero || _ingnoreToRun)
        {
            _ingnoreToRun = false;
            if (_beginCalculate && !_runing)
            {
                // 200 is in squared pixels, so the touch must move about 14 pixels from the press
                // point before the shadow appears.
                if ((InputUtils.GetTouchPosition(0) - _beginMousePos).sqrMagnitude > 200)
                {
                    // Starting a run turns off camera dragging and pauses automatic rotation; the
                    // OnDragGear callback then sets the OperateGear state.
                    GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(false);
                    _runing = true;
                    GenerateNewGearShadow();

                    GearHelpManager.Instance.GearOperateBase.PauseAutoRot(true);
                    //给相机移动添加动画
                    GearHelpManager.Instance.CameraOperateBase.OnDragGear(() =>
                    {
                        GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
                        _ingnoreToRun = true;
                    });
                }
            }
            if (_runing)
            {
                ClearErrorInfo();
                var mousePos2Word = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(InputUtils.GetTouchPosition(0), -1);

                if (null != _shadow)
                {
                    _shadow.transform.position = mousePos2Word;
                }

                var curWheelDis = GetTouchDis();
                var curRadius = _isOverlayInAxis ? GearModuleManager._axisRadius : GearModuleManager.GetExternalRadiusByGear(_clickGameObject);

                curRadius *= GearModuleManager._RadiusScale;

                // Distances are compared to the clicked radius plus a multiple of a candidate
                // radius: 2 when placing beside a gear, 1 on an axis. Taking _RadiusScale as 1,
                // clicked radius 1 and radii 0.5 and 0.8 at indices 0 and 1, at index 1 a distance
                // under 1 + 0.5*2 = 2 steps down, 2.6 or more steps up, and values between keep
                // the size.
                var curDelta = _isOverlayInAxis ? 1 : 2;

                //贴在原齿轮0上
                if (curWheelDis < curRadius)
                {
                    // Inside the clicked gear the shadow snaps to it and is hidden with
                    // _localization false, so releasing here places nothing; SetActive(false) must
                    // follow ChgLocalization, which reactivates the shadow.
                    _localization = false;
                    _shadow.transform.position = _clickGameObject.transform.position;
                    ChgLocalization();
                    _shadow.SetActive(false);
                    GearHelpManager.Instance.GearInfoBase.HideGearCount();
                }
                //贴在原齿轮-1上
                else if (_curIndex > 0 && curWheelDis < curRadius + _raidusAry[_curIndex - 1] * GearModuleManager._RadiusScale * curDelta)
                {
                    _curIndex--;
                    GenerateNewGearShadow();
                    // Re-entering the update lets the size be re-evaluated within the same frame
                    // after each step.
                    AutoMatchGearUpdate();
                }
                //贴在原齿轮+1上
                else if (_curIndex < _raidusAry.Length - 1 && curWheelDis >= curRadius + _raidusAry[_curIndex] * GearModuleManager._RadiusScale * curDelta)
                {
                    _curIndex++;
                    GenerateNewGearShadow();
                    AutoMatchGearUpdate();
                }
                else
                {
                    CheckLocalization();
                }
            }
        }
    }

    /// <summary>
    /// 产生新的
    /// </summary>
    private void GenerateNewGearShadow()
    {
        // Stops a pending DelayShowObj and destroys the old shadow at once, so only one shadow is
        // kept.
        StopAllCoroutines();
        if (null != _shadow)
        {
            DestroyImmediate(_shadow);
        }
        _shadow = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/" + _typeAry[_curIndex].ToString(), false));
        GearUIUtils.ShowOneChild(_shadow.transform.FindChild("Obj"), GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex() / 2 - 1);
        _shadow.name = _typeAry[_curIndex].ToString();
        _shadow.SetActive(false);
        _shadow.transform.SetParent(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerParent().transform);
        _shadow.transform.localScale = Vector3.one;
        // Removing the Radius subtree drops the MeshColliders that CylinderMeshGenerator builds
        // under it.
        DestroyImmediate(_shadow.transform.FindChild("Radius").gameObject);

        GearMatUse.SetMatByObj(_shadow.transform, (int)GearMatUse.MatType.LightColor);

        StartCoroutine(DelayShowObj());
    }

    private IEnumerator DelayShowObj()
    {
        // A yielded integer resumes the coroutine on the next frame, so the new shadow shows one
        // frame after creation.
        yield return 2;
        if (null != _shadow)
        {
            _shadow.SetActive(true);
        }
    }

    /// <summary>
    /// Run结束时操作
    /// </summary>
    private void GenerateObjReplaceShadow()
    {
        if (_localization)
        {
            // The axis count limit blocks only placements that need a new axis; stacking on an
            // existing axis ignores it.
            var limitInfo = PlayTaskData.Instance.IsAxisCountLimitInValid();
            if (!_isOverlayInAxis && limitInfo._item1)
            {
                PromptManager.Instance.MessageBox(PromptManager.Type.FloatingTip, limitInfo._item2, null);
            }
            else
            {
                //创建转动齿轮
                var data = new GearData.GearWheelData();
                // Position and rotation come from the shadow's local transform, relative to the
                // current layer's parent it was attached to.
                data._gearPos = _shadow.transform.localPosition;
                data._gearRot = _shadow.transform.localRotation;
                data._gearType = _typeAry[_curIndex];
                data._layer = GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex();
                var go = GearHelpManager.Instance.GearDataBase.AddGearWheel(data, false, -1, false);

                GearData.GearAxisData axisData = null;
                if (!_isOverlayInAxis)
                {
                    //创建转动对象
                    axisData = new GearData.GearAxisData();
                    axisData._axisPos = _shadow.transform.localPosition;
                    axisData._axisRot = Quaternion.identity;
                    _relaColumn = GearHelpManager.Instance.GearDataBase.AddGearAxis(axisData, false, -1, false);
                }
                else
                {
                    var tmpAxisGo = GearHelpManager.Instance.GearDataBase.GetAxisObjByGearObj(_clickGameObject);
                    axisData = GearHelpManager.Instance.GearDataBase.GetGearAxisDataByGameObject(tmpAxisGo);
                }

                //绑定齿轮到转动对象
                GearHelpManager.Instance.GearDataBase.AddGearToAxis(data, axisData);

                // The near gear from matching joins the related gears before they are linked to
                // the new wheel.
                if (null != _nearMathch)
                {
                    _addNearMatchList.Add(_nearMathch);
                }
                if (_addNearMatchList.Count > 0)
                {
                    GearHelpManager.Instance.GearDataBase.AddNearGear(data, _addNearMatchList);
                }

                if (PlaySelectLevelNode._saveEnabled)
                {
                    //保存数据到本地
                    GearHelpManager.Instance.GearDataBase.Save();
                }

                GearHelpManager.Instance.GearOperateBase.SetNewSelectObj(go);
                GearHelpManager.Instance.GearOperateBase.RefreshGearPropOperateBtn();

                //添加操作列表
                var tmpRecord = new GearData.OperateRecord();
                tmpRecord._isAdd = true;
                tmpRecord._wheelIndex = GearHelpManager.Instance.GearDataBase.GetGearWheelIndexByGameObject(go);
                tmpRecord._wheelData = data;
                tmpRecord._relaAxisId = GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(_relaColumn);
                if (!_isOverlayInAxis)
                {
                    tmpRecord._relaAxisId = -1;
                    tmpRecord._axisDic = new Dictionary<int, GearData.GearAxisData>();
                    tmpRecord._axisDic.Add(GearHelpManager.Instance.GearDataBase.GetGearAxisIndexByGameObject(axisData._relaAxisGo), axisData);
                }
                GearHelpManager.Instance.AddOperateRecord(tmpRecord);

                AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Gear"), false, false);

                // Auto rotation, paused when the run began, is restarted when _ShouldAutoRoting is
                // set; the cancel branch passes different flags.
                if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
                {
                    GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, true, false, false);
                }

                PlayTipBallMove.ResetAllTipBall(false);
            }
        }
        else
        {
            if (GearHelpManager.Instance.GearOperateBase._ShouldAutoRoting)
            {
                GearHelpManager.Instance.GearOperateBase.PlayAutoRot(true, false, false, false);

            }
        }

        // Whether or not a gear was built, the shadow is destroyed and the callback handed to
        // EndDragGear restores the OperateGear state and camera dragging.
        PlayTipBallMove.ReRun();
        ClearErrorInfo();
        Destroy(_shadow);
        GearHelpManager.Instance.CameraOperateBase.EndDragGear(() =>
        {
            GearOperateStateController.Instance.SetGearOperateState(GearOperateStateController.GearOperateState.OperateGear);
            GearHelpManager.Instance.CameraOperateBase.SetDragEnableSts(true);
        });

        GearHelpManager.Instance.GearInfoBase.HideGearCount();

        //UI选中层
        GearHelpManager.Instance.GearOperateBase.SelectLayer(GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex());
    }

    /// <summary>
    /// 检查是否自动吸附
    /// </summary>
    private void CheckLocalization()
    {
        //显示当前齿轮数量
        GearHelpManager.Instance.GearInfoBase.ShowEspecialCount((int)_typeAry[_curIndex]);

        // Stacking is decided by whether a target axis was found, and when placing beside, the
        // clicked gear is the starting guess for the near gear.
        _localization = true;
        _isOverlayInAxis = !(_relaColumn == null);
        if (!_isOverlayInAxis)
        {
            _nearMathch = _clickGameObject;
        }

        var gearModuleInfo = GearModuleManager.MatchGearWheel(_shadow, _shadow, _relaColumn, ref _nearMathch, _isOverlayInAxis, 
            GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward, 0);
        // MatchGearWheel's _isAdjust decides validity and its _relaList replaces the gears to
        // link; an invalid spot shows its _reason.
        _localization = gearModuleInfo._isAdjust;
        _addNearMatchList = gearModuleInfo._relaList;
        if (!_localization)
        {
            GearHelpManager.Instance.GearInfoBase.ShowErrorTip(gearModuleInfo._reason);
        }
        ChgLocalization();
    }

    /// <summary>
    /// 获取触屏和轮子中心的距离
    /// </summary>
    private float GetTouchDis()
    {
        Vector3 touchPos = GearHelpManager.Instance.CameraOperateBase.GetWorldPosByTouch(InputUtils.GetTouchPosition(0), -1);
        Vector3 wheelPos = _clickGameObject.transform.position;
        // transform.forward is unit length, so the cross product's magnitude is the offset's
        // distance from the viewing axis, ignoring depth: an offset (3,0,4) with forward (0,0,1)
        // gives 3.
        float curWheelDis = Vector3.Cross(touchPos - wheelPos, GearHelpManager.Instance.CameraOperateBase.GetLookAtObj().transform.forward).magnitude;
        return curWheelDis;
    }

    /// <summary>
    /// 修改吸附状态
    /// </summary>
    private void ChgLocalization()
    {
        // LightColor marks a valid spot and ErrorColor an invalid one; the shadow is also made
        // visible.
        int newType = _localization ? (int)GearMatUse.MatType.LightColor : (int)GearMatUse.MatType.ErrorColor;
        GearMatUse.SetMatByObj(_shadow.transform, newType);
        _shadow.SetActive(true);
    }

    private void ClearErrorInfo()
    {
        GearHelpManager.Instance.GearInfoBase.HideErrorTip();
        foreach (var item in _errorList)
        {
            if (null != item)
            {
                // Listed gears on the current layer return to normal materials and others are
                // tinted light; the shadow is reset to light each time.
                if (GearHelpManager.Instance.GearDataBase.GetGearWheelDataByGameObject(item)._layer ==
                GearHelpManager.Instance.CameraOperateBase.GetCurrentLayerIndex())
                {
                    GearMatUse.ResetNormalMatByObj(item.transform, true);
                }
                else
                {
                    GearMatUse.SetMatByObj(item.transform, (int)GearMatUse.MatType.LightColor);
                }
            }
        }
        GearMatUse.SetMatByObj(_shadow.transform, (int)GearMatUse.MatType.LightColor);
        _errorList.Clear();
    }
}
