// Stand-in for DOTween's TweenSettingsExtensions and TweenExtensions: SetEase, OnComplete and Kill.
namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.easeType = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>
        /// Takes no complete argument, unlike DOTween's Kill(bool complete = false).
        /// </summary>
        public static void Kill(this Tween t)
        {
            if (!t.active)
            {
                return;
            }
            t.DoKill();
        }
    }
}
