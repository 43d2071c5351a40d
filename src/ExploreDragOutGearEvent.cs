/*
 * Does the same job as the prop step, but for gears. Init hooks Shoot onto the static
 * ExploreDragGearBtn._dragOutEvent, resolves the node type from _nodeName, and asks
 * TutorialUIManager for a moving focus pointer from _targetPath toward _endTargetPath under that
 * node. Cancel removes the hook and hides the pointer.
 */
using System;
using Miroza.Tutorial;
using UnityEngine;
using Miroza.UI;


/// <summary>
/// Drag Gear Out Event
/// </summary>
public class ExploreDragOutGearEvent : TutorialEvent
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
        // If Type.GetType cannot resolve _nodeName, t is null.
        Type t = Type.GetType(_nodeName);

        if (null != PageManager.Instance.CurrentPage)
        {
            // The hook is added before the node lookup, so a missing node or target only loses the
            // pointer, not the step's trigger.
            ExploreDragGearBtn._dragOutEvent += Shoot;

            Node node = PageManager.Instance.CurrentPage.GetNode(t);

            if (null != node)
            {
                RectTransform target = node.transform.Find(_targetPath) as RectTransform;
                RectTransform endTarget = node.transform.Find(_endTargetPath) as RectTransform;
                // Unity's bool conversion is false for a missing or destroyed RectTransform, which
                // leads to the warning branch.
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
        ExploreDragGearBtn._dragOutEvent -= Shoot;

        if (_enablePointer)
        {
            // The pointer is hidden only under the same _enablePointer flag that allowed Init to
            // show it.
            TutorialUIManager.Instance.HideFocusPointer();
        }

    }
}
