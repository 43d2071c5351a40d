using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Explore scene's roots.
    /// </summary>
    static void CreateExplore()
    {
    }
}
