// Stand-in for DOTween's Sequence: tweens and callbacks placed on one timeline (Append after the
// end, Join with the last appended, AppendInterval, AppendCallback), played as one tween whose ease
// (Linear by default) bends the timeline.
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
        }

        private readonly List<Item> _items = new List<Item>();
        private float _duration;
        private float _lastStart;

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenManager.Add(this);
        }

        internal override float Duration
        {
            get { return _duration; }
        }

        public Sequence Append(Tween t)
        {
            _lastStart = _duration;
            return Insert(_duration, t);
        }

        public Sequence Join(Tween t)
        {
            return Insert(_lastStart, t);
        }

        private Sequence Insert(float atPosition, Tween t)
        {
            t.sequenceParent = this;
            _items.Add(new Item { start = atPosition, tween = t });
            _duration = System.Math.Max(_duration, atPosition + t.delay + t.Duration);
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _items.Add(new Item { start = _duration, callback = callback });
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Evaluate(float position)
        {
            float time = EaseValue(easeType, position, _duration) * _duration;
            foreach (Item item in _items.ToArray())
            {
                if (time < item.start)
                {
                    continue;
                }
                if (item.tween != null)
                {
                    if (item.tween.active)
                    {
                        item.tween.Goto(time - item.start);
                    }
                }
                else if (item.callback != null)
                {
                    TweenCallback callback = item.callback;
                    item.callback = null;
                    callback();
                }
            }
        }

        internal override void DoKill()
        {
            base.DoKill();
            foreach (Item item in _items)
            {
                item.tween?.DoKill();
            }
        }
    }
}
