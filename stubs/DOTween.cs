// Stand-in for the DOTween package: tweens that advance with the game time of each frame. A tween on a
// transform stops when its object is destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Only three eases are offered here, while DOTween's own Ease enum has many more, such as
    /// Linear and InOutSine.
    /// </summary>
    public enum Ease
    {
        OutQuad,
        OutBack,
        InBack
    }

    public class Tweener
    {
        internal Transform target;
        internal float duration;
        internal Action begin;
        internal Action<float> apply;
        private float delay, elapsed;
        private bool started;
        private Ease ease = Ease.OutQuad;
        private Action onUpdate, onComplete;

        public Tweener SetEase(Ease e)
        {
            ease = e;
            return this;
        }

        public Tweener SetDelay(float d)
        {
            delay = d;
            return this;
        }

        public Tweener OnUpdate(Action action)
        {
            onUpdate = action;
            return this;
        }

        public Tweener OnComplete(Action action)
        {
            onComplete = action;
            return this;
        }

        private float Evaluate(float t)
        {
            const float c1 = 1.70158f, c3 = c1 + 1f;
            switch (ease)
            {
                case Ease.OutBack:
                    return 1f + c3 * (t - 1f) * (t - 1f) * (t - 1f) + c1 * (t - 1f) * (t - 1f);
                case Ease.InBack:
                    return c3 * t * t * t - c1 * t * t;
                default:
                    return 1f - (1f - t) * (1f - t);
            }
        }

        /// <summary>
        /// False once the tween has ended.
        /// </summary>
        internal bool Step(float dt)
        {
            if (target != null && target.gameObject.destroyed)
            {
                return false;
            }
            elapsed += dt;
            if (elapsed < delay)
            {
                return true;
            }
            if (!started)
            {
                started = true;
                begin?.Invoke();
            }
            float t = duration <= 0f ? 1f : Math.Min(1f, (elapsed - delay) / duration);
            apply(t < 1f ? Evaluate(t) : 1f);
            onUpdate?.Invoke();
            if (t < 1f)
            {
                return true;
            }
            onComplete?.Invoke();
            return false;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener tween)
        {
            tweens.Add(tween);
            return tween;
        }

        public static Tweener To(Func<int> getter, Action<int> setter, int endValue, float duration)
        {
            int from = 0;
            return Add(new Tweener { duration = duration, begin = () => from = getter(), apply = t => setter((int)Math.Round(from + (endValue - from) * t)) });
        }

        internal static void Step(float dt)
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (!tween.Step(dt))
                {
                    tweens.Remove(tween);
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform transform, float endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return DOTween.Add(new Tweener
            {
                target = transform,
                duration = duration,
                begin = () => from = transform.localScale,
                apply = t => transform.localScale = from + (Vector3.one * endValue - from) * t
            });
        }

        public static Tweener DOMoveY(this Transform transform, float endValue, float duration)
        {
            float from = 0f;
            return DOTween.Add(new Tweener
            {
                target = transform,
                duration = duration,
                begin = () => from = transform.position.y,
                apply = t => transform.position = new Vector3(transform.position.x, from + (endValue - from) * t, transform.position.z)
            });
        }
    }
}
