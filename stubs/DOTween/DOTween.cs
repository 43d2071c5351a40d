// Stand-in for DOTween's DOTween static class and its update loop: every tween advances by Time.deltaTime on the frame loop (after Update, before LateUpdate), and is
// killed when complete or when its target is destroyed.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        internal static Ease defaultEaseType = Ease.OutQuad;
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();

        static TweenManager()
        {
            Player.AfterUpdate += Update;
        }

        internal static void Add(Tween t)
        {
            s_tweens.Add(t);
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (!t.active)
                {
                    continue;
                }
                if (t.TargetDestroyed)
                {
                    t.DoKill();
                    continue;
                }
                t.Goto(t.elapsed + dt);
                if (t.isComplete)
                {
                    t.DoKill();
                }
            }
            s_tweens.RemoveAll(t => !t.active);
        }
    }
}
