using UnityEngine;
using Miroza.UI;

/// <summary>
/// Play棋格的准备面板：开始关卡或关闭
/// </summary>
public class ModuleGetReadyNode : Node
{
    public GameObject _startBtn;
    public GameObject _closeBtn;

    private StepPointConfigItem _item;

    public override void Init(params object[] args)
    {
        base.Init(args);
        UIUtils.RegisterButton(_startBtn.name, StartPlay, _startBtn.transform.parent);
        UIUtils.RegisterButton(_closeBtn.name, () =>
        {
            Close();
            ModuleController.Instance.TipBallLol();
        }, _closeBtn.transform.parent);
    }

    public void Execute(StepPointConfigItem item)
    {
        _item = item;
        Open();
    }

    /// <summary>
    /// The Play scene opens the level named by the item's param; the board is remembered, as the
    /// Play page's return and continue buttons go back to it.
    /// </summary>
    void StartPlay()
    {
        ModuleInfo.InitItemData(_item);
        LoadSceneManager.Instance.LoadSceneAsyncAndOpenPage("Play", "GearPlayPage");
    }
}
