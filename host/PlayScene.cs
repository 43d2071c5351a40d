using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Play scene's roots: the orbit camera and the look-at object whose children are the layers it
    /// indexes (0 to 9, gear layers 2/4/6 named First/Second/Third, 7 the axle column, 8 and 9 the
    /// obstacles), the tip ball parent, the fail ground under the machine and the scene's managers.
    /// </summary>
    static void CreatePlay()
    {
        string[] layers = { "Layer0", "Layer1", "First", "Layer3", "Second", "Layer5", "Third", "Column", "Obstacle", "ObstacleGear" };
        GameObject lookAt = new GameObject("DemoParent");
        foreach (string name in layers)
            new GameObject(name).transform.SetParent(lookAt.transform, false);
        // The obstacles, and the tip balls that walk on them, lie in front of the gears.
        lookAt.transform.Find("Obstacle").localPosition = lookAt.transform.Find("ObstacleGear").localPosition = new Vector3(0, 0, -1);
        GameObject tipballParent = new GameObject("TipballParent");

        GameObject fail = new GameObject("FailGround");
        fail.AddComponent<PlayTipBallFail>();
        fail.AddComponent<BoxCollider>().size = new Vector3(100, 1, 10);
        fail.transform.position = new Vector3(0, -40, 0);

        GameObject managers = new GameObject("Managers");
        managers.AddComponent<ChainManager>();
        managers.AddComponent<GearAutoMatchManager>();
        managers.AddComponent<GearUIUtils>();

        // Built inactive: PlayCameraCtl's Awake reads its look-at object and the camera's effect.
        GameObject camera = new GameObject("Main Camera");
        camera.SetActive(false);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>().orthographic = true;
        camera.AddComponent<HighlightingEffect>();
        PlayCameraCtl ctl = camera.AddComponent<PlayCameraCtl>();
        ctl._lookAtObj = lookAt.transform;
        ctl._tipballParent = tipballParent;
        camera.SetActive(true);
    }
}
