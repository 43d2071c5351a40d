using System;
using UnityEngine;
using Miroza.UI;

/// <summary>
/// A popup offering a reward: its receive button hands the caller a callback that closes the
/// popup once the reward has been dealt with.
/// </summary>
public class ReceiveRewardNode : Node
{
    public enum RewardType
    {
        ExploreGift
    }

    private Action<Action> _onReceive;

    public static void CreateReceiveRewardNode(Page parent, Action<Action> onReceive, RewardType type)
    {
        Node.AddAndOpen<ReceiveRewardNode>(parent, false, onReceive, type);
    }

    public override void Init(params object[] args)
    {
        base.Init(args);
        _onReceive = (Action<Action>)args[0];
        // Only the picture of this reward's type is shown.
        GearUIUtils.ShowOneChild(transform.Find("Reward"), (int)(RewardType)args[1]);
        UIUtils.RegisterButton("BtnReceive", () =>
        {
            _onReceive(() => Close(true));
        }, transform);
    }
}
