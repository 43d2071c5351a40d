using UnityEngine;
using DG.Tweening;

/// <summary>
/// A scale bounce: up to maxScale, back, up to reboundScale, back, each step taking stepTime
/// seconds, all relative to the target's scale at the start.
/// </summary>
public static class UIBounceAnimaition
{
    public static void Bounce(Transform target, float maxScale, float reboundScale, float stepTime)
    {
        Vector3 scale = target.localScale;
        target.DOScale(scale * maxScale, stepTime).OnComplete(() =>
            target.DOScale(scale, stepTime).OnComplete(() =>
                target.DOScale(scale * reboundScale, stepTime).OnComplete(() =>
                    target.DOScale(scale, stepTime))));
    }
}
