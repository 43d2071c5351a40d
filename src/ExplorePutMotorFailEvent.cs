/*
 * Tutorial trigger for a failed motor placement: Init hooks Shoot onto the ExploreDragMotorBtn
 * instance's put-fail event, and Cancel unhooks it.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExplorePutMotorFailEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreDragMotorBtn.Instance._putFailEvent += Shoot;
    }
    public override void Cancel()
    {
        ExploreDragMotorBtn.Instance._putFailEvent -= Shoot;
    }
}
