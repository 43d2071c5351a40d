// Stand-in for DOTween's ShortcutExtensions on Transform: DOMove, DOMoveY, DOLocalMove, DOLocalMoveX,
// DOLocalMoveY, DOScale and DORotate. A single-axis tween sets only its axis, leaving the others as
// they are each frame.
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// <summary>
        /// Unlike DOTween's DOMove, DOLocalMove and their single-axis forms, which take an optional
        /// snapping argument, these methods take none.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.position, e => target.position = start + (endValue - start) * e);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.position.y, e =>
            {
                Vector3 p = target.position;
                p.y = start + (endValue - start) * e;
                target.position = p;
            });
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localPosition, e => target.localPosition = start + (endValue - start) * e);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.localPosition.x, e =>
            {
                Vector3 p = target.localPosition;
                p.x = start + (endValue - start) * e;
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = 0f;
            return new Tweener(target, duration, () => start = target.localPosition.y, e =>
            {
                Vector3 p = target.localPosition;
                p.y = start + (endValue - start) * e;
                target.localPosition = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = Vector3.zero;
            return new Tweener(target, duration, () => start = target.localScale, e => target.localScale = start + (endValue - start) * e);
        }

        // RotateMode.Fast: the end angles are brought under 360 and each axis takes its shorter way
        // round from the start's euler angles.
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = Vector3.zero;
            Vector3 change = Vector3.zero;
            return new Tweener(target, duration, () =>
            {
                start = target.rotation.eulerAngles;
                Vector3 end = new Vector3(endValue.x > 360 ? endValue.x % 360 : endValue.x, endValue.y > 360 ? endValue.y % 360 : endValue.y, endValue.z > 360 ? endValue.z % 360 : endValue.z);
                change = new Vector3(Shortest(end.x - start.x), Shortest(end.y - start.y), Shortest(end.z - start.z));
            }, e => target.rotation = Quaternion.Euler(start + change * e));
        }

        private static float Shortest(float change)
        {
            float abs = change > 0 ? change : -change;
            if (abs > 180)
            {
                return change > 0 ? -(360 - abs) : 360 - abs;
            }
            return change;
        }
    }
}
