/*
 * Base for prop buttons, holding a drag-type field, a static dragging flag and a drag-direction
 * test.
 */
using UnityEngine;

/// <summary>
/// 道具按钮的脚本基类：真正的响应逻辑分为三种：拖放道具、拖屏幕浏览、进入微操界面
/// </summary>
public class PropBtnBase : MonoBehaviour
{
    /// <summary>
    /// 点击方式
    /// </summary>
    protected enum OperateType
    {
        DragProp,
        DragScroll
    }

    #region 属性
    protected OperateType _dragType;

    public static bool _draging = false;
    #endregion

    #region 公有方法
    /// <summary>
    /// 判断是否为拖拽模式
    /// </summary>
    /// <param name="movePos">拖拽坐标</param>
    protected bool IsDragAble(Vector2 movePos)
    {
        // True when the movement is over 20 degrees from horizontal: (10,5) gives 0.5, which is
        // above tan 20 ≈ 0.364.
        return Mathf.Abs(movePos.y) / Mathf.Abs(movePos.x) > Mathf.Tan(20.0f * Mathf.Deg2Rad);
    }
    #endregion
}
