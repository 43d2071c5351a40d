using Miroza.UI;

/// <summary>
/// 模块界面：标题（分数）、前进和进入按钮、Play准备面板
/// </summary>
public class ModulePage : Page
{
    public static ModulePage Instance;

    // Set in the page prefab.
    public ModuleTitleNode ModuleTitleNode;
    public ModuleOtherNode ModuleOtherNode;
    public ModuleGetReadyNode ModuleGetReadyNode;

    private void Awake()
    {
        Instance = this;
    }
}
