// Stand-in for DOTween's (DG.Tweening) Tween, Tweener, TweenCallback, Ease and RotateMode: a tween
// starts on its first frame (reading its start value then), moves its target by the eased fraction
// of its time and runs OnComplete at the end. It stops when its target is destroyed.
namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist in this stub, while DOTween's Ease has many more, such as InSine or
    /// OutElastic.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        OutBounce,
    }

    /// <summary>
    /// Only Fast exists in this stub, while DOTween's RotateMode also has FastBeyond360,
    /// WorldAxisAdd and LocalAxisAdd.
    /// </summary>
    public enum RotateMode
    {
        Fast,
    }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal Ease easeType;
        internal float delay;
        internal TweenCallback onComplete;
        internal bool active = true;
        internal bool isComplete;
        internal bool startupDone;
        internal float elapsed;

        internal abstract float Duration { get; }

        internal abstract void Startup();

        internal abstract void Evaluate(float position);

        internal bool TargetDestroyed
        {
            get { return !ReferenceEquals(target, null) && target == null; }
        }

        // Moves the tween to the given time from its start (its delay included).
        internal void Goto(float time)
        {
            elapsed = time;
            if (time < delay || isComplete)
            {
                return;
            }
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            float position = System.Math.Min(time - delay, Duration);
            Evaluate(position);
            if (position >= Duration)
            {
                isComplete = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void DoKill()
        {
            active = false;
        }

        // DOTween's ease equations: the eased fraction at time of duration.
        internal static float EaseValue(Ease ease, float time, float duration)
        {
            if (duration <= 0f)
            {
                return 1f;
            }
            time /= duration;
            switch (ease)
            {
                case Ease.Linear:
                    return time;
                case Ease.OutBounce:
                    if (time < 1 / 2.75f)
                    {
                        return 7.5625f * time * time;
                    }
                    if (time < 2 / 2.75f)
                    {
                        return 7.5625f * (time -= 1.5f / 2.75f) * time + 0.75f;
                    }
                    if (time < 2.5f / 2.75f)
                    {
                        return 7.5625f * (time -= 2.25f / 2.75f) * time + 0.9375f;
                    }
                    return 7.5625f * (time -= 2.625f / 2.75f) * time + 0.984375f;
                default:
                    return -time * (time - 2);
            }
        }
    }

    public sealed class Tweener : Tween
    {
        private readonly float _duration;
        private readonly System.Action _startup;
        private readonly System.Action<float> _apply;

        internal Tweener(UnityEngine.Object target, float duration, System.Action startup, System.Action<float> apply)
        {
            this.target = target;
            easeType = DOTween.defaultEaseType;
            _duration = duration;
            _startup = startup;
            _apply = apply;
            TweenManager.Add(this);
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        internal override void Startup()
        {
            if (!TargetDestroyed)
            {
                _startup();
            }
        }

        internal override void Evaluate(float position)
        {
            if (!TargetDestroyed)
            {
                _apply(EaseValue(easeType, position, _duration));
            }
        }
    }
}
