/*
 * Keeps a UI element 60 screen units above a tracked transform. The state controller's All
 * callbacks update it every frame once SetFollowTipball supplies the target.
 */
using UnityEngine;

/// <summary>
/// UI跟随tipball脚本
/// </summary>
public class UIFollowTipball : MonoBehaviour
{
    #region 属性
    private Transform _follow;
    #endregion


    #region 私有方法
    void Start()
    {
        GearOperateStateController.Instance.RegisterStateAction(GearOperateStateController.GearOperateState.All, FollowObj);
    }

    void OnDestroy()
    {
        if (null != GearOperateStateController.Instance)
            GearOperateStateController.Instance.UnRegisterStateAction(GearOperateStateController.GearOperateState.All, FollowObj);
    }

    void FollowObj()
    {
        // Nothing moves until a target is set.
        if (null != _follow)
        {
            transform.position = Camera.main.WorldToScreenPoint(_follow.position) + new Vector3(0, 60, 0);
        }
    }
    #endregion


    #region 公有方法
    public void SetFollowTipball(Transform follow)
    {
        _follow = follow;
    }
    #endregion
}
