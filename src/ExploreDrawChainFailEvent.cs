/*
 * Tutorial trigger for a failed chain draw: Init subscribes Shoot to the explore operate node's
 * failure event, and Cancel removes it again.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExploreDrawChainFailEvent : TutorialEvent
{
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent)
    {
        base.Init(manager, shootEvent);
        ExplorePage.Instance._exploreOperateNode._drawChainFail += Shoot;
    }
    public override void Cancel()
    {
        ExplorePage.Instance._exploreOperateNode._drawChainFail -= Shoot;
    }
}
