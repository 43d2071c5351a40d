/*
 * General UI helpers, plus a component that detects short taps landing outside the UI and forwards
 * them to a static, shared custom click Action. A press starts a tap candidate only when IsClickUI
 * finds no UI under the pointer. Moving or holding too long cancels the candidate, and release
 * fires the Action.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using Miroza.UI;

/// <summary>
/// UI相关的工具类
/// </summary>
public class GearUIUtils : MonoBehaviour
{
	#region 属性
	/// <summary>
    /// 用户自定义的次级点击事件
    /// </summary>
    private static System.Action _customClickAction;

	/// <summary>
    /// 点击时间
    /// </summary>
    private float _clkTime;

	/// <summary>
    /// 标记点击开启
    /// </summary>
    private bool _clk;

    /// <summary>
    /// 最大点击持续时间（秒）
    /// </summary>
    private float _clkTimer = 0.2f;
	#endregion


	#region 公有方法
	/// <summary>
	/// 销毁所有子节点
	/// </summary>
	public static void DestroyChildren(Transform parent)
    {
		// Walks backwards because DestroyImmediate removes the child at once, which shifts the
		// indices of later children.
		for (int i = parent.childCount - 1; i >= 0; i--)
        {
		    GameObject.DestroyImmediate(parent.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// 激活一个子节点
	/// </summary>
	public static void ShowOneChild(Transform parent, int index)
    {
		for (int i = 0; i < parent.childCount; i++)
        {
			// An index outside the child range hides every child.
			parent.GetChild(i).gameObject.SetActive(i == index);
		}
	}

	/// <summary>
	/// 判断是否点击了UI.
	/// </summary>
	public static bool IsClickUI()
    {
		bool isClickUI = false;

		if (EventSystem.current != null)
        {
			// On the press frame, the pointer counts as over UI when a UI object is selected or
			// when a graphic is hit at the touch point on the page canvas or, failing that, the
			// general canvas. While held only the selection is checked, and otherwise the result
			// is false.
			if (InputUtils.OnPressed(0))
            {
				isClickUI = EventSystem.current.currentSelectedGameObject != null;

				if (!isClickUI)
                {
					PointerEventData ped = new PointerEventData(EventSystem.current);
					ped.position = InputUtils.GetTouchPosition(0);

					Canvas canvas = PageManager.Instance.GetComponent<Canvas>();
					GraphicRaycaster gr = canvas.gameObject.GetComponent<GraphicRaycaster>();
					List<RaycastResult> list = new List<RaycastResult>();
					gr.Raycast(ped, list);

					isClickUI = list.Count > 0;

					if (!isClickUI)
                    {
						//自身系统的通用canvas
						canvas = GeneralUIManager.GetCanvas();
						gr = canvas.gameObject.GetComponent<GraphicRaycaster>();
						list = new List<RaycastResult>();
						gr.Raycast(ped, list);

						isClickUI = list.Count > 0;
					}
				}
			}
            else if (InputUtils.OnHeld(0))
            {
				isClickUI = EventSystem.current.currentSelectedGameObject != null;
			}
		}
		
		return isClickUI;
	}

	/// <summary>
	/// 通过锚点来获取RECTtransform的中心点
	/// </summary>
	public static Vector2 GetCenterPosInWorldFromRectTf(RectTransform rtf, float uiProportion)
    {
		// rtf.position is the pivot, so subtracting the pivot share of the size gives the
		// lower-left corner and adding half the size gives the centre, all scaled by uiProportion.
		// Width 100, height 50, pivot (0,0), scale 1 and position (10,10) give (60,35).
		Vector2 pos = (Vector2)rtf.position - new Vector2(rtf.rect.width * rtf.pivot.x, rtf.rect.height * rtf.pivot.y) * uiProportion;
		return pos + new Vector2(rtf.rect.width * 0.5f, rtf.rect.height * 0.5f) * uiProportion;
	}

	/// <summary>
    /// 设置该节点下的所有子节点集合是否激活
    /// </summary>
	public static void SetAllChildrenActive(Transform trans, bool active)
    {
		for (int i = 0; i < trans.childCount; i++)
        {
			trans.GetChild(i).gameObject.SetActive(active);
		}
	}

	/// <summary>
    /// 注册自定义点击事件
    /// </summary>
    public static void RegisterCustomClickAction(System.Action action)
    {
        _customClickAction += action;
    }

	/// <summary>
    /// 清除自定义点击事件
    /// </summary>
    public static void ClearCustomClickAction()
    {
        _customClickAction = null;
    }

	/// <summary>
    /// 取消自定义点击事件的注册
    /// </summary>
    public static void UnRegisterCustomClickAction(System.Action action)
    {
        _customClickAction -= action;
    }
	#endregion

	#region 私有方法
	/// <summary>
	/// 驱动自定义点击事件
	/// </summary>
    void Update()
    {
		if (InputUtils.OnPressed(0))
        {
			_clkTime = 0;
			_clk = !IsClickUI();
		}
        else if (InputUtils.OnHeld(0) && _clk)
        {
			// A move of more than one unit in a frame (squared length above 1) ends the tap
			// candidate.
			if (InputUtils.GetTouchDeltaPosition(0).sqrMagnitude > 1.0f)
            {
				_clk = false;
				return;
			}

			_clkTime += Time.deltaTime;
			if (_clkTime > _clkTimer)
            {
				_clk = false;
			}
		}
        else if (InputUtils.OnReleased(0) && _clk)
        {
			if (_customClickAction != null)
            {
				_customClickAction();
			}
		}
	}
	#endregion

}
