/*
 * A UI node whose setup only runs the base Node initialization.
 */
using UnityEngine;

public class MaskNode : Miroza.UI.Node
{
    public override void Init(params object[] args)
    {
        base.Init(args);
    }
}
