using UnityEngine;

/// <summary>
/// Marks the mascot (提宝) prefab, so the module camera can find the mascot in the scene.
/// </summary>
public class ModuleTipBallAnimator : MonoBehaviour
{
}
