/*
 * Runs a hold-to-rotate button, only in the Free level: while pressed, gear auto-rotation plays
 * (reversed when _isReverse is set) and the tip-ball animations are frozen.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Miroza.UI;

public class GearHeldRotBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    //是否反向
    public bool _isReverse = false;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (PlaySelectLevelNode.CurrentLevel.Equals(Level.Free))
        {
            foreach (var item in GameObject.FindObjectsOfType<PlayTipBallMove>()) item.SetAnimSpeed(0);

            GearHelpManager.Instance.GearOperateBase.PlayAutoRot(false, true, _isReverse, false);

            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetGoalAlpha();

            List<int> motorList = GearHelpManager.Instance.GearDataBase.GetAllMotor();
            // With no motors in the gear data, the playing sound effect is stopped.
            if (motorList.Count.Equals(0))
            {
                AudioManager.Instance.StopSfx();
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (PlaySelectLevelNode.CurrentLevel.Equals(Level.Free))
        {
            // Release undoes the press: the tip-ball animations resume, the balls return to their
            // start, and the goal material is restored.
            foreach (var item in GameObject.FindObjectsOfType<PlayTipBallMove>()) item.SetAnimSpeed(1);

            GearHelpManager.Instance.GearOperateBase.PlayAutoRot(false, true, false, false);
            GearHelpManager.Instance.GearOperateBase.PauseAutoRot(false);

            PlayTipBallMove.Reset5Orgin();

            PageManager.Instance.CurrentPage.GetNode<PlayOperateNode>().SetGoalNormalMaterial();
        }
    }
}
