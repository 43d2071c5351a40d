/*
 * Keeps one current gear-operation state and, each frame, runs the callbacks registered for that
 * state and then the callbacks registered under All. Callers add and remove Actions per state
 * through the lazily created singleton. Changing the state only switches which list the next
 * Update invokes; nothing is called at the moment of the change.
 */
using UnityEngine;
using System;

/// <summary>
/// 齿轮操作模式管理类
/// 功能：统筹管理齿轮操作模式的变更，统一齿轮操作管理
/// </summary>
public class GearOperateStateController : MonoBehaviour
{
 
	#region 属性
	/// <summary>
	/// 当前操作模式
	/// </summary>
    private static GearOperateState _currentState;

    /// <summary>
    /// 普通模式事件
    /// </summary>
	private Action _defaultStateAction;

    /// <summary>
    /// 操作齿轮模式事件
    /// </summary>
	private Action _operateGearAction;

    /// <summary>
    /// 画连接线模式事件
    /// </summary>
	private Action _drawChainAction;

    /// <summary>
    /// 转换时间事件
    /// </summary>
	private Action _changingAction;

    /// <summary>
    /// 所有模式事件
    /// </summary>
	private Action _allAction;

    /// <summary>
    /// 公式显示事件
    /// </summary>
	private Action _showFormula;

    /// <summary>
    /// The state is static but the callback lists belong to the instance. After the controller is
    /// destroyed, a newly created one starts with no callbacks yet keeps the previous state.
    /// </summary>
    private static GearOperateStateController _instance;

    public static GearOperateStateController Instance
    {
        get {
            // On first access, or after OnDestroy cleared the field, this builds a new GameObject
            // carrying the controller, so the getter does not return null.
            if (null == _instance)
            {
                GameObject gearStateGo = new GameObject("GearOperateStateController");
                _instance = gearStateGo.AddComponent<GearOperateStateController>();
            }
            return _instance;
        }
    }
    #endregion

    #region 公有方法
    /// <summary>
    /// 销毁脚本
    /// </summary>
    void OnDestroy()
    {
        _instance = null;
    }

    /// <summary>
    /// 判断是否为当前处于某模式
    /// </summary>
    public static bool IsCurrentState(GearOperateState state)
    {
        return _currentState == state;
    }

    /// <summary>
    /// 设置齿轮模式操作状态
    /// </summary>
    public void SetGearOperateState(GearOperateState state)
	{
		if (!state.Equals(_currentState))
        {
			_currentState = state;
		}
		
	}

    /// <summary>
    /// 注册模式变更事件
    /// </summary>
    public void RegisterStateAction(GearOperateState state, Action action)
    {
        // Delegates combine, so registering the same Action twice makes it run twice per frame.
        // Values outside the listed states are ignored.
        switch (state)
        {
            case GearOperateState.Default:
                _defaultStateAction += action;
                break;
            case GearOperateState.Changing:
                _changingAction += action;
                break;
            case GearOperateState.OperateGear:
                _operateGearAction += action;
                break;
            case GearOperateState.DrawChain:
                _drawChainAction += action;
                break;
            case GearOperateState.ShowFormula:
                _showFormula += action;
                break;
            case GearOperateState.All:
                _allAction += action;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// 取消模式变更事件的注册
    /// </summary>
    public void UnRegisterStateAction(GearOperateState state, Action action)
    {
        // Removes one registration of the Action from that state's list; removing an Action that
        // was never added leaves the list unchanged.
        switch (state)
        {
            case GearOperateState.Default:
                _defaultStateAction -= action;
                break;
            case GearOperateState.Changing:
                _changingAction -= action;
                break;
            case GearOperateState.OperateGear:
                _operateGearAction -= action;
                break;
            case GearOperateState.DrawChain:
                _drawChainAction -= action;
                break;
            case GearOperateState.ShowFormula:
                _showFormula -= action;
                break;
            case GearOperateState.All:
                _allAction -= action;
                break;
            default:
                break;
        }
    }

    #endregion

    #region 私有方法
    /// <summary>
    /// 齿轮操作模式
    /// </summary>
    public enum GearOperateState
    {
        /// <summary>
        /// Default is the first value, so the static state starts as Default before anything sets
        /// it.
        /// </summary>
        Default,
        Changing,
        OperateGear,
        DrawChain,
        ShowFormula,
        All
    }

    void Update()
    {
        // If the current state is All, none of these cases match and only the All list below runs.
        switch (_currentState)
        {
            case GearOperateState.Default:
                InvokeAction(_defaultStateAction);
                break;
            case GearOperateState.Changing:
                InvokeAction(_changingAction);
                break;
            case GearOperateState.OperateGear:
                InvokeAction(_operateGearAction);
                break;
            case GearOperateState.DrawChain:
                InvokeAction(_drawChainAction);
                break;
            case GearOperateState.ShowFormula:
                InvokeAction(_showFormula);
                break;
            default:
                break;
        }

        // This runs every frame whatever the state, after the state-specific list, which is why
        // the UI follow scripts register here.
        InvokeAction(_allAction);
    }

    /// <summary>
    /// 调用Action
    /// </summary>
    void InvokeAction(System.Action action)
    {
        // A delegate with every handler removed is null, so this check keeps an empty list from
        // throwing.
        if (null != action)
        {
            action();
        } 
    }


    #endregion


}   //class GearOperateStateController
