/*
 * Holds play tuning values in a ScriptableObject asset, loaded from resources on the first read of
 * Instance and kept in a static field. The camera controller reads the CameraFocus groups to
 * place, aim and pace its close-ups.
 */
using UnityEngine;

public class PlayConstantData : ScriptableObject
{
    public static string PlayConstantDataPath= "Play/Controller/PlayConstantData";
    private static PlayConstantData _instance;
    public static PlayConstantData Instance {
        get
        {
            // If the load fails, the field stays null, so the next read tries again.
            if (_instance == null)
            {
                _instance = ResourceLoadUtils.Load<PlayConstantData>(PlayConstantDataPath, false);
            }
            return _instance;
        }
    }

    [Header("自由马达转速")]
    public int _ManualRotSpeed = 96;

    [Header("绞盘绳长范围")]
    public float _CapstanMin = 4f;
    public float _CapstanMax = 25f;
    [Header("free文件位置")]
    public string _freePath = "d:/gear/free.txt";

    #region 游戏调试模式变量

    #region 速度面板相关
    [Header("")]
    [Header("===================================")]
    [Header("速度面板相关")]
    [Header("")]
    [Header("是否放开45°限制")]
    public bool _HasToBe45Degree = true;
    [Header("不缩放面板最大数")]
    public int _MaxNumberOfNonScaledNode = 10;
    [Header("每多一个面板缩放的比例步进")]
    public float _ScaleRatioStep = 0.1f;
    [Header("最小缩放比例")]
    public float _MinimumRatio = 0.5f;
    [Header("关卡数量")]
    public int _CheckPointCount = 22;
    #endregion
    [Header("提报跳跃距离")]
    public float _TipballJumpDis = 5f;
    [Header("提报跳跃高度上")]
    public float _TipballJumpUp = 1f;
    [Header("提报跳跃高度下")]
    public float _TipballJumpDown = 1f;

    [Header("拖道具向上偏移屏幕百分比")]
    public float DragOffsetUp = 0.1f;//拖动轴的时候往上偏移10%
    [Header("==================轴特写参数====================")]
    [Header("聚焦轴时相机Size")]
    public float CameraFocusCameraSize = 10;//聚焦轴时相机Size
    [Header("聚焦轴时相机向上偏移角度")]
    public float CameraFocusOffsetAngle = 30;//聚焦轴时相机向上偏移角度
    [Header("聚焦轴时相机移动速度")]
    public float CameraFocusSpeed = 20;//聚焦轴时相机移动速度
    [Header("聚焦轴时相机与轴的距离")]
    public float CameraFocusDis = 20;//聚焦轴时相机与轴的距离

    [Header("聚焦轴时相机观察轴上的点的向上偏移")]
    public Vector3 CameraFocusLookAtOffset = new Vector3(0,5,0);//聚焦轴时相机观察轴上的点的向上偏移
    [Header("聚焦轴时相机水平高度相对轴偏移")]
    public Vector3 CameraFocusPosOffset = new Vector3(0, 10, 0);//聚焦轴时相机水平高度相对轴偏移
    [Header("滞留多久变成特写轴")]
    public float CameraFocusTimeDelay = 0.8f;
    [Header("悬浮多久变成选中轴")]
    public float CameraSwitchTimeDelay = 0.1f;

    [Header("==================提宝特写参数====================")]
    [Header("特写时相机Size")]
    public float CameraFocusTipballCameraSize = 3;
    [Header("特写时相机向上偏移角度")]
    public float CameraFocusTipballOffsetAngle = 10;
    [Header("特写时相机移动速度")]
    public float CameraFocusTipballSpeed = 10;
    [Header("特写时相机观察提宝上的点的向上偏移")]
    public Vector3 CameraFocusTipballLookAtOffset = new Vector3(0, 1, 0);//特写时相机观察提宝上的点的向上偏移
    [Header("特写时相机水平高度相对提宝偏移")]
    public Vector3 CameraFocusTipballPosOffset = new Vector3(0,-0.5f, 0);
    #endregion

    [Header("正确提示的出现时间")]
    public float _correctDataTime = 2f;

    [Header("箱子在提报头上的位置")]
    public float _finalBoxPos = 2.5f;
}
