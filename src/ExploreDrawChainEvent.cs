/*
 * Tutorial trigger for a successful chain draw: Init subscribes Shoot to the explore operate
 * node's success event, and Cancel removes it again.
 */
using System;
using UnityEngine;
using Miroza.Tutorial;
public class ExploreDrawChainEvent : TutorialEvent {
    public override void Init(TutorialManager manager, Action<TutorialEvent> shootEvent) {
        base.Init(manager, shootEvent);
        ExplorePage.Instance._exploreOperateNode._drawChainSucceed += Shoot;
    }
    public override void Cancel()
    {
        ExplorePage.Instance._exploreOperateNode._drawChainSucceed -= Shoot;
    }
}
