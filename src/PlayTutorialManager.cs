/*
 * Starts, stops and advances gameplay tutorials. Each level id maps to a tutorial resource path. A
 * start request does nothing when show is false, when local play data marks the level's tutorial
 * as finished, or when the level has no path. While a tutorial runs, the Running flag lets
 * CompleteOneEvent pass success or skip on to the general tutorial shoot handler. The completion
 * callback and StopTutorial both clear Running.
 */
using UnityEngine;
using Spine;
using Miroza.Tutorial;
using System;
using System.Collections.Generic;
public class PlayTutorialManager : Manager
{
    #region 属性
    public static PlayTutorialManager Instance
    {
        get { return GetManager<PlayTutorialManager>(); }
    }

    private bool Running
    {
        get;
        set;
    }
    #endregion

    /// <summary>
    /// Keyed by the int value of the level id; the value is the path given to
    /// TutorialManager.StartTutorial.
    /// </summary>
    private Dictionary<int, string> _tutorialPath;
    public PlayTutorialManager()
    {
        _tutorialPath = new Dictionary<int, string>() {
            {(int)GameLevelConstData.LevelID.XinShouGuan,"Game/Play_1" },
            {(int)GameLevelConstData.LevelID.CunZhuang,"Game/Play_2" },
            {(int)GameLevelConstData.LevelID.BoLanCheng,"Game/Play_3" },
            {(int)GameLevelConstData.LevelID.BoLan_Full,"Game/Play_5" },
            {(int)GameLevelConstData.LevelID.Nongchang,"Game/Play_6" },
            {(int)GameLevelConstData.LevelID.Nongchang_Ice,"Game/Play_7"},
            {(int)GameLevelConstData.LevelID.CunZhuang_add,"Game/Play_9"},
            {(int)GameLevelConstData.LevelID.Widthroad,"Game/Play_11"}
        };
    }

    /// <summary>
    /// 开始新手引导9啊 Q版顾恺之引导特殊关卡
    /// </summary>
    /// <param name="show"></param>
    /// <param name="callback"></param>
    public void StartTutorial9_2(bool show = true, Action callback = null)
    {
        if (show)
        {
            ClearEvent();
            Running = true;
            // Fixed path, with no level lookup and no finished check.
            TutorialManager.Instance.StartTutorial("Game/Play_9_2", () =>
            {
                if (callback != null)
                {
                    callback();
                }

                ClearEvent();
                Running = false;
            });
        }
    }
    /// <summary>
    /// 第n巡新手引导
    /// </summary>
    /// <param name="show"></param>
    /// <param name="callback"></param>
    public void StartTutorialByLevel(bool show = true, Action callback = null)
    {
        if (show)
        {
            ClearEvent();
            int currentLevel = (int)PlaySelectLevelNode.CurrentLevel;
            // Play data keys levels by string, so level 3 is looked up as "3". A level with no
            // entry counts as unfinished and falls through.
            if (ModuleLocalData.Instance.GetPlayData[1].ContainsKey(currentLevel.ToString()))
            {
                PlayLevelData levelData = ModuleLocalData.Instance.GetPlayData[1][currentLevel.ToString()];
                //0表示没有完成该关卡的引导 
                if (!levelData.IsFinishTutorial.Equals(0))
                {
                    return;
                }
            }
            // Levels without a mapped path start nothing and leave Running unchanged.
            if (_tutorialPath.ContainsKey(currentLevel))
            {
                Running = true;
                TutorialManager.Instance.StartTutorial(_tutorialPath[currentLevel], () =>
                {
                    // The caller's callback runs before Running is cleared.
                    if (callback != null)
                    {
                        callback();
                    }

                    ClearEvent();
                    Running = false;
                });
            }
        }
    }

    /// <summary>
    /// 停止新手引导
    /// </summary>
    /// <param name="callback"></param>
    public void StopTutorial(Action callback = null)
    {
        // Stops the active tutorial first, then resets local state and runs the callback.
        TutorialManager.Instance.StopTutorial();
        ClearEvent();
        Running = false;
        if (callback != null)
        {
            callback();
        }
    }

    private void ClearEvent()
    {
    }

    /// <summary>
    /// 完成当前操作的事件
    /// </summary>
    /// <param name="success">返回True，完成点击操作 返回False，完成点击跳过操作</param>
    public void CompleteOneEvent(bool success = true)
    {
        // Ignored when no tutorial is running, so clicks outside a tutorial never advance one.
        if (!Running)
        {
            return;
        }
        // The shared handler may be unassigned, so it is checked before the call.
        if (RegisterGeneralTutorialEvent.GeneralShoot != null)
        {
            RegisterGeneralTutorialEvent.GeneralShoot(success);
        }
    }
}
