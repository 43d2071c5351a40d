/*
 * Builds the Module scene's object tree in code, and the order of creation matters. The pose
 * object is made first, then the board with its ModuleDataBase, then the camera rig aimed at the
 * board. After that come the seven ring squares and the Explore square with the centre building,
 * and the controller is made last. ModuleChild makes every child: it creates a named object with
 * the given components and parents it. ModuleDataBase is filled in place: its Material fields are
 * set by reflection, and the camera and two prefabs are assigned directly.
 */
using System;
using System.Reflection;
using UnityEngine;

public static partial class SceneRoots
{
    /// <summary>
    /// The Module scene's roots: the camera rig behind the board's centre, the board with its squares 1-7
    /// on a ring around the Explore square 33 and its centre building, the squares' blank materials, and
    /// the objects that ModuleController finds by name.
    /// </summary>
    static void CreateModule()
    {
        // ModuleCameraRotate finds the overall pose in its Awake, so it comes before the rig.
        Transform overall = new GameObject("CameraOverallTransform").transform;
        new GameObject("App_GanTanHao");
        new GameObject("App_Box");
        new GameObject("Terminal");

        GameObject board = new GameObject("Module");
        ModuleDataBase data = board.AddComponent<ModuleDataBase>();
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(Animator), typeof(ModuleCameraAnimation));
        camera.tag = "MainCamera";
        // The camera is a child of the rig, so its local position is measured in the rig's frame.
        // With the rig at the origin and tilted 10 degrees about x, the offset (0, 6, -30) ends up
        // near (0, 11.1, -28.5) in the world, looking slightly down at the board.
        camera.transform.SetParent(new GameObject("CameraRig", typeof(ModuleCameraRotate)).transform);
        camera.transform.parent.GetComponent<ModuleCameraRotate>().m_Center = board;
        camera.transform.parent.eulerAngles = new Vector3(10, 0, 0);
        camera.transform.localPosition = new Vector3(0, 6, -30);
        // The overall pose copies the camera's world pose, so it must be set after the rig's tilt
        // and the camera's offset are in place.
        overall.position = camera.transform.position;
        overall.rotation = camera.transform.rotation;
        data.Camera = camera.GetComponent<Animator>();
        // Every public Material field of ModuleDataBase is loaded from Resources at Module/ plus
        // the field's name. A field with no matching asset is left null.
        foreach (FieldInfo field in typeof(ModuleDataBase).GetFields())
            if (field.FieldType == typeof(Material))
                field.SetValue(data, Resources.Load<Material>("Module/" + field.Name));
        data.TipBall = Resources.Load<GameObject>("Module/TipBall");
        data.PassUnfinishStar = Resources.Load<GameObject>("Module/PassUnfinishStar");
        board.AddComponent<StepPointArtProcess>();
        board.AddComponent<ModuleCameraShake>();

        Transform grid = ModuleChild(board.transform, "Grid");
        for (int id = 1; id <= 7; id++)
        {
            Transform square = ModuleChild(grid, id.ToString());
            // The offset (0, 0, 10) is turned about y by 45 degrees per id. Id 1 lands near (7.07,
            // 0, 7.07), id 2 at (10, 0, 0) and id 7 near (-7.07, 0, 7.07). The eighth slot, at
            // angle 0, stays empty.
            square.position = Quaternion.Euler(0, id * 45, 0) * new Vector3(0, 0, 10);
            ModuleChild(square, "body", typeof(MeshRenderer), typeof(BoxCollider));
            ModuleChild(square, "Texture", typeof(MeshRenderer));
            ModuleChild(square, "TipballPosition");
            ModuleChild(square, "TransformEffect");
            // The effect object is active when it is created, so its Awake has already run before
            // the flag is set and the object is hidden.
            Transform effect = ModuleChild(square, "CurrentEffect", typeof(ModuleCurrentStepEffect));
            effect.GetComponent<ModuleCurrentStepEffect>().isZAxisRotate = true;
            effect.gameObject.SetActive(false);
            ModuleChild(square, "Gear", typeof(ModuleGearRotate));
            for (int i = 0; i < 3; i++)
                ModuleChild(ModuleChild(square, "BlackStar" + i), "YellowStar").parent.gameObject.SetActive(false);
        }
        // The Explore square is outside the loop and keeps the grid's origin, the board's centre.
        // Its body has only a collider and no renderer.
        Transform explore = ModuleChild(grid, "33");
        ModuleChild(explore, "body", typeof(BoxCollider));
        ModuleChild(explore, "TipballPosition");
        Transform centre = ModuleChild(explore, "CenterBuilding");
        // The "00" format pads the number to two digits, so the parts are named Zhongxin_01 to
        // Zhongxin_12, each with an Anchor child.
        for (int i = 1; i <= 12; i++)
            ModuleChild(ModuleChild(centre, "Zhongxin_" + i.ToString("00")), "Anchor");
        // Find searches only direct children by name; only the first part turns as a gear.
        centre.Find("Zhongxin_01").gameObject.AddComponent<ModuleGearRotate>();
        // The controller comes last, so every object above already exists when its Awake runs.
        ModuleChild(board.transform, "Controller", typeof(ModuleController));
    }

    /// <summary>
    /// SetParent with worldPositionStays false leaves the child at its parent's position and
    /// rotation. A later position assignment, as for the squares, is a world position.
    /// </summary>
    static Transform ModuleChild(Transform parent, string name, params Type[] components)
    {
        Transform child = new GameObject(name, components).transform;
        child.SetParent(parent, false);
        return child;
    }
}
