using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Explore scene's roots: the camera (ExploreManager takes it over in its Awake, so it comes
    /// first), the ground pieces ExploreGroundManager finds by name, with the level areas 2-13, and
    /// the scene's managers and its start, which plays the park's music. ExploreManager builds the gear
    /// and building layers itself.
    /// </summary>
    static void CreateExplore()
    {
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(HighlightingEffect));
        camera.tag = "MainCamera";
        new GameObject("explore_underground");
        new GameObject("CL_EXP_ZhouWeiZZ");
        new GameObject("CL_EXP_WeiKaiQi");
        Transform areas = new GameObject("CL_EXP_LeveUp").transform;
        for (int level = 2; level <= ExploreDataBase.MaxLevel; level++)
        {
            new GameObject(level.ToString()).transform.SetParent(areas, false);
        }
        new GameObject("ExploreManager", typeof(ExploreManager), typeof(ExploreGroundManager), typeof(ChainManager), typeof(GearUIUtils));
        new GameObject("ExploreStart", typeof(ExploreStart));
    }
}
