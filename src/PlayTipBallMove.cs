/*
 * Drives one tip ball, a CharacterController character, through a small state machine, while
 * static members coordinate every ball in the level through the shared operate-node buttons, the
 * speed slider and the `_allTipball` array. ResetTipballByConfig loads a ball's settings, builds
 * its goal 0.1 s later and registers CheckStateGo as the per-frame step for the OperateGear state.
 * CheckStateGo dispatches on `_curState`: the ball falls (Down) until OnControllerColliderHit
 * gives it a gear, waits for tutorials (Welcome), walks (Natural), pauses (Wait) at gear edges or
 * behind other balls, or jumps to a gear that GetNextBaffle finds. Reaching a goal calls
 * ChangeToCompleteSts and PlayTipBallResult, which judges all balls together and starts either the
 * success sequence or the failure reset. Touching a PlayTipBallFail object sends every ball back
 * through ResetAllTipBall, and LoopCheckAllOnGround shows the start buttons again once all balls
 * have landed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Miroza.UI;
using Miroza.Tutorial;

/// <summary>
/// 小球的运动
/// </summary>
public class PlayTipBallMove : MonoBehaviour
{
    /// <summary>
    /// 角色
    /// </summary>
    private CharacterController _character;

    /// <summary>
    /// 动画
    /// </summary>
    private Animator _animator;

    /// <summary>
    /// 是否自动转身
    /// </summary>
    private bool _autoTurn;

    /// <summary>
    /// 是否自动跳过
    /// </summary>
    private bool _autoJump;

    /// <summary>
    /// 小球移动类型
    /// </summary>
    private TipballConfig.TipballMoveType _moveType;

    /// <summary>
    /// 小球当前的齿轮
    /// </summary>
    private GearMoveGround _curGround;

    /// <summary>
    /// 小球第一次落得齿轮
    /// </summary>
    private GearMoveGround _firstGround;

    /// <summary>
    /// 显示速度控制组
    /// </summary>
    private static GameObject _showSpeedGroup;

    /// <summary>
    /// 小球集
    /// </summary>
    private static PlayTipBallMove[] _allTipball;

    /// <summary>
    /// 操作节点
    /// </summary>
    private static PlayOperateNode _opNode;

    /// <summary>
    /// 第一次判定是否开始
    /// </summary>
    private bool _Start
    {
        // The getter has side effects and latches. Once `_isStart` turns true it stays true until
        // DelayResetSts clears it, and GearMatUse.NormalGearMaterialIgnoreLayer runs at the moment
        // it flips. Callers such as ImitateGravity, DirOfEdge and ResetTipBallAndBtn can therefore
        // start the level just by reading it.
        get
        {
            if (!_isStart)
            {
                LevelMode lm = GetCurrentMode();
                if (lm == LevelMode.Mode1)
                {
                    // Mode1 counts as started after the ball has landed once and `_curGround`
                    // later differs from that first gear. ChangeToJumpSts sets `_curGround` to
                    // null, so a jump off the first gear already satisfies this check.
                    _isStart = _firstGround != null&&
                               _curGround != _firstGround;
                    if (_isStart)
                    {
                        GearMatUse.NormalGearMaterialIgnoreLayer();//提示小球落在第一个齿轮后，取消layer=12的齿轮（提示的），使其可以使用材料 2017-03-02
                    }
                }
                else if (lm == LevelMode.Mode2)//模式2，落在第一个齿轮，且点击GO开始。
                {
                    // Mode2 also needs `_StartRun`. ResetTipballByConfig and DelayResetSts set
                    // `_StartRun` to false for non-AutoMove balls, so landing alone does not start
                    // a Stand ball.
                    _isStart = _firstGround != null &&
                               _StartRun;
                    if (_isStart)
                    {
                        GearMatUse.NormalGearMaterialIgnoreLayer();
                    }
                }
                else if (lm == LevelMode.Mode3)//模式3，落在第一个齿轮，且点击GO开始。
                {
                    _isStart = _firstGround != null &&
                               _StartRun;
                    if (_isStart)
                    {
                        GearMatUse.NormalGearMaterialIgnoreLayer();
                    }
                }
            }
            return _isStart;
        }
    }

    /// <summary>
    /// 获得当前关卡模式
    /// </summary>
    /// <returns></returns>
    private LevelMode GetCurrentMode()
    {
        // Mode1 is the fallback for any engine other than Spring and for any unlisted move type.
        // Only Spring with Stand gives Mode2, and only Spring with StandMotorFollow gives Mode3.
        // For example, a non-Spring level with a Stand ball still returns Mode1.
        LevelMode lm = LevelMode.Mode1;
        if (_curEngineType == GearLevelConfig.EngineType.Spring && 
            _moveType == TipballConfig.TipballMoveType.AutoMove)
        {
            lm = LevelMode.Mode1;
        }
        else if (_curEngineType == GearLevelConfig.EngineType.Spring &&
            _moveType == TipballConfig.TipballMoveType.Stand)
        {
            lm = LevelMode.Mode2;
        }
        else if (_curEngineType == GearLevelConfig.EngineType.Spring &&
            _moveType == TipballConfig.TipballMoveType.StandMotorFollow)
        {
            lm = LevelMode.Mode3;
        }
        return lm;
    }

    public TipballConfig.TipballMoveType MoveType
    {
        get
        {
            return _moveType;
        }
    }
    

    /// <summary>
    /// 清空小球数组
    /// </summary>
    public static void ClearAllTipball()
    {
        // With the array null, the next LoopCheckAllOnGround rebuilds it from FindObjectsOfType,
        // and Reset5Orgin does nothing until then.
        _allTipball = null;
    }

    /// <summary>
    /// Every ball writes the same static `_opNode` and `_showSpeedGroup`, so the last one to wake
    /// wins. The current page must hold a PlayOperateNode with a direct child named
    /// "ShowSpeedGroup". The engine type comes from the config of the currently selected level.
    /// </summary>
    private void Awake()
    {
        _opNode = PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>();
        _character = this.GetComponent<CharacterController>();
        _animator = this.GetComponentInChildren<Animator>();
        _curEngineType = GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._engine;
        _showSpeedGroup = _opNode.transform.FindChild("ShowSpeedGroup").gameObject;
    }

    /// <summary>
    /// 当前的动作
    /// </summary>
    private string _lastAnim = string.Empty;
    /// <summary>
    /// 激活时
    /// </summary>
    private void OnEnable()
    {
        // `_lastAnim` stays empty until PlayAnimator first runs. After that, re-enabling the ball
        // replays its last clip and that clip's animator speed.
        if (!string.IsNullOrEmpty(_lastAnim))
        {
            PlayAnimator(_lastAnim);
        }
    }

    /// <summary>
    /// 重置所有小球
    /// </summary>
    public static void ResetAllTipBall(bool resetPos = false)
    {
        // On free levels the reset is skipped entirely: buttons, goals and balls all stay as they
        // are.
        if(PlayTaskData.Instance.IsFreeLevel())
        {
            return;
        }
        ShowSpeedGroup(false);
        // Stopping the building-part node's coroutines keeps an unfinished success sequence from
        // running on after the reset.
        PageManager.Instance.CurrentPage.GetNode<PlayGetBuildingPartNode>().StopAllCoroutines();
        _opNode._TipBallMove = false;
        // The box returns to its success-model position and plays "RotAndUpDown" again.
        PlayBoxAnimator pba = FindObjectOfType<PlayBoxAnimator>();
        if (pba != null)
        {
            pba.gameObject.SetActive(true);
            pba.transform.position = PlayTaskData.Instance.GetSuccessModelPos();
            pba.PlayAnimator("RotAndUpDown");
        }
        SetGoalActive(true);
        // `_allTipball` must already be filled, either by DelayGenerateGoal or by
        // LoopCheckAllOnGround, before this loop runs.
        foreach (PlayTipBallMove p in _allTipball)
        {
            // This stops only coroutines run by the ball itself. DelayResetSts is started on
            // PageManager, so a reset already under way keeps running.
            p.StopAllCoroutines();
            // This may already call ResetTipballPos if the ball had started. With `resetPos` true
            // it runs a second time, and StopAllCoroutines plus the PageManager coroutine make the
            // last call the one that settles.
            p.ResetTipBallAndBtn();
            if(resetPos)
            {
                p.ResetTipballPos();
            }
            // The attach list is emptied, and ResetDestGoal restores the destination list from the
            // snapshot that DelaySetOrginTbId took.
            p.ReAttachGoalList(new List<int>());
            p.ResetDestGoal();
            if (p._aimType != TipballConfig.TipballAimType.AimTipball)
            {
                // Position goals were created by DelayGenerateGoal under the name
                // "Tipball_<id>_goal". `_aimParam` holds "x|y" in invariant culture, so "1.5|-2"
                // puts the goal at local (1.5, -2, 0) before it is registered with PlayTaskData
                // again.
                GameObject goal = _opNode._tbParent.transform.FindChild("Tipball_" + p._id + "_goal").gameObject;
                string[] posStr = p._aimParam.Split('|');
                goal.transform.localPosition = new Vector3(float.Parse(posStr[0], CultureInfo.InvariantCulture), float.Parse(posStr[1], CultureInfo.InvariantCulture), 0);
                PlayTaskData.Instance.AddToGoal(p._aimParam, goal.GetComponent<PlayTipBallGoal>(), p._id);
            }
            // Forgetting the last edge lets the first edge touched after the reset run DirOfEdge
            // again.
            p._lastEdge = null;
        }
        // All buttons are hidden here, and LoopCheckAllOnGround shows them again once every ball
        // has a gear.
        ResetToFirst();
        PageManager.Instance.CurrentPage.StartCoroutine(LoopCheckAllOnGround());
        MonitorBaffle.Instance.Reset();
    }

    /// <summary>
    /// 循环检查小球都着地，如果是，那么激活GO按钮和显示速度控制滑动条
    /// </summary>
    /// <returns></returns>
    private static IEnumerator LoopCheckAllOnGround()
    {
        // The array is rebuilt only when ClearAllTipball has nulled it. Otherwise the existing set
        // is kept.
        if(_allTipball == null)
        {
            _allTipball = FindObjectsOfType<PlayTipBallMove>();
        }
        PlayTipBallMove[] allTipball = _allTipball;
        // With no balls the coroutine ends at once, and no start button or speed slider appears.
        if (allTipball.Length > 0)
        {
            bool IsAllTipBallOnGround = false;
            do
            {
                // The check runs every 0.2 s and has no timeout, so it keeps polling for as long
                // as any ball lacks a gear.
                yield return new WaitForSeconds(0.2f);
                IsAllTipBallOnGround = CheckTipballGround(allTipball);
            }
            while (!IsAllTipBallOnGround);
            // The first ball decides the mode for all of them. Mode1 reveals the play button, and
            // Mode2 and Mode3 reveal the GO button.
            LevelMode lm = allTipball[0].GetCurrentMode();
            if (lm == LevelMode.Mode1)
            {
                _opNode._playBtn.SetActive(true);
            }
            else
            {
                _opNode._tipBallGo.SetActive(true);
            }
            ShowSpeedGroup(true);
        }
    }

    /// <summary>
    /// 检查小球集在是否在齿轮上
    /// </summary>
    /// <param name="allTipball"></param>
    /// <returns></returns>
    private static bool CheckTipballGround(PlayTipBallMove[] allTipball)
    {
        // The result is true only if every ball has a `_curGround`, and an empty array also gives
        // true. The loop stops at the first ball without ground.
        bool outc = true;
        for (int j = 0; j < allTipball.Length; j++)
        {
            if (allTipball[j]._curGround == null)
            {
                outc = false;
                break;
            }
        }
        return outc;
    }

    /// <summary>
    /// 将小球重置到原始位置和方向，但指有5%的机关才是必要的。
    /// </summary>
    public static void Reset5Orgin()
    {
        // The full reset runs at most once, and only when some ball is a Spring-engine
        // StandMotorFollow ball (Mode3). It does not move the balls back to their start positions.
        if (_allTipball == null)
            return;
        foreach (PlayTipBallMove p in _allTipball)
        {
            if (p._curEngineType == GearLevelConfig.EngineType.Spring &&
                p._moveType == TipballConfig.TipballMoveType.StandMotorFollow)
            {
                ResetAllTipBall();
                break;
            }
        }
    }

    /// <summary>
    /// 设置目标的可见性
    /// </summary>
    /// <param name="val"></param>
    private static void SetGoalActive(bool val)
    {
        // Goals are searched under "TipballParent" and include inactive ones. A ball can itself be
        // a goal when DelayGenerateGoal adds PlayTipBallGoal to it.
        GameObject parent = GameObject.Find("TipballParent");
        if (parent != null)
        {
            PlayTipBallGoal[] allGoals = parent.GetComponentsInChildren<PlayTipBallGoal>(true);
            if (allGoals != null && allGoals.Length > 0)
            {
                foreach (PlayTipBallGoal p in allGoals)
                {
                    // A ball that serves as a goal keeps its first child, which is the visual that
                    // ChangeToAlphaSts toggles. Only plain goal objects have their first child
                    // switched.
                    if (p.GetComponent<PlayTipBallMove>() == null)
                    {
                        p.transform.GetChild(0).gameObject.SetActive(val);
                    }
                    // For each related ball id, the ball "Tipball_<id>" is looked up. If no
                    // building is required and that ball is a Success ball, the goal's mesh comes
                    // back on, undoing the hiding done in DelayGenerateGoal. This method never
                    // turns a mesh off.
                    List<int> g = p._RelaGoal;
                    if (g != null && g.Count > 0)
                    {
                        for (int i = 0; i < g.Count; i++)
                        {
                            PlayTipBallMove pp = GameObject.Find("Tipball_" + g[i]).GetComponent<PlayTipBallMove>();
                            if (!PlayTaskData.Instance.ShouldGetBuild() && pp._resultType==TipballConfig.ResultType.Success)
                            {
                                p.GetComponentInChildren<MeshRenderer>().enabled = true;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// 更改成免除状态
    /// </summary>
    public void ChangeToAlphaSts()
    {
        // In Alpha, CheckStateGo only applies gravity and collisions are ignored. The first child
        // (the visual) is hidden.
        _curState = MoveState.Alpha;
        transform.GetChild(0).gameObject.SetActive(false);
    }

    /// <summary>
    /// 退出免除状态
    /// </summary>
    public void OutAlphaSts()
    {
        // Leaving Alpha resumes walking, and the speed is recomputed only if the ball still has a
        // gear.
        transform.GetChild(0).gameObject.SetActive(true);
        ChangeToNaturalSts();
    }

    /// <summary>
    /// 更改成无逻辑状态
    /// </summary>
    private void ChangeToNoneSts()
    {
        // None freezes the ball facing 180° about Y. Collisions are ignored, `_IsComplete` reports
        // true, and PlayTipBallResult treats the ball as a failure end.
        _curState = MoveState.None;
        transform.localRotation = Quaternion.Euler(0, 180, 0);
    }

    /// <summary>
    /// 完成结果判断
    /// </summary>
    public static void PlayTipBallResult()
    {
        // Per ball, in order: any None ends the check as a failure; a Success ball that is not
        // Complete means not everything is done; a Fail ball that reached Complete also ends it as
        // a failure. The loop breaks on a failure end, so later balls are not looked at.
        PlayTipBallMove[] allTipball = _allTipball;
        bool IsAllTipBallComplete = true;
        bool isEndFromWait = false;
        foreach (PlayTipBallMove p in allTipball)
        {
            if (p._curState == MoveState.None)
            {
                isEndFromWait = true;
                break;
            }        
            else if (IsAllTipBallComplete && p._resultType == TipballConfig.ResultType.Success &&
                p._curState != MoveState.Complete)
            {
                IsAllTipBallComplete = false;
            }
            else if (p._resultType == TipballConfig.ResultType.Fail && p._curState == MoveState.Complete)
            {
                isEndFromWait = true;
                break;
            }
        }


        // This reduces to `IsAllTipBallComplete || isEndFromWait`. For example, A (Success,
        // Complete) with B (Fail, Natural) gives success. If B were Fail and Complete, the result
        // is failure. If A were still walking and nothing failed, nothing happens and a later call
        // decides.
        if ((IsAllTipBallComplete && !isEndFromWait) || isEndFromWait)
        {
            ResetToFirst();
            // Success needs every Success ball Complete and no failure end.
            bool isSuccess = (IsAllTipBallComplete && !isEndFromWait);
            foreach (PlayTipBallMove p in allTipball)
            {
                // Every ball is frozen in None. Success balls cheer or look sad, and Fail balls
                // look angry on success or smile on failure.
                p.ChangeToNoneSts();
                if (p._resultType == TipballConfig.ResultType.Success)
                {
                    if (isSuccess)
                        p.PlayAnimator("cheer");
                    else
                        p.PlayAnimator("sad");
                }
                else
                {
                    if (isSuccess)
                        p.PlayAnimator("angry");
                    else
                        p.PlayAnimator("smile");
                }

            }
            if (isSuccess)
            {
                //小球达到了100%
                if (PlayTaskData.Instance.ShouldGetBuild())
                {
                    PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>()._returnBtn.SetActive(false);
                    PageManager.Instance.CurrentPage.GetNode<PlayGetBuildingPartNode>().StartGetBuildingPart(delegate {
                        PlayCameraCtl.Instance.BeginFocusTipball(delegate {
                            ShowFinish();
                        });
                        ModuleCenterBuildingSaveData.Instance.AddLevel(ModuleLocalData.Instance.GetCurrentItem().id);
                    });
                }
                else //小球没达到100%（不硬性获得模型的情况）
                {
                    PlayCameraCtl.Instance.BeginFocusTipball(
                        delegate
                        {
                            ShowFinish();
                        }
                    );
                }
                // The box slides to its final position in 0.2 s, and its first child returns to
                // its local origin in the same time. When that finishes the box opens, the effect
                // plays, and the box hides 3.5 s later.
                PlayBoxAnimator pba = FindObjectOfType<PlayBoxAnimator>();
                if (pba != null)
                {
                    Vector3 toPos = PlayTaskData.Instance.GetSuccessFinalPos();
                    pba.PlayAnimator("idle");
                    pba.transform.DOMove(toPos, 0.2f).SetEase(Ease.Linear);
                    pba.transform.GetChild(0).DOLocalMove(Vector3.zero, 0.2f).SetEase(Ease.Linear).OnComplete(delegate () {
                        pba.PlayAnimator("open");
                        _opNode.ShowOpenEffect();
                        pba.StartCoroutine(DelayHideBox(pba.gameObject));
                    });
                }
            }
            else
            {
                // Failure is reported with no callback, and the reset button is shown so the
                // player can try again.
                PlayTaskData.Instance.TipBallResult(TipballConfig.ResultType.Fail, null);
                _opNode._tipBallReset.SetActive(true);
            }
        }
    }

    /// <summary>
    /// 延迟隐藏箱子
    /// </summary>
    /// <param name="go"></param>
    /// <returns></returns>
    private static IEnumerator DelayHideBox(GameObject go)
    {
        yield return new WaitForSeconds(3.5f);
        go.SetActive(false);
    }

    /// <summary>
    /// 展示完成
    /// </summary>
    private static void ShowFinish()
    {
        // The success callback ends the camera focus, shows the speed slider again, and leaves the
        // reset button as the only visible control.
        GearHelpManager.Instance.GearOperateBase.ShowFinishBtn(true, 3);
        PlayTaskData.Instance.TipBallResult(TipballConfig.ResultType.Success,
                                            delegate {
                                                PlayCameraCtl.Instance.EndFocusTipball();
                                                ShowSpeedGroup(true);
                                                _opNode._tipBallGo.SetActive(false);
                                                _opNode._playBtn.SetActive(false);
                                                _opNode._pauseBtn.SetActive(false);
                                                _opNode._TipBallMove = false;
                                                _opNode._tipBallReset.SetActive(true);
                                            });
    }


    /// <summary>
    /// 测试
    /// </summary>
    [ContextMenu("开始测试")]
    private void Test()
    {
        // Unregistering CheckStateGo before registering it keeps repeated menu runs from stacking
        // the same action, provided UnRegisterStateAction removes an existing entry.
        ChangeToGravitySts();
        GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, CheckStateGo);
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, CheckStateGo);
    }


    public int GetId()
    {
        return _id;
    }

    /// <summary>
    /// 刷新小球
    /// </summary>
    public void ResetTipballByConfig(TipballConfig.TipballConfigItem config)
    {
        // The saved start position and direction here are what DelayResetSts restores later.
        // `_curDiction` starts from `_orginDir`.
        _orginPos = config._pos;
        transform.localPosition = _orginPos;

        _orginDir = config._orginDirection;
        _curDiction = _orginDir;
        _speed = config._speed;
        _id = config._id;
        _autoTurn = config._autoTurn;
        _autoJump = config._autoJump;
        _moveType = config._moveType;
        _aimType = config._aimType;
        _aimParam = config._aimParam;
        _resultType = config._resultType;

        // Only AutoMove balls may move right away. Stand types stay in the gravity-only branch of
        // CheckStateGo until `_StartRun` becomes true.
        _StartRun = _moveType == TipballConfig.TipballMoveType.AutoMove ? true : false;

        transform.rotation = Quaternion.Euler(0, 180, 0);
        // The goal is built 0.1 s later and looks up other balls by the name "Tipball_<id>", so
        // those balls must exist by then.
        StartCoroutine(DelayGenerateGoal());
        // The 0.5 s snapshot runs after the 0.1 s goal coroutines of other balls have added ids to
        // this ball's destination list, so it records them.
        StartCoroutine(DelaySetOrginTbId());
        // CheckStateGo is this ball's per-frame step while the controller is in the OperateGear
        // state.
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.OperateGear, CheckStateGo);
        PlayAnimator("idle");

        //若重置小球时正在播放小球移动流程，则需要重置
        ResetToFirst();
        PageManager.Instance.CurrentPage.StartCoroutine(LoopCheckAllOnGround());
    }

    /// <summary>
    /// The ball is parked at x = 3·id, y = -500; for example, id 2 goes to (6, -500, 0). It sits
    /// there in None, which ignores collisions, until DelayResetSts puts it back.
    /// </summary>
    public void ResetTipballPos()
    {
        StopAllCoroutines();
        _character.SimpleMove(Vector3.zero);
        _curGround = null;
        _curSpeed = Vector3.zero;
        _curState = MoveState.None;
        PlayAnimator("idle");
        Transform t = FindObjectOfType<PlayTipBallFail>().transform;
        transform.position = new Vector3(3 * _id, -500, 0);
        transform.rotation = Quaternion.Euler(0, 180, 0);
        // This runs on PageManager, so later StopAllCoroutines calls on the ball or a disabled
        // ball do not cancel it.
        PageManager.Instance.StartCoroutine(DelayResetSts());
    }

    private IEnumerator DelayResetSts()
    {
        // After 0.5 s the ball gets its start state back: `_StartRun` by move type, no first or
        // current gear, `_isStart` cleared so `_Start` is judged again, the original direction and
        // local position, and the Down state so it falls onto a gear.
        yield return new WaitForSeconds(0.5f);
        _StartRun = _moveType == TipballConfig.TipballMoveType.AutoMove ? true : false;
        _firstGround = null;
        _Run = true;
        _curGround = null;
        _isStart = false;
        _curDiction = _orginDir;
        transform.localPosition = _orginPos;
        _curSpeed = Vector3.zero;
        _character.Move(Vector3.zero);
        ChangeToGravitySts();
        // Every child under the tip GO parent's "Parent" node is switched back on.
        Transform parent = _opNode._tipGoParent.transform.FindChild("Parent");
        for(int i=0; i<parent.childCount; i++)
        {
            parent.GetChild(i).gameObject.SetActive(true);
        }
    }

    private IEnumerator DelayGenerateGoal()
    {
        yield return new WaitForSeconds(0.1f);
        // For AimTipball, `_aimParam` is the id of the target ball. That ball gets a
        // PlayTipBallGoal if it lacks one, and this ball's id is added to its destination list.
        if (_aimType == TipballConfig.TipballAimType.AimTipball)
        {
            GameObject goal = GameObject.Find("Tipball_" + _aimParam);
            if (goal.GetComponent<PlayTipBallGoal>() == null)
            {
                goal.AddComponent<PlayTipBallGoal>();
            }
            goal.GetComponent<PlayTipBallMove>().AddToDestGoal(_id);
        }
        else
        {
            // Otherwise a goal prefab is instantiated under "TipballParent", named
            // "Tipball_<id>_goal" so ResetAllTipBall can find it again, and placed from the "x|y"
            // text in `_aimParam`.
            GameObject goal = GameObject.Instantiate(ResourceLoadUtils.Load<GameObject>("Play/PlayTipBallGoal"));
            goal.name = "Tipball_" + _id + "_goal";
            goal.transform.SetParent(GameObject.Find("TipballParent").transform);
            string[] posStr = _aimParam.Split('|');
            goal.transform.localPosition = new Vector3(float.Parse(posStr[0], CultureInfo.InvariantCulture), float.Parse(posStr[1], CultureInfo.InvariantCulture), 0);
            PlayTaskData.Instance.AddToGoal(_aimParam, goal.GetComponent<PlayTipBallGoal>(), _id);
            // When a building must be earned, a Success ball's goal mesh stays hidden, and
            // SetGoalActive shows it again only when no building is required.
            if (PlayTaskData.Instance.ShouldGetBuild() && _resultType == TipballConfig.ResultType.Success)
            {
                goal.GetComponentInChildren<MeshRenderer>().enabled = false;
            }
        }
        // Each ball's coroutine overwrites the shared array with every ball found at that moment.
        _allTipball = FindObjectsOfType<PlayTipBallMove>();
    }

    private IEnumerator DelaySetOrginTbId()
    {
        yield return new WaitForSeconds(0.5f);
        // The snapshot is taken only if something was added. Otherwise the previous snapshot is
        // kept, which is empty for a new ball.
        if (_destTipballGoalList.Count > 0)
            _orginTipballGoalList =new List<int>(_destTipballGoalList);
    }

    /// <summary>
    /// 播放按钮
    /// </summary>
    public static void PlayToGo()
    {
        // GO, play and pause are hidden, reset is shown and the speed slider is hidden.
        // `_StartRun` is not changed here.
        _opNode._tipBallGo.SetActive(false);
        _opNode._playBtn.SetActive(false);
        _opNode._pauseBtn.SetActive(false);
        _opNode._tipBallReset.SetActive(true);
        ShowSpeedGroup(false);

    }

    /// <summary>
    /// 展示动画到第一帧
    /// </summary>
    private static void ResetToFirst()
    {
        // All four operate buttons are hidden, whatever the mode.
        _opNode._tipBallGo.SetActive(false);
        _opNode._playBtn.SetActive(false);
        _opNode._pauseBtn.SetActive(false);
        _opNode._tipBallReset.SetActive(false);
    }
    

    /// <summary>
    /// 重来新的一遍
    /// </summary>
    public static void ReRun()
    {
        // `_Run` must be true for CheckStateGo to advance the state machine, so this lets every
        // ball move again.
        if (_allTipball != null)
        {
            foreach (PlayTipBallMove p in _allTipball)
            {
                p._Run = true;
            }
        }
    }

    /// <summary>
    /// 重置都提示塞和设置按钮
    /// </summary>
    private void ResetTipBallAndBtn()
    {
        // The tutorial bypass and the task step are reset. In each of the three modes the ball
        // goes back to its start only if `_Start` reports that it had started, so a ball that
        // never started keeps its position.
        _Run = true;
        _noTutorialToGo = false;
        _opNode.PauseAutoRot(false);
        PlayTaskData.Instance.ResetToStepOrgin();
        LevelMode lm = GetCurrentMode();
        if (lm == LevelMode.Mode1 || lm == LevelMode.Mode2)
        {
            if (_Start)
            {
                ResetTipballPos();
            }
        }
        else if(lm==LevelMode.Mode3)
        {
            if (_Start)
            {
                ResetTipballPos();
            }
        }
    }

    /// <summary>
    /// 检查是否可以重力交由小球
    /// </summary>
    private void CheckStateGo()
    {
        // Nothing runs for an inactive ball. With `_StartRun` true but `_Run` false, the ball gets
        // no movement at all this frame.
        if (gameObject.activeSelf)
        {
            if (_StartRun && _Run)
            {
                //如果正在演示自动旋转
                if (_opNode._IsAutoRotating && _moveType == TipballConfig.TipballMoveType.AutoMove)
                {
                    if (_animator.speed != 0)
                    {
                        _animator.speed = 0;
                    }
                    KeepSimpleMove();
                }
                else
                {
                    // Outside auto rotation the animator speed is forced to 1 on each step where
                    // it differs.
                    if (_animator.speed != 1)
                    {
                        _animator.speed = 1;
                    }
                    switch (_curState)
                    {
                        case MoveState.Welcome:
                            WelcomeToGo();
                            break;
                        case MoveState.Wait:
                            WaitToGo();
                            break;
                        case MoveState.Down:
                            ImitateGravity();
                            break;
                        case MoveState.Natural:
                            NaturalMove();
                            break;
                        case MoveState.Jump:
                            JumpMove();
                            break;
                        case MoveState.Complete:
                            KeepSimpleMove();
                            break;
                        case MoveState.None:
                            KeepSimpleMove();
                            break;
                        case MoveState.Alpha:
                            KeepSimpleMove();
                            break;
                    }
                }
            }
            else if (!_StartRun)
            {
                // A ball that may not run yet only falls. ImitateGravity still moves it to Welcome
                // on landing, but WelcomeToGo waits for `_StartRun`.
                ImitateGravity();
            }
        }
    }
    /// <summary>
    /// 保持简单的移动
    /// </summary>
    private void KeepSimpleMove()
    {
        // SimpleMove with zero velocity still applies gravity. The ball must have a parent
        // transform, and both the ball and that parent must be active.
        if (gameObject.activeSelf && transform.parent.gameObject.activeSelf)
        {
            _character.SimpleMove(Vector3.zero);
        }
    }
    /// <summary>
    /// 当前方向
    /// </summary>
    private int _curDiction = 1;
    /// <summary>
    /// 情况当前齿轮
    /// </summary>
    private void ChangeToGravitySts()
    {
        // The gear is cleared so ImitateGravity waits for a new ground hit. Reading `_Start` here
        // can latch the start flag.
        _curState = MoveState.Down;
        _curGround = null;
        if (_Start)
        {
        }
    }
    /// <summary>
    /// 进行最终判定
    /// </summary>
    private void WaitToGo()
    {
        // WaitToGo needs `_curGround` set. The gear is asked for a speed with the ball's own speed
        // 0, so the ball moves only as the gear's result gives.
        GearMoveGround.SpeedResult sr = _curGround.GetCurSpeed(0, _curDiction);
        _curSpeed = sr._speedVal * sr._speedDir;
        _character.SimpleMove(_curSpeed);
        _waitTimer += Time.deltaTime;
        // The decision is taken every 0.2 s: a ball in front keeps it waiting; a known edge
        // re-runs DirOfEdge, which may jump, turn or keep waiting; otherwise it walks on unless
        // IsFrontObstacle finds something.
        if (_waitTimer > _waitTime)
        {
            _waitTimer = 0;
            if (IsFrontTipball())
            {
                return;//挡板前有小球，那么不能掉头，也不能过。静观其变//return的设置是为了更加了角色的观感
            }
            else if (_curEdge != null)//因为是接收挡板的信息，但不一定要掉头，比如挡板全是水平挡板，那么小球考虑判定掉落 2017-03-06
            {
                DirOfEdge(_curEdge);
            }
            else
            {
                if(!IsFrontObstacle())
                    ChangeToNaturalSts();
            }
        }
    }

    /// <summary>
    /// 判断前方是否还有其他障碍——是否应该继续执行ChangeToNaturalSts（小球前方不是有一座桥吗，那就是其中一种障碍）
    /// </summary>
    /// <returns></returns>
    private bool IsFrontObstacle()
    {
        // There are two probes along the current direction. The first is a 2-unit ray on layer
        // "12", cast from above head height and one unit ahead, that counts a hit as an obstacle
        // when the hit's grandparent carries a non-Vertical baffle. The second is a 2-unit ray on
        // Default from the body that counts any other ball as an obstacle.
        bool isFO = false;
        RaycastHit rch;
        Vector3 start = transform.position + Vector3.up * PlayConstantData.Instance._TipballJumpUp * 2.2f;//起点是头顶
        Vector3 target = start + Vector3.up * 0.8f + _curDiction * Vector3.right;
        if (Physics.Raycast(target, Vector3.right * _curDiction, out rch, 2f, 1 << LayerMask.NameToLayer("12")))//齿轮管道
        {
            Transform t = rch.transform;
            if (t.name == "Edge")
                t = t.parent;
            GearWheelBaffleMove wb = rch.transform.parent == null || rch.transform.parent.parent == null ? null : rch.transform.parent.parent.GetComponent<GearWheelBaffleMove>();
            if (wb != null && wb.GetBaffleType()!=PlayGearData.WheelBaffleType.Vertical)//不是垂直挡板，视为前方有障碍。
            {
                isFO = true;
            }
        }
        if(!isFO)
        {
            if(Physics.Raycast(transform.position, Vector3.right * _curDiction, out rch, 2f, 1 << LayerMask.NameToLayer("Default")))
            {
                PlayTipBallMove tbm = rch.transform.GetComponent<PlayTipBallMove>();
                if(tbm!=null)
                {
                    isFO = true;
                }
            }
        }
        return isFO;
    }

    /// <summary>
    /// 模拟重力感应
    /// </summary>
    private void ImitateGravity()
    {
        // The ball falls with the last `_curSpeed` for as long as its parent is active. A gear set
        // by OnControllerColliderHit switches it to Welcome.
        if (transform.parent.gameObject.activeSelf)
        {
            _character.SimpleMove(_curSpeed);
            if (_curGround != null)
            {
                ChangeToWelcomeSts();
            }

            // Only the first landing is recorded. For example, if a new ball lands on gear G,
            // `_firstGround` becomes G and it smiles, since `_Start` cannot be true before a first
            // gear exists.
            if (_curGround != null && _firstGround == null)
            {
                _firstGround = _curGround;
                if (!_Start)
                {
                    PlayAnimator("smile");
                }
            }
        }
    }

    public void SetAnimSpeed(float speed)
    {
        _animator.speed = speed;
    }

    /// <summary>
    /// The walk speed scales with `_speed`, so a speed of 3 gives an animator speed of 0.9, and any
    /// other clip plays at 1. The name is kept for OnEnable.
    /// </summary>
    private void PlayAnimator(string name)
    {
        _animator.Play(name);
        if (name == "walk")
        {
            _animator.speed = _speed * 0.3f;
        }
        else
        {
            _animator.speed = 1f;
        }
        _lastAnim = name;
    }

    /// <summary>
    /// 显示速度选择框
    /// </summary>
    /// <param name="val"></param>
    public static void ShowSpeedGroup(bool val)
    {
        // If the level's hide list holds "ShowSpeedGroup" (after trimming, so " ShowSpeedGroup"
        // also matches), the slider is never toggled by this method.
        List<string> hideButtons = GearLevelConfig.Instance.Get((int)PlaySelectLevelNode.CurrentLevel)._hideButtons;
        bool isShow = true;
        foreach (string b in hideButtons)
        {
            if (b.Trim() == "ShowSpeedGroup")
            {
                isShow = false;
                break;
            }
        }
        if (isShow)
        {
            _showSpeedGroup.SetActive(val);
        }
    }
    private void ChangeToWelcomeSts()
    {
        _curState = MoveState.Welcome;
    }
    private void ChangeToNaturalSts()
    {
        // Without a gear the state becomes Natural but `_curSpeed` and the clip stay unchanged. A
        // `_speed` of 0 shows idle instead of walk.
        _curState = MoveState.Natural;
        if (_curGround != null)
        {
            GearMoveGround.SpeedResult sr = _curGround.GetCurSpeed(_speed, _curDiction);
            _curSpeed = sr._speedVal * sr._speedDir;
            if (_speed == 0)
            {
                PlayAnimator("idle");
            }
            else
            {
                PlayAnimator("walk");
            }
        }
    }
    private void ChangeToWaitSts(Transform curEdge)
    {
        // A null edge, as passed from NaturalMove, makes WaitToGo decide by obstacles alone. A
        // real edge makes it retry DirOfEdge.
        _curState = MoveState.Wait;
        _curEdge = curEdge;
        _waitTimer = 0;
        PlayAnimator("idle");
    }
    public void ChangeToCompleteSts()
    {
        _curState = MoveState.Complete;
        transform.rotation = Quaternion.Euler(0, 180, 0);
        if (_resultType == TipballConfig.ResultType.Success)
        {
            PlayAnimator("cheer");
            AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Voice_Yeah"), false, false);
        }
        else
        {
            PlayAnimator("smile");
            AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Voice_Err"), false, false);
        }

        PlayTipBallResult();
    }

    /// <summary>
    /// 获得是否完成状态
    /// </summary>
    public bool _IsComplete
    {
        get
        {
            // None counts as finished as well, so frozen and reset balls report complete.
            return _curState == MoveState.Complete || _curState == MoveState.None;
        }
    }

    /// <summary>
    /// 之前是否存在教育，调用此方法可不考虑之前是否有教育存在
    /// </summary>
    /// <param name="go"></param>
    public void NoTutorialToGo(bool go = true)
    {
        _noTutorialToGo = go;
    }
    private void WelcomeToGo()
    {
        // Level 11 always skips the tutorial wait.
        if(PlaySelectLevelNode.CurrentLevel==Level.level_11)
        {
            NoTutorialToGo(true);
        }
        // The ball walks only when no tutorial script is running or the bypass is set, and only if
        // it has a gear and may run.
        if (_noTutorialToGo||TutorialManager.Instance.GetCurrentScript() == null)
        {
            if (_curGround != null&&_StartRun)
            {
                ChangeToNaturalSts();
            }
        }
    }
    private void NaturalMove()
    {
        // Speed is recomputed every frame because the gear keeps moving. An `_orginDir` of 0 keeps
        // a fixed facing, and any other value faces the gear's forward direction.
        if (_curGround != null)
        {
            GearMoveGround.SpeedResult sr = _curGround.GetCurSpeed(_speed, _curDiction);
            _curSpeed = sr._speedVal * sr._speedDir;
            if (_orginDir == 0)
            {
                transform.rotation = Quaternion.Euler(0, 180 ,0);
            }
            else
            {
                transform.forward = sr._fwdDir;
            }
        }

        // IsFrontTipball may itself complete this ball when the ball in front is its goal. It then
        // returns false, so this frame still applies `_curSpeed`.
        bool isTipBallFront =IsFrontTipball();//是否小球在前面
        if (_character.transform.parent.gameObject.activeSelf && !isTipBallFront)
        {
            _character.SimpleMove(_curSpeed);
        }
        else if (isTipBallFront)
        {
            ChangeToWaitSts(null);
        }
    }

    /// <summary>
    /// 检查是否前方有小球（前方有小球的话，小球会等待）
    /// </summary>
    /// <returns></returns>
    private bool IsFrontTipball()
    {
        // A 2.2-unit Default-layer ray looks ahead. Another ball in front either completes this
        // one when IsAttachTipPosGoal accepts it or blocks it, and self hits are ignored.
        bool isTipBallFront = false;
        RaycastHit rch;
        if (Physics.Raycast(transform.position, Vector3.right * _curDiction, out rch, 2.2f, 1 << LayerMask.NameToLayer("Default")))//sin30=0.5 cos30=0.866 在Goal的cos刚好 小于2摆幅的一半
        {
            PlayTipBallMove p = rch.transform.GetComponent<PlayTipBallMove>();
            if (p != null && p != this)
            {
                if (p.IsAttachTipPosGoal(this, _id))//孤立该小球和目标
                {
                    ChangeToCompleteSts();
                }
                else
                {
                    isTipBallFront = true;
                }
            }
        }
        return isTipBallFront;
    }
    /// <summary>
    /// 反转方向
    /// </summary>
    private void ReverseDirection()
    {
        // The direction flips only for auto-turn balls. Clearing `_lastEdge` lets the same edge
        // trigger DirOfEdge again.
        _curDiction *= _autoTurn ? -1 : 1;
        _lastEdge = null;
    }
    /// <summary>
    /// 跳到下一个位置
    /// </summary>
    private void JumpToNextPos(Vector3 toPos)
    {
        ChangeToJumpSts(transform.position, toPos);
    }

    /// <summary>
    /// Clearing the gear keeps ground logic out during the flight. The ball faces ±90° about Y by
    /// direction: 90° for 1 and -90° for -1.
    /// </summary>
    private void ChangeToJumpSts(Vector3 from, Vector3 to)
    {
        _curGround = null;
        _jumpFrom = from;
        _jumpTo = to;
        _curState = MoveState.Jump;
        _jumpCT = 0;
        transform.rotation = Quaternion.Euler(0, _curDiction * 90, 0);//使用Transform.Look导致无法在sin90的跳时出现90度的情况
        PlayAnimator("idle");

        AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Jump"), false, false);
        // During auto rotation the looping machine sound, plus the tick when an escape pendulum
        // exists, starts only after the jump sound has finished.
        if(_opNode._IsAutoRotating)
        {
            StartCoroutine(DelayPlayRot());
        }
    }

    private IEnumerator DelayPlayRot()
    {
        // The coroutine waits frame by frame while any sound effect is playing.
        while(AudioManager.Instance.IsSfxPlaying)
        {
            yield return null;
        }
        AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Machine"), true, true);
        if(GearHelpManager.Instance.GearDataBase.GetEscapePendulum()!=null)
            AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Tick"), true, true);
    }

    /// <summary>
    /// The clamp makes the last step land exactly on `_jumpTime`, so the equality test below is
    /// reached. With frames of 0.04 s the timer reads 0.04, then 0.08, then 0.12 clamped to 0.1,
    /// which gives t = 1 and the Down state. The position is set directly and does not go through
    /// the controller.
    /// </summary>
    private void JumpMove()
    {
        _jumpCT += Time.deltaTime;
        _jumpCT = Mathf.Clamp(_jumpCT, 0, _jumpTime);
        Vector3 curPos = Vector3.Lerp(_jumpFrom, _jumpTo, _jumpCT / _jumpTime);
        transform.position = curPos;
        if (_jumpCT == _jumpTime)
        {
            ChangeToGravitySts();
        }
    }

    private void OnControllerColliderHit(ControllerColliderHit hit)
    {
        // Complete, None and Alpha balls ignore all contacts.
        if (_curState != MoveState.Complete && _curState != MoveState.None && _curState != MoveState.Alpha)
        {
            // Touching a fail object, unless the ball is waiting, freezes it, ends the round as a
            // failure and resets every ball to its start position.
            if (_curState != MoveState.Wait && hit.transform.GetComponent<PlayTipBallFail>() != null)
            {
                ChangeToNoneSts();
                PlayTipBallResult();
                ResetAllTipBall(true);
            }
            else
            {
                // Baffles sit two levels above the collider, so a missing parent or grandparent
                // gives null.
                GearWheelBaffleMove wb = hit.transform.parent == null || hit.transform.parent.parent == null ? null : hit.transform.parent.parent.GetComponent<GearWheelBaffleMove>();
                if (hit.transform.GetComponent<PlayTipBallGoal>() != null)
                {
                    //如果是小球目标，那么把目标屏蔽掉
                    if (hit.transform.GetComponent<PlayTipBallMove>() == null)
                    {
                        hit.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    ChangeToCompleteSts();
                }
                else if (wb != null && wb.GetBaffleType() != PlayGearData.WheelBaffleType.Vertical)
                {
                    if (_autoTurn)
                    {
                        // An auto-turn ball turns away from the baffle: when it is left of the
                        // baffle (smaller x) its direction becomes -1. Without auto-turn it waits
                        // instead.
                        _curDiction = transform.position.x < wb.transform.position.x ? -1 : 1;
                    }
                    else
                    {
                        ChangeToWaitSts(null);
                    }
                }
                else if (hit.transform.name == "Edge")
                {
                    // For Edge colliders the baffle sits one level higher, three parents up, and
                    // non-Vertical baffles are ignored here.
                    GearWheelBaffleMove wbm = hit.transform.parent.parent.parent.GetComponent<GearWheelBaffleMove>();//Edge上面的挡板是高一级的

                    if (wbm != null && wbm.GetBaffleType() != PlayGearData.WheelBaffleType.Vertical)
                    {
                        //是Horizontal挡板
                    }
                    else
                    {
                        // A new edge is handled once per contact run: the edge's parent becomes
                        // the gear and DirOfEdge decides. `_curEdge` is updated on every touch for
                        // WaitToGo.
                        if (hit.transform != _lastEdge)
                        {
                            _lastEdge = hit.transform;
                            _curGround = hit.transform.parent.GetComponent<GearMoveGround>();
                            DirOfEdge(hit.transform);
                        }
                        _curEdge = hit.transform;//等待时判定
                    }


                }
                else if (hit.transform.GetComponent<GearMoveGround>() != null)
                {
                    // The gear is taken only from contacts below the ball's centre, so side or
                    // overhead hits do not reassign it.
                    if ((hit.point - transform.position).y < 0)//只有上碰撞才设置（轨道有两层）（碰撞是从更体积大的collider开始碰撞的，而不是体积向下，会出现hit体积小，而角色仍在222层）
                    {
                        _curGround = hit.transform.GetComponent<GearMoveGround>();
                    }
                }
            }
        }
    }

    /// <summary>
    /// 根据边缘的情况设置方向
    /// </summary>
    /// <param name="curEdge"></param>
    private void DirOfEdge(Transform curEdge)
    {
        // The edge's parent must have at least two children. The first of the first two that isn't
        // this edge counts as its neighbour; for example, with children [E0, E1] and E1 hit, E0 is
        // chosen.
        if (curEdge == null)
        {
            return;
        }
        //找到相邻边缘
        Transform adjacentBlock = null;
        for (int i = 0; i < 2; i++)
        {
            if (curEdge.parent.GetChild(i) != curEdge)
            {
                adjacentBlock = curEdge.parent.GetChild(i);
                break;
            }
        }

        Vector3 between = adjacentBlock.position - curEdge.position;
        // The test is true when the neighbour lies against the travel direction, meaning the hit
        // edge is the front end. For example, direction 1, edge at x 5 and neighbour at x 2 give a
        // dot of -3, which is true.
        bool isNextBlockOnCurDir = Vector3.Dot(between, Vector3.right * _curDiction) < 0;

        if (isNextBlockOnCurDir)
        {
            //若下个方块没小球跳过去了
            if (_curGround != null && !GetNextBaffle())//此方法会在下一个齿轮组存在挡板失效时，接收到该挡板令小球大摆特摆跳得远，不过该小球在跳落齿轮前检查，又不在前方了。又进入Natual状态了。
            {
                // An auto-jump ball that has started only says "ouch" and keeps its state. Other
                // balls wait, or auto-turn balls reverse if the gear is tilted 30° or less.
                if (_autoJump && _Start)
                {
                    AudioManager.Instance.PlaySfx(AudioConfig.Instance.GetIdByKey("Voice_Ouch"), false);
                }
                else
                {
                    if (!_autoTurn)
                    {
                        //如果没在等待
                        if (_curState != MoveState.Wait)
                        {
                            ChangeToWaitSts(curEdge);
                        }
                    }
                    else
                    {
                        //反转方向的条件是当前齿轮是平的
                        if (_curGround.GetHorizontalDeg() <= 30)
                        {
                            ReverseDirection();
                        }
                    }
                }

            }
        }
    }

    /// <summary>
    /// 获得下一个挡杆的信息.
    /// </summary>
    /// <returns></returns>
    private bool GetNextBaffle()
    {
        // Vertical probes sample five ahead offsets of 0.05·JumpDis·i for i from 5 to 9; with
        // JumpDis 4 these are 1.0, 1.2, 1.4, 1.6 and 1.8. Each probe runs from above the head down
        // past the feet on layer "12" and collects gears other than the current one that aren't
        // under a non-Vertical baffle. Sampling stops at the first offset with a candidate.
        bool canJump = false;
        List<Vector3> poss = new List<Vector3>();
        List<Transform> ts = new List<Transform>();
        Vector3 start = transform.position + Vector3.up * PlayConstantData.Instance._TipballJumpUp * 2.2f;//起点是头顶
        Vector3 target = transform.position - Vector3.up * PlayConstantData.Instance._TipballJumpDown * 2.2f;//终点是脚
        Vector3 orign = transform.position;
        float percent = 0.1f * PlayConstantData.Instance._TipballJumpDis;
        for (int i = 5; i < 10; i++)
        {
            //以0.05*10的采样率在下面寻找
            float jumpParam = percent * i * 0.5f;//刚好是0.5秒跳跃
            Vector3 dirPoint = start + Vector3.right * _curDiction * jumpParam;
            Vector3 pos = target + Vector3.right * _curDiction * jumpParam;
            Vector3 fwd = pos - dirPoint;
            RaycastHit[] rchs = Physics.RaycastAll(dirPoint, fwd, fwd.magnitude, 1 << LayerMask.NameToLayer("12"));
            bool isSmaple = false;
            if (rchs.Length > 0)
            {
                for (int j = 0; j < rchs.Length; j++)
                {
                    GearMoveGround cur = rchs[j].transform.GetComponent<GearMoveGround>();
                    if (cur == null)
                    {
                        cur = rchs[j].transform.parent.GetComponent<GearMoveGround>();
                    }
                    if (cur != null)
                    {
                        GearWheelBaffleMove wb = cur.transform.parent.parent.GetComponent<GearWheelBaffleMove>();
                        if (wb != null && wb.GetBaffleType() != PlayGearData.WheelBaffleType.Vertical)
                        {
                            //在Horizontal挡板里
                            continue;
                        }

                        if (cur != _curGround)
                        {
                            ts.Add(cur.transform);
                            poss.Add(rchs[j].point);
                            isSmaple = true;
                        }
                    }
                }
            }
            if (isSmaple)
            {
                break;
            }
        }
        if (poss.Count > 0)
        {
            ///查看是否与垂直的障碍挡板相交
            float dis = float.PositiveInfinity;
            Vector3 finalPoint = Vector3.zero;
            Transform final = null;
            for (int i = 0; i < poss.Count; i++)
            {
                // The nearest candidate by squared distance wins, and its point is lifted 0.4
                // along its up axis.
                float cdis = (transform.position - poss[i]).sqrMagnitude;
                if (cdis < dis)
                {
                    dis = cdis;
                    finalPoint = poss[i];
                    final = ts[i];
                }
            }

            finalPoint += final.up * 0.4f;//下方齿轮均高0.2*1.8=0.36 

            if (final.name == "Edge")
                final = final.parent;
            RaycastHit rch;
            Vector3 headt = start + Vector3.up * 1f + _curDiction * Vector3.right;//加上一个方向，防止小球卡弧光
            // A line-of-sight ray from above the head and one unit ahead must hit that same gear,
            // with an Edge mapped to its parent. A baffle on the gear's grandparent also has to be
            // Horizontal.
            if (Physics.Raycast(headt, finalPoint - headt, out rch, 100f, 1 << LayerMask.NameToLayer("12")))
            {

                Transform rchT = rch.transform;
                if (rchT.name == "Edge")
                {
                    rchT = rchT.parent;
                }
                canJump = (rchT == final);

                if (canJump)
                {
                    GearWheelBaffleMove wb = final.parent.parent.GetComponent<GearWheelBaffleMove>();
                    if (wb != null)
                    {
                        canJump = wb.GetBaffleType() == PlayGearData.WheelBaffleType.Horizontal;
                    }
                }
            }
            if (canJump)
            {
                // The landing is predicted for `_jumpTime` ahead, and the jump happens only if the
                // predicted angle there is below 30°, using the predicted world position.
                GearObstacleBase.PredictInfo info = final.GetComponent<GearMoveGround>().GetPredictedInfo(finalPoint, _jumpTime);
                GameObject obs = final.parent.parent.gameObject;
                if (info.angle < 30)
                {
                    canJump = true;
                    JumpToNextPos(info.wdPos);
                }
                else
                {
                    canJump = false;
                }
            } 
        }
        return canJump;
    }
    /// <summary>
    /// 检查是否在槽中
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    public bool IsInGoalList(List<int> list)
    {
        // A match copies the whole list into `_attachGoalList`. An empty list gives false.
        bool isIG = false;
        for (int i = 0; i < list.Count; i++)
        {
            if (_id == list[i])
            {
                isIG = true;
                _attachGoalList = new List<int>(list);
                break;
            }
        }
        return isIG;
    }
    /// <summary>
    /// 加入目标列表
    /// </summary>
    /// <param name="id"></param>
    public void AddToDestGoal(int id)
    {
        // Ids are kept unique.
        if (!_destTipballGoalList.Contains(id))
        {
            _destTipballGoalList.Add(id);
        }
    }
    /// <summary>
    /// 重置目标列表
    /// </summary>
    public void ResetDestGoal()
    {
        // The snapshot from DelaySetOrginTbId is restored, and an empty snapshot leaves the list
        // empty.
        _destTipballGoalList.Clear();
        if (_orginTipballGoalList.Count > 0)
        {
            _destTipballGoalList = new List<int>(_orginTipballGoalList);
        }
    }
    /// <summary>
    /// 检查是否与小球目标叠放
    /// </summary>
    /// <param name="pm"></param>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsAttachTipPosGoal(PlayTipBallMove pm, int id)
    {
        // This is called on the ball in front, with the arriving ball and its id. An attach-list
        // match hands the arriving ball a copy of that list. A destination match makes the
        // arriving ball record this one as its own destination.
        bool isPass = false;//是否与目标叠放
        if (_attachGoalList.Contains(id))
        {
            isPass = true;
            pm.ReAttachGoalList(new List<int>(_attachGoalList));

        }
        else if (_destTipballGoalList.Contains(id))
        {
            isPass = true;
            //在触发回归状态前添加小球目标这个方向
            pm.AddToDestGoal(_id);

            // IsFrontTipball passes the arriving ball's own id, so the list check holds here. A
            // target with `_orginDir` 0 that isn't yet Complete therefore completes together with
            // the ball that reached it.
            if (_orginDir == 0)
            {
                if (_destTipballGoalList.Contains(pm._id) &&
                    _curState != MoveState.Complete)//小球目标互为对方的目标时
                {
                    AddToDestGoal(pm._id);
                    ChangeToCompleteSts();
                }
            }

        }
        return isPass;
    }
    /// <summary>
    /// 重新设置列表_MOD
    /// </summary>
    /// <param name="list"></param>
    public void ReAttachGoalList(List<int> list)
    {
        // The list is stored by reference, and current callers pass fresh lists.
        _attachGoalList = list;
    }


    #region 成员
    /// <summary>
    /// 出发方向
    /// </summary>
    private int _orginDir = 1;
    /// <summary>
    /// 速度,有控制塞那里调节
    /// </summary>
    private float _speed = 3;
    /// <summary>
    /// 当前真实发生的速度和方向
    /// </summary>
    private Vector3 _curSpeed = Vector3.zero;
    /// <summary>
    /// 原始的目标Tipball数量
    /// </summary>
    private List<int> _orginTipballGoalList = new List<int>();
    /// <summary>
    /// 是否已开始
    /// </summary>
    private bool _isStart;

    private enum LevelMode
    {
        Mode1 = 0,
        Mode2 = 1,
        Mode3 = 2,
    }
    #region 状态

    /// <summary>
    /// Down is the initial state, so a new ball falls until it finds a gear. Complete, None and
    /// Alpha only apply gravity in CheckStateGo.
    /// </summary>
    private enum MoveState
    {
        None = 0,//什么都不干
        Wait = 1,//等待
        Natural = 2,//自然行走
        Jump = 3,//跳动
        Down = 4,//掉落
        Complete = 5,//到达目标点
        Welcome = 6,//迎接玩家指导完成
        Alpha = 7,//免除一切动作
    }
    /// <summary>
    /// 当前的状态
    /// </summary>
    private MoveState _curState = MoveState.Down;

    /// <summary>
    /// 状态1：等待决策
    /// </summary>
    private float _waitTimer = 0;
    /// <summary>
    /// 当前边缘
    /// </summary>
    private Transform _curEdge;

    #endregion
    #region 是否开始移动
    /// <summary>
    /// 小球是否开始移动
    /// </summary>
    public bool _StartRun = true;
    #endregion
    #region 监控小球是否静止
    /// <summary>
    /// 看小球是否移动着
    /// </summary>
    public bool _Run = true;

    #endregion
    /// <summary>
    /// 等待时间
    /// </summary>
    private float _waitTime = 0.2f;
    /// <summary>
    /// 是否之前有新手教育
    /// </summary>
    private bool _noTutorialToGo = false;
    /// <summary>
    /// 状态跳跃的参数
    /// </summary>
    private Vector3 _jumpFrom, _jumpTo;
    /// <summary>
    /// 瞬弹所需时间
    /// </summary>
    private float _jumpCT = 0, _jumpTime = 0.1f;
    /// <summary>
    /// 上一个赛道
    /// </summary>
    private Transform _lastEdge;
    /// <summary>
    /// 出发起点
    /// </summary>
    private Vector3 _orginPos = new Vector3(0, 2, 0);
    #region id和目标检查相关

    /// <summary>
    /// 小球的id
    /// </summary>
    private int _id;
    /// <summary>
    /// 小球类型
    /// </summary>
    private TipballConfig.ResultType _resultType;
    /// <summary>
    /// 小球目标类型
    /// </summary>
    private TipballConfig.TipballAimType _aimType;
    /// <summary>
    /// 小球目标参数
    /// </summary>
    private string _aimParam;
    /// <summary>
    /// 检查是否达到目标点的列表
    /// </summary>
    private List<int> _attachGoalList = new List<int>();
    /// <summary>
    /// 检查目标点是否是被自己达到的列表
    /// </summary>
    private List<int> _destTipballGoalList = new List<int>();


    #endregion

    /// <summary>
    /// 当前沿用的引擎类型
    /// </summary>
    private GearLevelConfig.EngineType _curEngineType;
    #endregion
}
