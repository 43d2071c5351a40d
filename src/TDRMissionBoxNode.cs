/*
 * A UI node whose setup only runs the base Node initialization.
 */
using UnityEngine;
using UnityEngine.UI;

public class TDRMissionBoxNode : Miroza.UI.Node
{
    

    public override void Init(params object[] args)
    {
        base.Init(args);

        return;
    }

    
}
