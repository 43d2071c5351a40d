using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Play scene's roots.
    /// </summary>
    static void CreatePlay()
    {
    }
}
