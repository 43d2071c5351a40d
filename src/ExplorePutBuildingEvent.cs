/*
 * Tutorial trigger for placing a building: Init hooks Shoot onto ExploreDragPropBtn's static put
 * event, and Cancel unhooks it.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExplorePutBuildingEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreDragPropBtn._putEvent += Shoot;
    }
    public override void Cancel()
    {
        ExploreDragPropBtn._putEvent -= Shoot;
    }
}
