using UnityEngine.UI;
using Miroza.UI;

/// <summary>
/// 模块标题：显示科学套餐分数
/// </summary>
public class ModuleTitleNode : Node
{
    public Text _score;

    public override void Init(params object[] args)
    {
        base.Init(args);
        Refresh();
    }

    public override void Refresh()
    {
        if (ModuleLocalData.Instance.CalcScoreAction != null)
        {
            ModuleLocalData.Instance.CalcScoreAction();
        }
        _score.text = ((int)ModuleLocalData.Instance.FenlatixScore).ToString();
    }
}
