/*
 * A ScriptableObject asset that holds the explore scene's tuning values: axis materials, camera
 * limits and speed factors, axis focus and selection settings, and gear and building interaction
 * settings. Instance loads the asset from ExploreConstantDataPath through ResourceLoadUtils on
 * first access and caches it in a static field. GetDefaultCameraSize and GetDefaultCameraPitching
 * each pick one of three level presets by reading the current level from ExploreDataBase.Instance,
 * so the save data must be reachable before either is called. The fields are public and
 * serialized, so values set on the asset in the Inspector replace the initializers written here.
 */
using UnityEngine;

/// <summary>
/// 公园游戏相关常量数据
/// </summary>
public class ExploreConstantData : ScriptableObject
{
    /// <summary>
    /// Cached asset. It stays null until Instance is first read, and it is loaded again on a later
    /// read if the load returned null.
    /// </summary>
    private static ExploreConstantData _instance;

    /// <summary>
    /// 常规转轴颜色
    /// </summary>
    [Header("常规转轴的颜色")]
    public Material IdleAxisMaterial;

    /// <summary>
    /// 不转轴的颜色
    /// </summary>
    [Header("不转轴的颜色")]
    public Material NotRotateAxisMaterial;
    
    /// <summary>
    /// 最佳转速轴的颜色
    /// </summary>
    [Header("最佳转速轴的颜色")]
    public Material BestRotateAxisMaterial;
    
    /// <summary>
    /// 普通转速轴的颜色
    /// </summary>
    [Header("普通转速轴的颜色")]
    public Material NormalRotateAxisMaterial;

    /// <summary>
    /// Section divider in the Inspector above the camera fields below.
    /// </summary>
    [Header("===================相机相关参数====================")]

    /// <summary>
    /// 相机最小距离  
    /// </summary>
    [Header("相机最小距离")]
    public float CameraMinDis = 30f;

    /// <summary>
    /// 相机最大距离
    /// </summary>
    [Header("相机最大距离")]
    public float CameraMaxDis = 90f;

    /// <summary>
    /// 相机平移操作角度限定
    /// </summary>
    [Header("相机平移操作判定最小角度")]
    public float CameraHorizontalMinAngle = 40;

    /// <summary>
    /// 相机平移操作角度限定
    /// </summary>
    [Header("相机平移操作判定最大角度")]
    public float CameraHorizontalMaxAngle = 70;

    /// <summary>
    /// 相机平移最大范围
    /// </summary>
    [Header("相机平移操作判定最大范围")]
    public float CameraHorizontalMaxRange = 0.25f;

    /// <summary>
    /// 相机移动范围边界
    /// </summary>
    [Header("相机移动范围边界半径")]
    public float CameraMoveRange = 150f;

    /// <summary>
    /// 1级默认相机视角范围
    /// </summary>
    [Header("1级相机默认视角范围")]
    public float CameraSize_1 = 34f;

    /// <summary>
    /// 2-5级默认相机视角范围
    /// </summary>
    [Header("2到5级相机默认视角范围")]
    public float CameraSize_2_5 = 60f;
    
    /// <summary>
    /// 6-13级默认相机视角范围
    /// </summary>
    [Header("6到13级相机默认视角范围")]
    public float CameraSize_6_13 = 90f;

    /// <summary>
    /// 1级默认相机 Pitching
    /// </summary>
    [Header("1级相机默认俯仰角")]
    public float CameraPitching_1 = 0.5f;

    /// <summary>
    /// 2-5级默认相机俯仰
    /// </summary>
    [Header("2到5级相机默认俯仰角")]
    public float CameraPitching_2_5 = 0.5f;
    
    /// <summary>
    /// 6-13级默认相机俯仰
    /// </summary>
    [Header("6到13级相机默认俯仰角")]
    public float CameraPitching_6_13 = 0.5f;

    /// <summary>
    /// 相机最低视角
    /// </summary>
    [Header("相机最低视角(0~1)")]
    public float CameraMaxPitching = 0.8f;
    
    /// <summary>
    /// 相机高度
    /// </summary>
    [Header("相机高度")]
    public float CameraOffsetY = 30f;

    /// <summary>
    /// 相机开始移动的鼠标移动距离条件
    /// </summary>
    [Header("相机开始移动的鼠标移动距离条件")]
    public float CameraStartRotateDis = 3;
    
    /// <summary>
    /// 相机的平移速度系数
    /// </summary>
    [Header("相机平移速度系数")]
    public float CameraTranslationSpeed = 0.1f;

    /// <summary>
    /// 相机的旋转速度系数
    /// </summary>
    [Header("相机旋转速度系数")]
    public float CameraRotateSpeed = 0.2f;

    /// <summary>
    /// 升级相机特效旋转速度系数
    /// </summary>
    [Header("相机升级特效旋转速度系数")]
    public float LevelUpCameraRotateSpeed = 40f;

    /// <summary>
    /// 相机的俯仰速度系数
    /// </summary>
    [Header("相机俯仰速度系数")]
    public float CameraPitchingSpeed = 0.002f;

    /// <summary>
    /// 相机缩放速度系数
    /// </summary>
    [Header("相机缩放速度系数")]
    public float CameraZoomSpeed = 1.5f;

    /// <summary>
    /// 相机手指操作缩放速度系数
    /// </summary>
    [Header("相机手指操作缩放速度系数")]
    public float CameraTouchZoomSpeed = 0.1f;

    /// <summary>
    /// 相机按键操作相机俯仰速度系数
    /// </summary>
    [Header("按钮操作相机俯仰速度系数")]
    public float CameraButtonPitchingSpeed = 0.005f;

    /// <summary>
    /// 相机按键操作相机旋转速度系数
    /// </summary>
    [Header("按钮操作相机旋转速度系数")]
    public float CameraButtonRotateSpeed = 40f;

    /// <summary>
    /// Section divider for the fields used when the camera closes in on a single axis.
    /// </summary>
    [Header("==================轴特写参数====================")]

    [Header("聚焦轴时相机Size")]
    public float CameraFocusCameraSize = 25f;

    [Header("聚焦轴时相机向上偏移角度")]
    public float CameraFocusOffsetAngle = 10f;

    [Header("聚焦轴时相机移动速度")]
    public float CameraFocusSpeed = 10f;

    [Header("聚焦轴时相机与轴的距离")]
    public float CameraFocusDis = 70f;

    [Header("聚焦轴时相机观察轴上的点的向上偏移")]
    public Vector3 CameraFocusLookAtOffset = new Vector3(0, 10, 0);

    [Header("聚焦轴时相机水平高度相对轴偏移")]
    public Vector3 CameraFocusPosOffset = new Vector3(0, 10, 0);

    [Header("滞留多久变成特写轴")]
    public float CameraFocusTimeDelay = 1f;

    [Header("悬浮多久变成选中轴")]
    public float CameraSwitchTimeDelay = 1f;

    /// <summary>
    /// The radius is a fraction of the screen height, so 0.02 on a screen 1080 pixels high is 0.02
    /// × 1080 = 21.6 pixels.
    /// </summary>
    [Header("==================选择轴参数====================")]

    [Header("选择层判定范围（单位：屏幕高度像素百分比）")]
    public float SwitchRadiusRange = 0.02f;

    [Header("==================Explore参数====================")]

    [Header("马达转速")]
    public int MotorSpeed = -50;

    [Header("齿轮缩放")]
    public float RadiusScale = 2.5f;
    
    [Header("建筑最大转速")]
    public float BuildingMaxSpeed = 20f;
    
    [Header("按住道具出详细信息时间")]
    public float ShowInfoDelay = 0.5f;
    
    [Header("按住建筑拔起时间")]
    public float HoldBuildingMoveTimer = 0.2f;

    /// <summary>
    /// Alpha is 46/255, about 0.18, so the glow is mostly transparent; blue is 181/255, about 0.71,
    /// with full red and green.
    /// </summary>
    [Header("齿轮选中外发光颜色")]
    public Color GearSelectColor = new Color(1, 1, 181 / 255f, 46 / 255f);
    
    [Header("建筑选中颜色")]
    public Color BuildingSelectColor = new Color(1, 1, 181 / 255f, 46 / 255f);
    
    /// <summary>
    /// The three-argument Color constructor sets alpha to 1, so this is opaque black.
    /// </summary>
    [Header("建筑未选中颜色")]
    public Color BuildingNotSelectColor = new Color(0, 0, 0);
    
    [Header("齿轮转速信息向上偏移距离")]
    public float GearInfoOffset = 23;

    [Header("建筑吸附轴扩大范围")]
    public float BuildAttachOffset = 5;
    
    [Header("最大存档储量")]
    public float MaxSaveCount = 5;

    [Header("道具栏延迟隐藏时间")]
    public float PropHideTimer = 2f;

    [Header("拖道具向上偏移屏幕百分比")]
    public float DragOffsetUp = 0.1f;
    /// <summary>
    /// Deletes every PlayerPrefs key the application has stored, not only the explore ones.
    /// </summary>
    static private void ClearData()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Resources-relative path that Instance passes to ResourceLoadUtils.Load.
    /// </summary>
    public static string ExploreConstantDataPath = "Explore/Controller/ExploreConstantData";

    public static ExploreConstantData Instance
    {
        get
        {
            // Uses Unity's overloaded null check, so a destroyed asset also counts as missing and
            // is loaded again.
            if (_instance == null)
            {
                _instance = ResourceLoadUtils.Load<ExploreConstantData>(ExploreConstantDataPath, false);   
            }
            return _instance;
        }
    }

    /// <summary>
    /// Level 1 returns CameraSize_1 (34 by default), levels 2 to 5 return CameraSize_2_5 (60), and
    /// every level from 6 up returns CameraSize_6_13 (90), including levels above 13. The Level
    /// getter turns 0 into 1, so a fresh save gets the level 1 preset.
    /// </summary>
    public float GetDefaultCameraSize()
    {
        if (ExploreDataBase.Instance.Level < 2)
        {
            return CameraSize_1;
        }
        else if (ExploreDataBase.Instance.Level < 6)
        {
            return CameraSize_2_5;
        }

        return CameraSize_6_13;
    }

    /// <summary>
    /// Uses the same level thresholds as GetDefaultCameraSize. All three defaults are 0.5, so the
    /// result only changes with the level if the asset overrides them.
    /// </summary>
    public float GetDefaultCameraPitching()
    {
        if (ExploreDataBase.Instance.Level < 2)
        {
            return CameraPitching_1;
        }
        else if (ExploreDataBase.Instance.Level < 6)
        {
            return CameraPitching_2_5;
        }

        return CameraPitching_6_13;
    }
}
