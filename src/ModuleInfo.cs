/// <summary>
/// 模块运行时信息，切换场景后仍然保留
/// </summary>
public static class ModuleInfo
{
    /// <summary>
    /// Set once the camera's enter animation has ended; later visits to the module skip it.
    /// </summary>
    public static bool isOpenedApplication;

    /// <summary>
    /// 进入的棋格（Play场景读取其param作为关卡）
    /// </summary>
    private static StepPointConfigItem _levelItem;

    /// <summary>
    /// 最后点击的棋格，id为0表示没有
    /// </summary>
    private static StepPointConfigItem _onceItem;

    public static void InitItemData(StepPointConfigItem item)
    {
        _levelItem = item;
    }

    public static StepPointConfigItem GetLevelItem()
    {
        return _levelItem;
    }

    public static void InitOnceItem(StepPointConfigItem item)
    {
        _onceItem = item;
    }

    public static StepPointConfigItem GetOnceItem()
    {
        return _onceItem;
    }

    public static void ResetOnceItem()
    {
        _onceItem = default(StepPointConfigItem);
    }
}
