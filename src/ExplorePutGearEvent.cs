/*
 * Tutorial trigger for placing a gear: Init hooks Shoot onto ExploreDragGearBtn's static put
 * event, and Cancel unhooks it.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExplorePutGearEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExploreDragGearBtn._putEvent += Shoot;
    }
    public override void Cancel()
    {
        ExploreDragGearBtn._putEvent -= Shoot;
    }
}
