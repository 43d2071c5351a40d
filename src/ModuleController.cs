/*
 * Runs a board of step cells in a Unity scene and moves the tip ball piece along it. Start loads
 * the config tables, finds scene objects, maps each configured step id to a cell Transform,
 * restores each step's saved state and places the ball. A move needs GetMoveNumber first, which
 * sets tipBallMove and fills targetPoints with a random path; BeginTipBallMove then runs
 * TipBallMove, which reads that list, sweeps an effect over the passed cells, jumps the ball and
 * hands off to TipBallMoveDone. ExecuteStep then acts by step type. Step state is kept in
 * ModuleLocalData, and cell visuals are painted by whoever subscribes to SetExtraArtCallback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Miroza.Config;
using Miroza.Tutorial;
using Miroza.UI;

/// <summary>
/// 模块控制脚本
/// </summary>
public class ModuleController : MonoBehaviour
{
    #region 数据
    
    /// <summary>
    /// 模块控制脚本单例
    /// </summary>
    private static ModuleController _instance;

    /// <summary>
    /// 模块控制脚本单例
    /// </summary>
    public static ModuleController Instance { get { return _instance; } }

    /// <summary>
    /// 开始模块委托
    /// </summary>
    public static Action StartModuleCallback;
    #endregion


    #region 初始化

    /// <summary>
    /// 初始化脚本单例
    /// </summary>
    private void Awake()
    {
        // Other scripts reach the controller through Instance, so anything that calls it must run
        // after this Awake.
        _instance = this;
    }

    /// <summary>
    /// 释放脚本单例
    /// </summary>
    void OnDestory()
    {
        _instance = null;
    }
    
    /// <summary>
    /// 初始化
    /// </summary>
    void Start ()
    {
        #region 初始化
        // The order matters: config tables must be loaded before the board reads StepPointConfig,
        // scene objects must be found before InitGameObject hides the box, and stepTransforms must
        // be filled before InitTipBallData indexes it by the saved step.
        InitConfig();
        InitPrefabs();
        InitGameObject();
        LoadModuleStepPointDataByConfig();
        InitTipBallData();
        RefreshMark();
        // When this flag is set, InitFinishModuleTipBall moves the ball onto the terminal spot if
        // the module is already finished.
        if (ModuleInfo.isOpenedApplication)
        {
            InitFinishModuleTipBall();
        }
        #endregion
        #region UI
        // The page opens only after the board is built.
        PageManager.Instance.OpenPage<ModulePage>();
        #endregion
        #region 委托
        // Subscribers run last, so they see a filled stepTransforms map and restored step states.
        if (StartModuleCallback != null)
        {
            StartModuleCallback();            
        }
        #endregion
    }

    /// <summary>
    /// 读取配置文件
    /// </summary>
    void InitConfig()
    {
        // Later code reads each of these tables through ConfigUtils.GetConfig and assumes it is
        // loaded.
        ConfigUtils.LoadConfig(typeof(LocalizationConfig));
        ConfigUtils.LoadConfig(typeof(StepPointConfig));
        ConfigUtils.LoadConfig(typeof(PlayConfig));
        ConfigUtils.LoadConfig(typeof(BaiKeEntryConfig));
        ConfigUtils.LoadConfig(typeof(ExaminationConfig));
    }

    /// <summary>
    /// 初始化需要的预制体
    /// </summary>
    void InitPrefabs()
    {
        // GameObject.Find matches only active objects by name. App_Box has to be found here,
        // before InitGameObject deactivates it, or it can no longer be found this way.
        Mark = GameObject.Find("App_GanTanHao");
        gridParent = GameObject.Find("Grid").transform;
        boxTransform = GameObject.Find("App_Box").transform;
        terminalTrans = GameObject.Find("Terminal").transform;
    }

    /// <summary>
    /// 初始化需要的游戏物体
    /// </summary>
    void InitGameObject()
    {
        // The instance is created at (1,1,1), and SetParent keeps its world position.
        // InitTipBallData keeps this y, so a resting height of 1 carries into every later move.
        tipBall = Instantiate(ModuleDataBase.Instance.TipBall, Vector3.one, Quaternion.identity);
        tipBall.transform.SetParent(transform.parent);
        //Box初始化
        boxTransform.gameObject.SetActive(false);
    }
    #endregion


    #region 棋格数据
    /// <summary>
    /// 棋格信息数据
    /// </summary>
    private Dictionary<int, Transform> stepTransforms = new Dictionary<int, Transform>();

    /// <summary>
    /// 五角星数据
    /// </summary>
    private Dictionary<int, GameObject> starGameObjects = new Dictionary<int, GameObject>();

    /// <summary>
    /// 提宝模型
    /// </summary>
    [HideInInspector]
    public GameObject tipBall;

    /// <summary>
    /// 组件
    /// </summary>
    private Transform gridParent;

    /// <summary>
    /// RefreshMark shows or hides this object according to ExploreDataUtils._hasGotTodayProp.
    /// </summary>
    private  GameObject Mark;

    /// <summary>
    /// Box组件
    /// </summary>
    private Transform boxTransform;

    /// <summary>
    /// logo飞机组件
    /// </summary>
    private Transform terminalTrans;

    /// <summary>
    /// 提宝身体材质
    /// </summary>
    public Material tipballBody;

    /// <summary>
    /// 棋格变换特效速度
    /// </summary>
    private float TransformEffectSpeed = 30f;

    /// <summary>
    /// 获取棋格动态数据
    /// </summary>
    public Dictionary<int, Transform> GetStepTrans { get { return stepTransforms; } }

    /// <summary>
    /// 五角星序列
    /// </summary>
    public Dictionary<int, GameObject> GetStarGameObjects { get { return starGameObjects; } }

    /// <summary>
    /// 根据配置表加载棋格上的随机动态数据
    /// </summary>
    private void LoadModuleStepPointDataByConfig()
    {
        // Each config id must match a child of Grid that carries that id as its name. The stored
        // anchor is the "body" child for Start cells, the "TipballPosition" child for Explore
        // cells, and the cell root for all other types. Dictionary.Add throws if an id is added
        // twice.
        foreach (StepPointConfigItem item in ConfigUtils.GetConfig<StepPointConfig>()._items.Values)
        {
            Transform grid = gridParent.FindChild(item.id.ToString()).gameObject.transform;
            if (StepPointType.Box.Equals(item.stepPointType))
            {
                grid.name = "Box";
            }
            switch (item.stepPointType)
            {
                case StepPointType.Start:
                    stepTransforms.Add(item.id, grid.FindChild("body"));
                    break;
                case StepPointType.Explore:
                    stepTransforms.Add(item.id, grid.FindChild("TipballPosition"));
                    break;
                default:
                    stepTransforms.Add(item.id, grid);
                    break;
            }
            // State goes in before the art refresh, because RefreshStepPointArtPresent reads the
            // saved state to decide how to paint.
            InitStepStatusData(item);//初始化棋格状态数据
            RefreshStepPointArtPresent(item);//刷新棋格表现
        }
        // An id of 0 means no step is recorded. Otherwise the step recorded by ExecuteStep's Click
        // path gets its current-step highlight back when the board is rebuilt.
        StepPointConfigItem item1 = ModuleInfo.GetOnceItem();
        if (!item1.id.Equals(0))
        {
            RefreshFinishStepEffect(stepTransforms[ModuleInfo.GetOnceItem().id]);
        }
    }

    /// <summary>
    /// 根据配置表初始化棋格状态数据
    /// </summary>
    /// <param name="item"></param>
    void InitStepStatusData(StepPointConfigItem item)
    {
        // Completion is worked out again on every load. A Play step counts as finished from saved
        // play data, a Wiki step when its entries are active, and a Test step when its questions
        // are complete. Empty, Class and the other types are left as saved. FinishStep writes only
        // when the step is not already Finish.
        switch (item.stepPointType)
        {
            case StepPointType.Play:
                if (ModuleLocalData.Instance.IsItemFinish(item))
                {
                    if (ConfigUtils.GetConfig<PlayConfig>().Get(item.belong).showStar)
                    {
                        SetStars(item);
                    }
                    FinishStep(item);
                }
                break;
            case StepPointType.Empty:
            case StepPointType.Class:
                break;
            case StepPointType.Wiki:
                if (ConfigUtils.GetConfig<BaiKeEntryConfig>().
                    IsEntriesActive(item.param))
                {
                    FinishStep(item);
                }     
                break;
            case StepPointType.Test:
                if (ConfigUtils.GetConfig<ExaminationConfig>().IsQuestionsComplete(item.param))
                {
                    FinishStep(item);
                }
                break;
        }
        // This gives every configured id an entry in StepPointStates, with Unpass as the default.
        if (!ModuleLocalData.Instance.StepPointStates.ContainsKey(item.id))
        {
            ModuleLocalData.Instance.StepPointStates.Add(item.id, StepPointState.Unpass);
        }
    }

    /// <summary>
    /// 根据项目数据初始化五角星
    /// </summary>
    void SetStars(StepPointConfigItem item)
    {
        // The three BlackStar children are always shown, and each has a YellowStar fill. For
        // example, a saved Rank of 2 lights stars 0 and 1 (0<2, 1<2) and leaves star 2 dark. If
        // there is no record for item.param, every fill stays off. Indexing GetPlayData by
        // item.belong assumes that key exists.
        Transform trans = stepTransforms[item.id];
        Transform[] stars = new Transform[3] {trans.FindChild("BlackStar0"), trans.FindChild("BlackStar1"), trans.FindChild("BlackStar2")};
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].gameObject.SetActive(true);
        }
        if (ModuleLocalData.Instance.GetPlayData[item.belong].ContainsKey(item.param))
        {
            int f = ModuleLocalData.Instance.GetPlayData[item.belong][item.param].Rank;
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].FindChild("YellowStar").gameObject.SetActive(i < f);
            }
        }
        else
        {
            for (int i = 0; i < stars.Length; i++)
            {
                stars[i].FindChild("YellowStar").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 刷新某个棋格表现状态
    /// </summary>
    void RefreshStepPointArtPresent(StepPointConfigItem item, StepPointState status = StepPointState.Unpass)
    {
        // Unpass works as "no override" here: passing it, or leaving it out, paints the saved
        // state instead, so a caller cannot force an Unpass look over a saved Pass or Finish.
        // Without a subscriber to SetExtraArtCallback, nothing visible changes.
        StepPointState state = status;
        if (state.Equals(StepPointState.Unpass))
        {
            state = ModuleLocalData.Instance.GetStepPointState(item.id);
        }
        if (SetExtraArtCallback != null)
        {
            Transform trans = stepTransforms[item.id];
            SetExtraArtCallback(item, state, trans);
        }
    }

    /// <summary>
    /// 设置棋格额外表现
    /// </summary>
    public static Action<StepPointConfigItem, StepPointState, Transform> SetExtraArtCallback;
    #endregion

    
    #region 提宝数据
    /// <summary>
    /// 视角移动点数据
    /// </summary>
    [HideInInspector]
    public Transform FocusTipBallCameraPoint;

    /// <summary>
    /// 提宝是否正在lol
    /// </summary>
    private bool tipballIsLol;

    /// <summary>
    /// 初始化提宝数据
    /// </summary>
    void InitTipBallData()
    {
        // On a terminal step the ball copies the terminal transform, and Vector3.zero marks that
        // no look-at is needed. On other steps it takes the current cell's x and z and keeps its
        // own height.
        Transform currentTrans = stepTransforms[ModuleLocalData.Instance.Step];
        Vector3 lookTargetPoint;
        if (ModuleLocalData.Instance.GetCurrentItem().isTerminal)
        {
            tipBall.transform.position = terminalTrans.position;
            tipBall.transform.rotation = terminalTrans.rotation;
            lookTargetPoint = Vector3.zero;
        }
        else
        {
            tipBall.transform.position = new Vector3(currentTrans.position.x,
                tipBall.transform.position.y, currentTrans.position.z);
            int index = 1;
            // This looks ahead for the first cell whose x scale is at least 1, stopping at the
            // terminal. For example, at Step 4 with cell 5 scaled 0.5 and cell 6 at 1, index ends
            // at 2 and the ball faces cell 6.
            while (stepTransforms[ModuleLocalData.Instance.Step + index].localScale.x < 1)
            {
                index++;
                if (ConfigUtils.GetConfig<StepPointConfig>().
                    Get(ModuleLocalData.Instance.Step + index).isTerminal)
                {
                    break;
                }
            }
            lookTargetPoint = stepTransforms[ModuleLocalData.Instance.Step + index].position;
            // The target's height is flattened to the ball's own, so LookAt turns the ball only
            // around Y.
            lookTargetPoint.y = tipBall.transform.position.y;
        }
        FocusTipBallCameraPoint = tipBall.transform.FindChild("CameraPoint");
        // The coroutine sets tipballIsLol before its first yield, and nothing here clears it, so
        // this guard keeps a second loop from starting.
        if (ModuleLocalData.Instance.IsFinish && !tipballIsLol && PageManager.Instance.CurrentPage == ModulePage.Instance)
        {
            StartCoroutine(TipballLol());
        }
        if (!lookTargetPoint.Equals(Vector3.zero))
        {
            tipBall.transform.LookAt(lookTargetPoint);            
        }
    }

    /// <summary>
    /// 初始化最终模块提宝
    /// </summary>
    public void InitFinishModuleTipBall()
    {
        // tipBall is null until InitGameObject has run, so callers before Start are tolerated.
        if (ModuleLocalData.Instance.IsFinish && tipBall != null)
        {
            tipBall.transform.position = terminalTrans.position;
            tipBall.transform.rotation = terminalTrans.rotation;
        }
    }

    /// <summary>
    /// 提宝lol
    /// </summary>
    /// <returns></returns>
    IEnumerator TipballLol()
    {
        // Loops for as long as the coroutine lives. After each trigger it waits the current
        // state's length plus 2 seconds.
        while (true)
        {
            tipballIsLol = true;
            tipBall.transform.FindChild("TipBall").GetComponent<Animator>().SetTrigger("lol");
            yield return new WaitForSeconds(
                tipBall.transform.FindChild("TipBall").GetComponent<Animator>().
                    GetCurrentAnimatorStateInfo(0).length + 2f);
        }
    }

    /// <summary>
    /// 修改Mark
    /// </summary>
    private void RefreshMark()
    {
        // With no delegate assigned, the mark is hidden.
        if (ExploreDataUtils._hasGotTodayProp != null)
        {
            Mark.SetActive(ExploreDataUtils._hasGotTodayProp());
        }
        else
        {
            Mark.SetActive(false);
        }
    }
    #endregion


    #region 提宝移动
    /// <summary>
    /// 提宝移动目标点
    /// </summary>
    private Vector3 tipBallTarget;

    /// <summary>
    /// 进入App模块的动画播放完毕
    /// </summary>
    public void CameraAnimatorEnd()
    {
        // If StartTutorial returns false, meaning the tutorial did not start, the module tutorial
        // is marked finished so this branch is not entered again.
        if (!ModuleLocalData.Instance.IsFinishTutorial)
        {
            if (!TutorialManager.Instance.StartTutorial("App/APP"))
            {
                ModuleLocalData.Instance.FinishModuleTutorial();
            }
        }
        InitFinishModuleTipBall();
    }

    /// <summary>
    /// 提宝是否正在移动
    /// </summary>
    private bool tipBallMove;

    /// <summary>
    /// 提宝移动开始委托
    /// </summary>
    public static Action BeginTipBallMoveCallback;

    /// <summary>
    /// 提宝移动完毕委托
    /// </summary>
    public static Action TipBallMoveDoneCallback;
    
    /// <summary>
    /// 开始提宝移动、镜头移动
    /// </summary>
    public void BeginTipBallMove()
    {
        // Needs GetMoveNumber to have filled targetPoints. If the list is empty, the coroutine
        // skips both the sweep and the jump.
        if (BeginTipBallMoveCallback != null)
        {
            BeginTipBallMoveCallback();
        }
        ModuleCameraAnimation.Instance.PlayExtraAnimation();
        StartCoroutine(TipBallMove());
    }

    /// <summary>
    /// 提宝移动
    /// </summary>
    IEnumerator TipBallMove()
    {
        // targetPoints holds one point per cell moved plus a final facing point. For example, from
        // Step 3, if the roll fails at 4 and succeeds at 5, and 7 is the next cell with a rate,
        // the list is [p4,p5,p7]. Cells 4 and 5 are swept, and the ball lands on p5 facing p7.
        // Cells are indexed as Step+i+1, so step ids are treated as consecutive.
        Transform tempTransformEffect = null;
        int tempStep = ModuleLocalData.Instance.Step;

        for (int i = 0; i < (targetPoints.Count - 1); i++)
        {
            StepPointConfigItem tempItem = ConfigUtils.GetConfig<StepPointConfig>().
                Get(tempStep + i + 1);
            // Sweeping stops at an Explore cell, and Empty cells get no effect.
            if (tempItem.stepPointType.Equals(StepPointType.Explore))
            {
                break;
            }
            if (tempItem.stepPointType.Equals(StepPointType.Empty))
            {
                continue;
            }
            tempTransformEffect = stepTransforms[tempStep + i + 1].FindChild("TransformEffect");
            while (tempTransformEffect.localScale.x < 6 || tempTransformEffect.localScale.y < 6)
            {
                tempTransformEffect.localScale += 
                    new Vector3(TransformEffectSpeed, TransformEffectSpeed, 0) * Time.deltaTime;
                yield return null;
            }//增加大小
            RefreshStepPointArtPresent(tempItem, StepPointState.Pass);
            while (tempTransformEffect.localScale.x > 0 || tempTransformEffect.localScale.y > 0)
            {
                tempTransformEffect.localScale -=
                    new Vector3(TransformEffectSpeed, TransformEffectSpeed, 0) * Time.deltaTime;
                yield return null;
            }//减少大小
            tempTransformEffect.localScale = Vector3.zero;
        }
        StepPointConfigItem item=new StepPointConfigItem ();
        // index is the landing point. MoveStep advances the saved step by index+1 cells, and
        // targetPoints[index+1] is the facing point. A terminal landing is replaced by the fixed
        // explore position and facing target from ModuleConstantData.
        int index = targetPoints.Count - 2;
        if (index >= 0)
        {
            ModuleLocalData.Instance.MoveStep(index + 1);
            item = ModuleLocalData.Instance.GetCurrentItem();
            tipBallTarget = targetPoints[index];
            tipBallTarget.y = tipBall.transform.position.y;
            if (item.isTerminal)
            {
                tipBallTarget = ModuleConstantData.Instance.TipballPositionInExplore;
            }
            Vector3 target = targetPoints[index + 1];
            target.y = tipBallTarget.y;
            Vector3 targetDis = target - tipBallTarget;
            if (item.isTerminal)
            {
                targetDis = new Vector3(ModuleConstantData.Instance.TipballInExploreLookAtTarget.x 
                    - tipBallTarget.x, 0,
                    ModuleConstantData.Instance.TipballInExploreLookAtTarget.z 
                    - tipBallTarget.z);
            }
            // The ball moves in a straight line along temp while its height follows a tent shape:
            // (1 - dis/midDis) * TipBallJumpHeight above the target height. The offset is 0 at the
            // start, the full jump height at the midpoint, and 0 again at the end.
            Vector3 temp = tipBallTarget - tipBall.transform.position;
            Vector3 midPoint = temp * 0.5f + tipBall.transform.position;
            float midDis = temp.magnitude*0.5f;
            // The loop ends within about 0.32 units in xz (a squared distance of 0.1). With the
            // resting height of 1, running past the landing point makes the offset negative, which
            // drops y below 0.9 and also ends the loop.
            while ((new Vector2(tipBall.transform.position.x, tipBall.transform.position.z) - new Vector2(tipBallTarget.x, tipBallTarget.z)).sqrMagnitude > 0.1f &&
                tipBall.transform.position.y > 0.9f)
            {
                tipBall.transform.position +=
                    temp.normalized * Time.deltaTime * ModuleConstantData.Instance.TipBallMoveSpeed;
                float dis = Vector2.Distance(new Vector2(tipBall.transform.position.x, tipBall.transform.position.z),
                    new Vector2(midPoint.x, midPoint.z));
                float positionY = (1 - dis/midDis) * ModuleConstantData.Instance.TipBallJumpHeight + tipBallTarget.y;
                tipBall.transform.position = new Vector3(tipBall.transform.position.x, positionY, tipBall.transform.position.z);
                yield return null;
            }
            AudioManager.Instance.PlaySfx("Jump");
            // The ball snaps to the exact target and the landing cell shakes. It then turns toward
            // targetDis in the direction from GetRotateDirection until within 5 degrees, and
            // LookAt finishes the alignment.
            tipBall.transform.position = tipBallTarget;
            StartCoroutine(StepShock(stepTransforms[ModuleLocalData.Instance.Step]));
            int rotateDirection = GetRotateDirection(tipBall.transform.forward, targetDis);
            if (!rotateDirection.Equals(0))
            {
                if (ModuleConstantData.Instance.IsTipBallRotate)
                {
                    while (Vector3.Angle(tipBall.transform.forward, targetDis) > 5f)
                    {
                        tipBall.transform.Rotate(new Vector3(0f, ModuleConstantData.Instance.TipBallRotateSpeed
                                        * Time.deltaTime * rotateDirection, 0f));
                        yield return null;
                        
                    }
                }
            }
            if (item.isTerminal)
            {
                tipBall.transform.LookAt(ModuleConstantData.Instance.TipballInExploreLookAtTarget);
            }
            else
            {
                tipBall.transform.LookAt(target);
            }
        }
        // Non-Empty landings are set to Ready and repainted. An Empty landing finishes at once.
        // Any other landing waits for the camera focus, then TipBallSmile, which calls
        // TipBallMoveDone 1.5 s later.
        if (!item.stepPointType.Equals(StepPointType.Empty))
        {
            ReadyStep(item);
        }
        RefreshStepPointArtPresent(item);
        if (item.stepPointType.Equals(StepPointType.Empty))
        {
            TipBallMoveDone();
        }
        else
        {
            ModuleCameraAnimation.Instance.FocusTipBall(TipBallSmile);
        }
    }

    /// <summary>
    /// 提宝微笑
    /// </summary>
    void TipBallSmile()
    {
        StartCoroutine(DelayTipBallSmile());
    }

    /// <summary>
    /// 延迟一定时间再提宝微笑
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayTipBallSmile()
    {
        tipBall.transform.GetChild(0).GetComponent<Animator>().SetTrigger("smile");
        yield return new WaitForSeconds(1.5f);
        TipBallMoveDone();
    }

    /// <summary>
    /// 提宝已经移动，reset一些状态，开始视角相机恢复动画
    /// </summary>
    public void TipBallLol()
    {
        // Waits one frame, plays the "lol" trigger, then returns the camera after 1.5 s.
        StartCoroutine(DelayTipBallLol());
    }

    /// <summary>
    /// 延迟一定时间再提宝lol
    /// </summary>
    /// <returns></returns>
    IEnumerator DelayTipBallLol()
    {
        yield return null;
        tipBall.transform.GetChild(0).GetComponent<Animator>().SetTrigger("lol");
        yield return new WaitForSeconds(1.5f);
        ModuleCameraAnimation.Instance.UnFocusTipBall();
    }

    /// <summary>
    /// 提宝－ResetCallback
    /// </summary>
    private void CameraRecovery()
    {
        ModuleCameraAnimation.Instance.UnFocusTipBall();
    }

    /// <summary>
    /// 计算v1 to v2 的夹角并获取旋转方向(1:顺时针,-1:逆时针)
    /// </summary>
    /// <param name="orgin"></param>
    /// <param name="target"></param>
    /// <returns></returns>
    int GetRotateDirection(Vector3 orgin, Vector3 target)            //计算v1 to v2 的夹角
    {
        // The sign of the cross product's y tells which way to turn. For forward (0,0,1) and
        // target (1,0,0), the cross is (0,1,0), giving 1, and a positive Y rotation turns the ball
        // toward +x. Parallel or opposite vectors give 0, which skips the turn.
        Vector3 b = Vector3.Cross(orgin, target);
        if (b.y == 0f)
        {
            return 0;
        }
        return b.y > 0? 1: -1;
    }

    /// <summary>
    /// 获取执行目标形式的数量包括空格子
    /// </summary>
    /// <returns></returns>
    public int GetMoveNumber()
    {
        // tipBallMove blocks a new path roll while a move is running, and a repeat request returns
        // 0. TipBallMoveDone clears the flag. When the module is finished, the list stays empty
        // and this returns -1.
        if (!tipBallMove)
        {
            tipBallMove = true;
            GetSteps(ModuleLocalData.Instance.Step);
            return (targetPoints.Count - 1);
        }
        return 0;
    }

    /// <summary>
    /// 目标形式点集合
    /// </summary>
    private List<Vector3> targetPoints = new List<Vector3>();

    /// <summary>
    /// 提宝从currentStep开始前进到某一个有效步骤的目标点集合
    /// </summary>
    /// <param name="currentStep"></param>
    private void GetSteps(int currentStep)
    {
        // Random.Range(1,101) gives 1 to 100, so a cell stops the walk with a chance of rate%. A
        // rate of 30 means 30%, 100 always stops, and 0 never does. After a stop, the next cell
        // with a rate above 0 (or the terminal, offset by (-1,0,-1)) is added as the facing point.
        // Reaching the terminal without a stop adds the terminal cell and its offset point.
        targetPoints.Clear();
        if (ModuleLocalData.Instance.IsFinish)
        {
            return;
        }
        while (true)
        {
            StepPointConfigItem item = ConfigUtils.GetConfig<StepPointConfig>().GetNext(currentStep);
            targetPoints.Add(stepTransforms[item.id].position);
            if (item.isTerminal)
            {
                targetPoints.Add(stepTransforms[item.id].position + new Vector3(-1, 0, -1));
                break;
            }
            int random = UnityEngine.Random.Range(1, 101);
            if (item.rate >= random)
            {
                int id = item.id;
                while (true)
                {
                    StepPointConfigItem item1 = ConfigUtils.GetConfig<StepPointConfig>().GetNext(id);
                    if (item1.isTerminal)
                    {
                        targetPoints.Add(stepTransforms[item1.id].position + new Vector3(-1, 0, -1));
                        break;
                    }
                    if (item1.rate > 0)
                    {
                        targetPoints.Add(stepTransforms[item1.id].position);
                        break;
                    }
                    id++;
                }
                break;
            }
            currentStep += 1;
        }
    }
    #endregion


    #region 点击步骤
    /// <summary>
    /// 点击某一个动态完成步骤
    /// </summary>
    /// <param name="item"></param>
    public void ClickFinishStep(StepPointConfigItem item)
    {
        // Click highlights the step and records it as the once item.
        ExecuteStep(item, ModuleExecuteType.Click);
    }

    /// <summary>
    /// 点击某个经过的步骤
    /// </summary>
    /// <param name="item"></param>
    public void ClickPassStep(StepPointConfigItem item)
    {
        // Only these four types react. If StartTutorial returns false, meaning no dialog ran, the
        // step runs at once. Otherwise the same action runs when the tutorial ends.
        switch (item.stepPointType)
        {
            case StepPointType.Play:
            case StepPointType.Class:
            case StepPointType.Wiki:
            case StepPointType.Test:
                if (!TutorialManager.Instance.StartTutorial(item.dialog, 
                    () =>
                {
                    ExecuteStep(item, ModuleExecuteType.Click);
                    CameraRecovery();
                }))
                {
                    ExecuteStep(item, ModuleExecuteType.Click);
                    CameraRecovery();
                }
                break;
        }
    }
    #endregion


    #region 功能模块
    /// <summary>
    /// 提宝移动结束
    /// </summary>
    void TipBallMoveDone()
    {
        // A step already finished runs straight away; any other step goes through its tutorial
        // dialog first. tipBallMove is cleared last, so GetMoveNumber cannot start a new move
        // before this hand-off.
        if (TipBallMoveDoneCallback != null)
        {
            TipBallMoveDoneCallback();
        }
        StepPointConfigItem item = ModuleLocalData.Instance.GetCurrentItem();
        ModuleInfo.InitItemData(item);
        if (ModuleLocalData.Instance.GetStepPointState(item.id).
            Equals(StepPointState.Finish))
        {
            ModuleCameraAnimation.Instance.EndEnterAnimation();
            ExecuteStep(item, ModuleExecuteType.MoveDone);
        }
        else
        {
            StartTutorial(item, ModuleExecuteType.MoveDone);
        }
        tipBallMove = false;
    }

    /// <summary>
    /// 模块开始教程
    /// </summary>
    /// <param name="item"></param>
    /// <param name="executeType"></param>
    void StartTutorial(StepPointConfigItem item, ModuleExecuteType executeType)
    {
        // An empty dialog runs the step at once. Otherwise it runs after the tutorial, or right
        // away if StartTutorial returns false.
        if (string.IsNullOrEmpty(item.dialog))
        {
            ExecuteStep(item, executeType);
            CameraRecovery();
        }
        else
        {
            Action action = () =>
            {
                ExecuteStep(item, executeType);
                CameraRecovery();
                ModuleCameraAnimation.Instance.EndEnterAnimation();
            };
            if (!TutorialManager.Instance.StartTutorial(item.dialog, action))
            {
                action();
            }
        }
    }

    /// <summary>
    /// 执行模块点击某个步骤时具体到某个模块的行为
    /// </summary>
    /// <param name="item"></param>
    /// <param name="executeType"></param>
    void ExecuteStep(StepPointConfigItem item, ModuleExecuteType executeType)
    {
        // The first switch handles highlighting. Click marks the step and records it, except for
        // Empty and Explore steps. MoveDone clears every highlight and the record, and EnterButton
        // leaves both alone.
        switch (executeType)
        {
            case ModuleExecuteType.Click:
                if (!item.stepPointType.Equals(StepPointType.Empty) &&
                    !item.stepPointType.Equals(StepPointType.Explore))
                {
                    RefreshFinishStepEffect(stepTransforms[item.id]);
                    ModuleInfo.InitOnceItem(item);
                }
                break;
            case ModuleExecuteType.MoveDone:
                DisableCurrentStepEffect();
                ModuleInfo.ResetOnceItem();
                break;
        }
        switch (item.stepPointType)
        {
            case StepPointType.Empty:
                break;
            case StepPointType.Play:
                // Play clears the camera's clicked item on MoveDone and EnterButton but not on
                // Click. Only MoveDone also sets the step to Ready.
                switch (executeType)
                {
                    case ModuleExecuteType.MoveDone:
                        ModuleCameraAnimation.Instance.CurrentClickItem = default(StepPointConfigItem);
                        ReadyStep(item);
                        break;
                    case ModuleExecuteType.EnterButton:
                        ModuleCameraAnimation.Instance.CurrentClickItem = default(StepPointConfigItem);
                        break;
                }
                ModulePage.Instance.ModuleGetReadyNode.Execute(item);
                break;
            case StepPointType.Explore:
                FinishStep(item);
                LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Explore", "ExplorePage");
                break;
            case StepPointType.Class:
                // When online, the step is finished before the video plays. Sound and touch stay
                // off until the video's end callback.
                if (MiscUtils.IsOnline())
                {
                    FinishStep(item);
                    AudioManager.Instance.PauseSound();
                    DisableTouch();
                    VideoPlayManager.Instance.PlayVideo(item.param, ()=>
                        {
                            AudioManager.Instance.ResumeSound();
                            EnableTouch();
                        }
                        );
                }
                else
                {
                    // Offline, the prompt's OK button finishes the step without any video.
                    PlayVideoNotReachable(item);
                }
                break;
            case StepPointType.Wiki:
                FinishStep(item);
                OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI.Active, item);
                break;
            case StepPointType.Test:
                // Test steps are never finished here. InitStepStatusData finishes them on a later
                // load, once their questions are complete.
                if (executeType == ModuleExecuteType.MoveDone)
                {
                    ReadyStep(item);
                }
                OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI.CustomQueue, item);
                break;
        }
    }

    /// <summary>
    /// 播放视频无网络
    /// </summary>
    /// <param name="item"></param>
    private void PlayVideoNotReachable(StepPointConfigItem item)
    {
        // Shows a localized CheckTip prompt. Cancel leaves the step as it is.
        PromptManager.Instance.MessageBox
        (PromptManager.Type.CheckTip, LocalizationConfig.Instance.GetStringById(3073), delegate(PromptManager.Result result)
        {
            switch (result)
            {
                case PromptManager.Result.OK:
                    FinishStep(item);
                    break;
                case PromptManager.Result.Cancel:
                    break;
            }
        });
    }

    /// <summary>
    /// 判断是否正在step shock
    /// </summary>
    private bool isStepShock = false;

    /// <summary>
    /// 点击步骤形成的震动委托
    /// </summary>
    /// <param name="tran"></param>
    public void ClickStepShock(Transform tran, Action callback = null)
    {
        // isStepShock keeps clicks from starting overlapping shakes. StepShock clears it when it
        // ends.
        if (!isStepShock)
        {
            isStepShock = true;
            AudioManager.Instance.PlaySfx("BtnClick");
            StartCoroutine(StepShock(tran, callback));
        }
    }

    /// <summary>
    /// 棋格震动
    /// </summary>
    /// <param name="tran"></param>
    /// <returns></returns>
    IEnumerator StepShock(Transform tran, Action callback = null)
    {
        // Lowers the cell by StepShockDis and then raises it back, moving speed * fixedDeltaTime
        // per wait. At the end it snaps to the captured start y, then invokes the callback once.
        float speed = ModuleConstantData.Instance.StepShockSpeed;
        float orgin = tran.position.y;
        float target = tran.position.y - ModuleConstantData.Instance.StepShockDis;
        while (tran.position.y > target)
        {
            tran.position -= Vector3.up * Time.fixedDeltaTime * speed;
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        while (tran.position.y < orgin)
        {
            tran.position += Vector3.up * Time.fixedDeltaTime * speed;
            yield return new WaitForSeconds(Time.fixedDeltaTime);
        }
        tran.position = new Vector3(tran.position.x, orgin, tran.position.z);
        if (callback != null)
        {
            callback();
            callback = null;
        }
        isStepShock = false;
    }

    /// <summary>
    /// 完成步骤－刷新棋子当前步骤点的方块特效
    /// </summary>
    void RefreshFinishStepEffect(Transform tran)
    {
        // Clears every highlight first, so at most one cell shows the effect. Cells without a
        // CurrentEffect child are skipped.
        DisableCurrentStepEffect();
        if (tran.Find("CurrentEffect") != null)
        {
            ModuleCurrentStepEffect effect = tran.Find("CurrentEffect").GetComponent<ModuleCurrentStepEffect>();
            effect.SetActivate(true);
            effect.ActivateEffect(true);
        }
    }

    /// <summary>
    /// 取消当前步骤点的方块特效
    /// </summary>
    void DisableCurrentStepEffect()
    {
        // Covers step ids 2 to Count-2; with 20 cells, that is ids 2 through 18. Every id in that
        // range must exist and have a CurrentEffect child.
        for (int i = 2; i < stepTransforms.Count - 1; i++)
        {
            ModuleCurrentStepEffect effect = stepTransforms[i].Find("CurrentEffect").GetComponent<ModuleCurrentStepEffect>();
            effect.SetActivate(false);
            effect.ActivateEffect(false);
        }
    }

    /// <summary>
    /// 其他界面完成棋格步骤－解决其他模块回到模块界面后播放最后一个棋格完成特效的问题
    /// </summary>
    /// <param name="item"></param>
    public void FinishStepByOtherPage(StepPointConfigItem item)
    {
        // Entry point for other pages to finish a step, routed through FinishStep's guard.
        FinishStep(item);
    }

    /// <summary>
    /// 完成步骤
    /// </summary>
    /// <param name="item"></param>
    public void FinishStep(StepPointConfigItem item)
    {
        // Only the first change to Finish writes state, refreshes the other node and repaints.
        // Repeat calls do nothing.
        if (!ModuleLocalData.Instance.GetStepPointState(item.id).Equals(StepPointState.Finish))
        {
            ModuleLocalData.Instance.ChangeStep(item, StepPointState.Finish);
            ModulePage.Instance.ModuleOtherNode.RefreshState(StepPointState.Finish);
            RefreshStepPointArtPresent(item);
        }
    }

    /// <summary>
    /// 完成所有棋格－－用于调试
    /// </summary>
    public void FinishAllStep()
    {
        // Only works in debug mode, and not while the camera is focusing the ball. Items whose
        // nextId is -1 or 0 are skipped. The rest are forced to Finish without checking their
        // current state.
        if (DebugConfigController.Instance._Debug)
        {
            if (ModuleCameraAnimation.cameraState == ModuleCameraAnimation.CameraState.FocusingTipBall)
            {
                return;
            }
            Dictionary<int, StepPointConfigItem> itemDictionary = ConfigUtils.GetConfig<StepPointConfig>()._items;
            foreach (StepPointConfigItem item in itemDictionary.Values)
            {
                if (item.nextId == -1 || item.nextId == 0)
                {
                    continue;
                }
                ModuleLocalData.Instance.ChangeStep(item, StepPointState.Finish);
                RefreshStepPointArtPresent(item, StepPointState.Finish);
            }
            ModulePage.Instance.ModuleOtherNode.RefreshState(StepPointState.Finish);
            ModulePage.Instance.ModuleTitleNode.Refresh();
        }
    }

    /// <summary>
    /// 准备步骤
    /// </summary>
    /// <param name="item"></param>
    void ReadyStep(StepPointConfigItem item)
    {
        // Has no guard and always writes Ready.
        ModuleLocalData.Instance.ChangeStep(item, StepPointState.Ready);
        ModulePage.Instance.ModuleOtherNode.RefreshState(StepPointState.Ready);
    }

    /// <summary>
    /// 点击按钮进入某个步骤
    /// </summary>
    public void ClickEnterStep()
    {
        // EnterButton leaves highlights alone and runs the current step's type action.
        StepPointConfigItem item = ModuleLocalData.Instance.GetCurrentItem();
        ModuleInfo.InitItemData(item);
        ExecuteStep(item, ModuleExecuteType.EnterButton);
    }

    /// <summary>
    /// 开启百科或测试界面
    /// </summary>
    /// <param name="type"></param>
    /// <param name="item"></param>
    public void OpenWikiTestPage(BaiKeExaminationHomePage.BaiKeTestShowUI type, StepPointConfigItem item)
    {
        // The page is opened first, so its Instance is available for configuring.
        PageManager.Instance.OpenPage<BaiKeExaminationHomePage>(true);
        BaiKeExaminationHomePage.Instance.ShowBaiKeTestUI(type, item);
    }

    #endregion


    #region 触摸禁用
    /// <summary>
    /// 禁用触摸
    /// </summary>
    public void DisableTouch()
    {
        // Touch is turned off in three places: camera touch, the PageManager raycaster and
        // GeneralUIManager. EnableTouch must undo all three.
        ModuleCameraAnimation.Instance.isEnableTouch = false;
        PageManager.Instance.GetComponent<GraphicRaycaster>().enabled = false;
        GeneralUIManager.DisableTouch();
    }

    /// <summary>
    /// 启用触摸
    /// </summary>
    public void EnableTouch()
    {
        ModuleCameraAnimation.Instance.isEnableTouch = true;
        PageManager.Instance.GetComponent<GraphicRaycaster>().enabled = true;
        GeneralUIManager.EnableTouch();
        // The title is refreshed after touch is restored.
        ModulePage.Instance.ModuleTitleNode.Refresh();
    }
    #endregion


    #region 公有方法
    /// <summary>
    /// 获取棋子的某个棋格
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Transform GetStepTransform(int id)
    {
        // Returns null for unknown ids, where indexing GetStepTrans would throw.
        if (stepTransforms.ContainsKey(id))
        {
            return stepTransforms[id];
        }
        return null;
    }
    #endregion
}
