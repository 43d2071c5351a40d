/*
 * Holds scene-assigned board assets, including per-type materials, cell prefabs, a star object and
 * the tip ball prefab, and exposes them through a static Instance set in Awake. ModuleController
 * reads TipBall from here when its Start builds the board, so this object's Awake has to run
 * before then.
 */
using UnityEngine;

/// <summary>
/// 模块数据脚本
/// </summary>
public class ModuleDataBase : MonoBehaviour
{
    private static ModuleDataBase _instance;
    public static ModuleDataBase Instance { get { return _instance; } }

    [Header("动画数据自行拖入相机组件里")]
    public Animator Camera;

    [Header("Play贴图")]
    public Material[] PlayTexture;
    [Header("开始贴图")]
    public Material StartTexture;
    [Header("Box贴图")]
    public Material BoxTexture;
    [Header("Wiki贴图")]
    public Material WikiTexture;
    [Header("Test贴图")]
    public Material TestTexture;
    [Header("Empty贴图")]
    public Material EmptyTexture;
    [Header("Class贴图")]
    public Material ClassTexture;
    [Header("Unpass贴图")]
    public Material UnpassTexture;

    [Header("Class材质")]
    public Material ClassMaterial;
    [Header("Play材质")]
    public Material PlayMaterial;
    [Header("Wiki材质")]
    public Material WikiMaterial;
    [Header("Test材质")]
    public Material TestMaterial;
    [Header("Empty材质")]
    public Material EmptyMaterial;
    [Header("Start材质")]
    public Material StartMaterial;
    [Header("Explore材质")]
    public Material ExploreMaterial;
    [Header("Box材质")]
    public Material BoxMaterial;

    [Header("Box预制体")]
    public GameObject BoxCellPrefab;
    [Header("开始预制体")]
    public GameObject StartCellPrefab;
    [Header("常规预制体")]
    public GameObject RoutineCellPrefab;
    [Header("Explore预制体")]
    public GameObject ExploreCellPrefab;

    [Header("经过未完成星星")]
    public GameObject PassUnfinishStar;

    /// <summary>
    /// ModuleController instantiates this once. It looks up the instance's "CameraPoint" and
    /// "TipBall" children and the Animator on its first child, triggered with "smile" and "lol".
    /// </summary>
    [Header("提宝模型数据")]
    public GameObject TipBall;

    /// <summary>
    /// 初始化脚本单例
    /// </summary>
    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// 释放脚本单例
    /// </summary>
    void OnDestory()
    {
        _instance = null;
    }
}
