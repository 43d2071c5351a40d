using UnityEngine;

/// <summary>
/// The engine's part of each scene: the root objects that the scene file would hold and the code expects.
/// </summary>
public static class SceneRoots
{
    public static void Create(string scene)
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }
}
