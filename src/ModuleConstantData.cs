/*
 * Holds the module's tuning numbers as a ScriptableObject asset, read from Resources at
 * ModuleConstantDataPath through the lazy Instance property. The field initialisers are only
 * defaults for a new asset; values saved in the asset replace them, and each Header labels its
 * field in the Inspector.
 */
using UnityEngine;

/// <summary>
/// 模块相关常量数据
/// </summary>
public class ModuleConstantData : ScriptableObject
{
    public static string ModuleConstantDataPath = "Module/Controller/ModuleConstantData";
    private static ModuleConstantData _instance;
    public static ModuleConstantData Instance
    {
        get
        {
            if (_instance == null)
            {
                // When the load returns null, _instance stays null, so the next read of Instance
                // tries the load again.
                _instance = ResourceLoadUtils.Load<ModuleConstantData>(ModuleConstantDataPath, false);
            }
            return _instance;
        }
    }

    [Header("自由探索分数系数")]
    public int ExploreFreeRecordCoefficient = 1;
    [Header("挑战赛每颗星分数")]
    public int ExploreChallengeStarScore = 10;
    [Header("QQ、微信分享分数")]
    public int ShareQQWeChatScore = 5;
    [Header("QQ空间、朋友圈分享分数")]
    public int ShareQzoneScore = 10;

    [Header("提宝在探店中的位置")]
    public Vector3 TipballPositionInExplore = new Vector3(0, 1, 0);
    [Header("提宝在探店中看向的点")]
    public Vector3 TipballInExploreLookAtTarget = new Vector3(0, 1, -10);
    [Header("提宝移动速度")]
    public float TipBallMoveSpeed = 10f;
    [Header("提宝跳跃高度")]
    public float TipBallJumpHeight = 2f;
    [Header("提宝落地后是否转向")]
    public bool IsTipBallRotate = true;
    [Header("提宝转向速度")]
    public float TipBallRotateSpeed = 180f;

    [Header("棋格震动速度")]
    public float StepShockSpeed = 5f;
    [Header("棋格震动距离")]
    public float StepShockDis = 0.2f;
    [Header("完成特效旋转速度")]
    public float FinishEffectRotateSpeed = 90f;
}
