/*
 * Tutorial trigger for a failed building placement: Init hooks Shoot onto ExploreDragPropBtn's
 * static put-fail event, and Cancel unhooks it.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExplorePutBuildingFailEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreDragPropBtn._putFailEvent += Shoot;
    }
    public override void Cancel()
    {
        ExploreDragPropBtn._putFailEvent -= Shoot;
    }
}
