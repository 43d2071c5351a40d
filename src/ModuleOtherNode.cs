using UnityEngine;
using Miroza.UI;

/// <summary>
/// 模块操作：前进按钮和进入当前棋格按钮
/// </summary>
public class ModuleOtherNode : Node
{
    public GameObject _walkBtn;
    public GameObject _enterBtn;

    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton(_walkBtn.name, Walk, _walkBtn.transform.parent);
        UIUtils.RegisterButton(_enterBtn.name, () => ModuleController.Instance.ClickEnterStep(), _enterBtn.transform.parent);
        RefreshState(ModuleLocalData.Instance.GetStepPointState(ModuleLocalData.Instance.Step));
    }

    /// <summary>
    /// GetMoveNumber is 0 while the mascot is moving, so a second press does nothing.
    /// </summary>
    void Walk()
    {
        if (ModuleController.Instance.GetMoveNumber() > 0)
        {
            ModuleController.Instance.BeginTipBallMove();
        }
    }

    /// <summary>
    /// A ready point can be entered; at the terminal the mascot walks no further and the terminal
    /// can be entered again.
    /// </summary>
    public void RefreshState(StepPointState state)
    {
        bool isFinish = ModuleLocalData.Instance.IsFinish;
        _enterBtn.SetActive(state == StepPointState.Ready || isFinish);
        _walkBtn.SetActive(!isFinish);
    }
}
