/// <summary>
/// The engine's part of each scene: the root objects that the scene file would hold and the code expects.
/// </summary>
public static partial class SceneRoots
{
    public static void Create(string scene)
    {
        switch (scene)
        {
            case "Module":
                CreateModule();
                break;
            case "Play":
                CreatePlay();
                break;
            case "Explore":
                CreateExplore();
                break;
        }
    }
}
