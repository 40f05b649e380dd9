// Stand-in for DOTween (DG.Tweening): tweens and sequences that really advance with the engine's frames and
// call their onComplete. Every ease runs linear here.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only Linear exists in this stub, where DOTween defines many ease types.
    /// </summary>
    public enum Ease { Linear }

    public abstract class Tween
    {
        public TweenCallback onComplete;
        internal float duration, elapsed;
        internal bool completed;

        internal virtual float Duration => duration;

        /// <summary>Moves the tween to a position in its own time, from 0 to its duration.</summary>
        internal abstract void Goto(float position);

        internal void Finish()
        {
            if (completed) return;
            completed = true;
            DOTween.Running.Remove(this);
            onComplete?.Invoke();
        }
    }

    public class Tweener : Tween
    {
        private readonly Action _start;
        private readonly Action<float> _apply;
        private bool _started;

        internal Tweener(float duration, Action start, Action<float> apply)
        {
            this.duration = duration;
            _start = start;
            _apply = apply;
            DOTween.Running.Add(this);
        }

        internal override void Goto(float position)
        {
            if (!_started) { _started = true; _start(); }
            _apply(duration <= 0 ? 1 : Mathf.Clamp(position / duration, 0, 1));
        }
    }

    public class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private readonly List<(float at, TweenCallback callback)> _callbacks = new List<(float, TweenCallback)>();
        private readonly HashSet<int> _fired = new HashSet<int>();
        private float _end;

        internal Sequence() { DOTween.Running.Add(this); }

        internal override float Duration => _items.Select(i => i.at + i.tween.Duration).DefaultIfEmpty(0).Max();

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTween.Running.Remove(t);
            _items.Add((atPosition, t));
            return this;
        }

        public Sequence Append(Tween t)
        {
            _end = Duration;
            return Insert(_end, t);
        }

        public Sequence Join(Tween t) => Insert(_end, t);

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add((Duration, callback));
            return this;
        }

        internal override void Goto(float position)
        {
            foreach (var (at, tween) in _items.ToList())
                if (position >= at) tween.Goto(position - at);
            for (int i = 0; i < _callbacks.Count; i++)
                if (_callbacks[i].at <= position && _fired.Add(i)) _callbacks[i].callback();
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Running = new List<Tween>();

        static DOTween() => Engine.Tick += Update;

        public static Sequence Sequence() => new Sequence();

        private static void Update(float deltaTime)
        {
            foreach (var t in Running.ToList())
            {
                if (t.completed) continue;
                var position = Math.Min(t.elapsed + deltaTime, t.Duration);
                t.Goto(position);
                t.elapsed = position;
                if (position >= t.Duration) t.Finish();
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(duration, () => from = target.position, k => target.position = Vector3.Lerp(from, endValue, k));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            var from = 0f;
            return new Tweener(duration, () => from = target.position.y,
                k => target.position = new Vector3(target.position.x, from + (endValue - from) * k, target.position.z));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(duration, () => from = target.localScale, k => target.localScale = Vector3.Lerp(from, Vector3.one * endValue, k));
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration)
        {
            var from = Vector3.zero;
            return new Tweener(duration, () => from = target.eulerAngles, k => target.eulerAngles = Vector3.Lerp(from, endValue, k));
        }

        /// <summary>Moves to endValue in numJumps arcs of jumpPower height (one arc when numJumps is 0).</summary>
        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            var from = Vector3.zero;
            var jumps = Math.Max(numJumps, 1);
            var jump = new Tweener(duration, () => from = target.localPosition, k =>
                target.localPosition = Vector3.Lerp(from, endValue, k) + Vector3.up * (jumpPower * (float)Math.Abs(Math.Sin(Math.PI * jumps * k))));
            return DOTween.Sequence().Append(jump);
        }

        public static Tweener DOColor(this TextMeshProUGUI target, Color endValue, float duration)
        {
            var from = Color.white;
            return new Tweener(duration, () => from = target.color, k => target.color = Color.Lerp(from, endValue, k));
        }

        /// <summary>
        /// The ease argument is ignored in this stub, so every tween runs linear, unlike DOTween,
        /// which shapes the tween by the chosen ease.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        /// <summary>
        /// Play does nothing in this stub, because tweens already advance from the next engine tick
        /// after they are made; DOTween's Play starts or resumes a paused tween.
        /// </summary>
        public static T Play<T>(this T t) where T : Tween => t;

        public static void Complete(this Tween t)
        {
            t.Goto(t.Duration);
            t.elapsed = t.Duration;
            t.Finish();
        }
    }
}
