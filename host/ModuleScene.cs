using System;
using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Module scene's roots: the camera rig, the board with its squares 1-6 in a row and the centre
    /// building at Grid/33, and the objects that ModuleController finds by name.
    /// </summary>
    static void CreateModule()
    {
        // ModuleCameraRotate finds the overall pose in its Awake, so it comes before the rig.
        new GameObject("CameraOverallTransform");
        new GameObject("App_GanTanHao");
        new GameObject("App_Box");
        new GameObject("Terminal");

        GameObject board = new GameObject("Module");
        ModuleDataBase data = board.AddComponent<ModuleDataBase>();
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(Animator), typeof(ModuleCameraAnimation));
        camera.tag = "MainCamera";
        camera.transform.SetParent(new GameObject("CameraRig", typeof(ModuleCameraRotate)).transform);
        camera.transform.parent.GetComponent<ModuleCameraRotate>().m_Center = board;
        data.Camera = camera.GetComponent<Animator>();
        data.TipBall = Resources.Load<GameObject>("Module/TipBall");
        data.PassUnfinishStar = Resources.Load<GameObject>("Module/PassUnfinishStar");
        board.AddComponent<StepPointArtProcess>();
        board.AddComponent<ModuleCameraShake>();

        Transform grid = ModuleChild(board.transform, "Grid");
        for (int id = 1; id <= 6; id++)
        {
            Transform square = ModuleChild(grid, id.ToString());
            square.position = new Vector3(id * 4, 0, 0);
            ModuleChild(square, "body", typeof(MeshRenderer), typeof(BoxCollider));
            ModuleChild(square, "Texture", typeof(MeshRenderer));
            ModuleChild(square, "TipballPosition");
            ModuleChild(square, "TransformEffect");
            ModuleChild(square, "CurrentEffect", typeof(ModuleCurrentStepEffect));
            ModuleChild(square, "Gear", typeof(ModuleGearRotate));
            for (int i = 0; i < 3; i++)
                ModuleChild(ModuleChild(square, "BlackStar" + i), "YellowStar");
        }
        Transform centre = ModuleChild(ModuleChild(grid, "33"), "CenterBuilding");
        for (int i = 1; i <= 12; i++)
            ModuleChild(ModuleChild(centre, "Zhongxin_" + i.ToString("00")), "Anchor");
        ModuleChild(board.transform, "Controller", typeof(ModuleController));
    }

    static Transform ModuleChild(Transform parent, string name, params Type[] components)
    {
        Transform child = new GameObject(name, components).transform;
        child.SetParent(parent, false);
        return child;
    }
}
