/*
 * Keeps a UI element over a tracked transform. Each frame it projects the transform's position
 * plus a world offset to the screen and adds a screen offset. The state controller's All list
 * drives the following, so it runs in every state, and static dictionaries map objects to speed
 * and count texts.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// 跟随Gear的UI
/// </summary>
public class UIFollowGear : MonoBehaviour
{
    #region 属性
    private Vector3 _offset;

    private Transform _follow;

    private Vector3 _worldPosOffset;

    private static Dictionary<GameObject, Text> _speedDic = new Dictionary<GameObject, Text>();

    private static Dictionary<GameObject, Text> _countDic = new Dictionary<GameObject, Text>();
    #endregion

    #region 公有方法
    /// <summary>
    /// 添加头像对应的速度
    /// </summary>
    public static void AddToSpeedDic(GameObject follow, Text text)
    {
        if (!_speedDic.ContainsKey(follow))
        {
            _speedDic.Add(follow, text);
        }
        // Adds or replaces, so a later call for the same object points it at the new Text.
        _speedDic[follow] = text;
    }

    /// <summary>
    /// 添加头像对应的齿数
    /// </summary>
    public static void AddToCountDic(GameObject follow, Text text)
    {
        if (!_countDic.ContainsKey(follow))
        { 
            _countDic.Add(follow, text);
        }
        _countDic[follow] = text;
    }

    /// <summary>
    /// 标记正确的输入值
    /// </summary>
    public static void SignCorrect(GameObject signObj)
    {
        if (_speedDic.ContainsKey(signObj))
        {
            // Objects without a registered speed Text are ignored.
            _speedDic[signObj].color = Color.green;
        }
    }
    #endregion

    #region 私有方法
    void Start()
    {
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, FollowObj);
    }

    void OnDestroy()
    {
        // Reading Instance creates the controller if none exists, so this condition always holds.
        if (null != GearOperateStateController.Instance)
            GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, FollowObj);
    }

    void FollowObj()
    {
        if (null != _follow)
        {
            transform.position = Camera.main.WorldToScreenPoint(_follow.position + _worldPosOffset) + _offset;
        }
    }

    public void SetFollowGear(Transform follow, Vector3 offset, Vector3 worldPosOffset = default(Vector3))
    {
        _follow = follow;
        _offset = offset;
        _worldPosOffset = worldPosOffset;
    }
    #endregion
}
