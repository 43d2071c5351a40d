using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Miroza.UI;
using UnityEngine;

/// <summary>
/// 模块相机动画：进入动画、额外动画和聚焦提宝
/// </summary>
public class ModuleCameraAnimation : MonoBehaviour
{
    public enum CameraState
    {
        /// <summary>
        /// 总览，可拖动旋转
        /// </summary>
        Overall,
        /// <summary>
        /// 聚焦在提宝上
        /// </summary>
        FocusingTipBall,
    }

    private static ModuleCameraAnimation _instance;
    public static ModuleCameraAnimation Instance { get { return _instance; } }

    /// <summary>
    /// 相机开始委托
    /// </summary>
    public static Action m_StartCameraCallback;

    /// <summary>
    /// 进入动画结束委托
    /// </summary>
    public static Action m_EndEnterAnimationCallback;

    public static CameraState cameraState;

    /// <summary>
    /// 当前点击的棋格
    /// </summary>
    [HideInInspector]
    public StepPointConfigItem CurrentClickItem;

    /// <summary>
    /// 是否允许触摸
    /// </summary>
    [HideInInspector]
    public bool isEnableTouch = true;

    [Header("聚焦和恢复的时间")]
    public float m_FocusTime = 0.5f;

    /// <summary>
    /// Holds the camera's overall pose, which ModuleCameraRotate keeps up to date.
    /// </summary>
    private Transform CameraOverallTransform;

    /// <summary>
    /// 按下的位置：松开时离它不到TapDistance像素才算点击，否则是拖动旋转
    /// </summary>
    private Vector2 _pressPosition;
    private const float TapDistance = 10f;

    private void Awake()
    {
        _instance = this;
    }

    private void OnDestroy()
    {
        _instance = null;
    }

    private void Start()
    {
        cameraState = CameraState.Overall;
        CameraOverallTransform = GameObject.Find("CameraOverallTransform").transform;
        if (m_StartCameraCallback != null)
        {
            m_StartCameraCallback();
        }
        // Only the first visit of the application plays the enter animation.
        if (!ModuleInfo.isOpenedApplication)
        {
            StartCoroutine(EnterAnimation());
        }
    }

    /// <summary>
    /// Takes taps on the board's squares in the overall view while touch is enabled.
    /// </summary>
    private void Update()
    {
        if (!isEnableTouch || cameraState != CameraState.Overall || PageManager.Instance.CurrentPage != ModulePage.Instance)
        {
            return;
        }
        if (InputUtils.OnPressed())
        {
            _pressPosition = InputUtils.GetTouchPosition();
        }
        if (InputUtils.OnReleased() && Vector2.Distance(InputUtils.GetTouchPosition(), _pressPosition) < TapDistance)
        {
            ClickStep(InputUtils.GetTouchPosition());
        }
    }

    /// <summary>
    /// A passed or finished square under the tap shakes, then runs again by its state.
    /// </summary>
    private void ClickStep(Vector2 position)
    {
        RaycastHit hit;
        if (!Physics.Raycast(Camera.main.ScreenPointToRay(position), out hit, Camera.main.farClipPlane, 1 << LayerMask.NameToLayer("Default")))
        {
            return;
        }
        foreach (KeyValuePair<int, Transform> pair in ModuleController.Instance.GetStepTrans)
        {
            // A square's own transform, or its body (Start) or TipballPosition (Explore) child.
            if (pair.Value == hit.transform.parent || pair.Value.parent == hit.transform.parent)
            {
                StepPointConfigItem item = StepPointConfig.Instance.Get(pair.Key);
                StepPointState state = ModuleLocalData.Instance.GetStepPointState(item.id);
                if (state == StepPointState.Unpass)
                {
                    return;
                }
                CurrentClickItem = item;
                ModuleController.Instance.ClickStepShock(pair.Value, () =>
                {
                    if (state == StepPointState.Finish)
                    {
                        ModuleController.Instance.ClickFinishStep(item);
                    }
                    else
                    {
                        ModuleController.Instance.ClickPassStep(item);
                    }
                });
                return;
            }
        }
    }

    private IEnumerator EnterAnimation()
    {
        Animator animator = ModuleDataBase.Instance.Camera;
        animator.SetTrigger("enter");
        yield return new WaitForSeconds(animator.GetCurrentAnimatorStateInfo(0).length);
        ModuleController.Instance.CameraAnimatorEnd();
        EndEnterAnimation();
    }

    public void EndEnterAnimation()
    {
        ModuleInfo.isOpenedApplication = true;
        if (m_EndEnterAnimationCallback != null)
        {
            m_EndEnterAnimationCallback();
        }
    }

    public void PlayExtraAnimation()
    {
        ModuleDataBase.Instance.Camera.SetTrigger("extra");
    }

    public void EndExtraAnimation()
    {
        ModuleDataBase.Instance.Camera.SetTrigger("endExtra");
    }

    public void LoadUI()
    {
        ModulePage.Instance.gameObject.SetActive(true);
    }

    public void HideUI()
    {
        ModulePage.Instance.gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves the camera to the mascot's CameraPoint, then calls back.
    /// </summary>
    public void FocusTipBall(Action callback)
    {
        cameraState = CameraState.FocusingTipBall;
        Transform point = ModuleController.Instance.FocusTipBallCameraPoint;
        Camera.main.transform.DOMove(point.position, m_FocusTime);
        Camera.main.transform.DORotate(point.eulerAngles, m_FocusTime).OnComplete(() =>
        {
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// Moves the camera back to the overall pose; dragging works again once it is there.
    /// </summary>
    public void UnFocusTipBall()
    {
        Camera.main.transform.DOMove(CameraOverallTransform.position, m_FocusTime);
        Camera.main.transform.DORotate(CameraOverallTransform.eulerAngles, m_FocusTime).OnComplete(() =>
        {
            cameraState = CameraState.Overall;
        });
    }
}
