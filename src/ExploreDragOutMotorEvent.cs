/*
 * A tutorial step for dragging a motor out. Unlike the prop and gear steps, it subscribes through
 * the ExploreDragMotorBtn.Instance object rather than a static event. Init registers Shoot and,
 * when the named node and target child are found, shows a focus pointer from the target toward the
 * end target. Cancel unsubscribes through the same instance and hides the pointer.
 */
using System;
using Miroza.Tutorial;
using UnityEngine;
using Miroza.UI;


/// <summary>
/// Drag Motor Out Event
/// </summary>
public class ExploreDragOutMotorEvent : TutorialEvent
{
    [Json("move", "", "指针移动")]
    public bool _isMove;
    [Json("range", "move", "移动幅度(单位:像素)")]
    public float _moveRange;
    [Json("node", "", "节点名(类名)")]
    public string _nodeName = string.Empty;
    [Json("trgt", "", "对象路径(相对节点)")]
    public string _targetPath = string.Empty;
    [Json("etrgt", "", "移动结束对象路径(相对节点)")]
    public string _endTargetPath = string.Empty;
    [Json("ptr", "", "显示指针")]
    public bool _enablePointer = true;
    [Json("agl", "ptr", "指针角度")]
    public float _pointerAngle = 180;

    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        Type t = Type.GetType(_nodeName);

        if (null != PageManager.Instance.CurrentPage)
        {
            // ExploreDragMotorBtn.Instance must exist whenever a current page exists, because it
            // is dereferenced with no null check.
            ExploreDragMotorBtn.Instance._dragOutEvent += Shoot;

            Node node = PageManager.Instance.CurrentPage.GetNode(t);

            if (null != node)
            {
                RectTransform target = node.transform.Find(_targetPath) as RectTransform;
                // _endTargetPath may name nothing, in which case endTarget is null and is passed
                // on as is.
                RectTransform endTarget = node.transform.Find(_endTargetPath) as RectTransform;
                if (target)
                {
                    if (_enablePointer)
                    {
                        TutorialUIManager.Instance.ShowFocusPointerMoveToPoint(target, node.RootCanvas, _pointerAngle, endTarget, _isMove);
                    }
                }
                else
                {
                    LogManager.LogWarning("Warning! No button found in node: " + _nodeName + ": " + _targetPath);
                }
            }
        }
    }

    public override void Cancel()
    {
        // Cancel dereferences Instance too, so the motor button instance must still be alive when
        // the step is cancelled.
        ExploreDragMotorBtn.Instance._dragOutEvent -= Shoot;

        if (_enablePointer)
        {
            TutorialUIManager.Instance.HideFocusPointer();
        }

    }
}
