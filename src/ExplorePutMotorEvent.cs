/*
 * Tutorial trigger for placing a motor: Init hooks Shoot onto the ExploreDragMotorBtn instance's
 * put event, and Cancel unhooks it again.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExplorePutMotorEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreDragMotorBtn.Instance._putEvent += Shoot;
    }
    public override void Cancel()
    {
        ExploreDragMotorBtn.Instance._putEvent -= Shoot;
    }
}
