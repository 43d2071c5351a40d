using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Module scene's roots.
    /// </summary>
    static void CreateModule()
    {
    }
}
