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
        // The scene's load opens the page before ModuleController.Start finishes the squares, and
        // the page that the Start asks for is this one: the title counts again once the board starts.
        ModuleController.StartModuleCallback += Refresh;
        Refresh();
    }

    private void OnDestroy()
    {
        ModuleController.StartModuleCallback -= Refresh;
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
