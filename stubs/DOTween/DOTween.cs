// Stand-in for DOTween (DG.Tweening): tweens that really interpolate, advanced once a frame by a
// behaviour that this stand-in puts into the scene. Only the members this project calls; nothing
// here is DOTween's own code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public enum Ease { Linear, OutBounce }

    public delegate void TweenCallback();

    public class Tween
    {
        internal Object target;
        internal float duration, delay, elapsed, waited;
        internal Ease? ease;
        internal Func<Action<float>> begin;
        internal Action<float> apply;
        internal TweenCallback onComplete, onUpdate;
        internal bool killed;
    }

    public class Tweener : Tween { }

    public static class DOTween
    {
        /// <summary>Stops every tween without completing it.</summary>
        public static int KillAll()
        {
            int n = TweenRunner.tweens.Count;
            foreach (var t in TweenRunner.tweens) t.killed = true;
            TweenRunner.tweens.Clear();
            return n;
        }
    }

    /// <summary>The scene's tween driver, made on demand.</summary>
    class TweenRunner : MonoBehaviour
    {
        internal static readonly List<Tween> tweens = new List<Tween>();
        static TweenRunner instance;

        internal static Tweener Add(Object target, float duration, Func<Action<float>> begin)
        {
            if (instance == null)
            {
                tweens.Clear();
                instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
            }
            var t = new Tweener { target = target, duration = duration, begin = begin };
            tweens.Add(t);
            return t;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (var t in tweens.ToList())
            {
                if (t.killed) continue;
                if (t.target == null) { tweens.Remove(t); continue; }
                if (t.apply == null)
                {
                    t.waited += dt;
                    if (t.waited < t.delay - 1e-4f) continue;
                    t.apply = t.begin();
                }
                else t.elapsed += dt;
                float k = t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
                t.apply(Eased(t.ease, k));
                t.onUpdate?.Invoke();
                if (k >= 1 && !t.killed)
                {
                    tweens.Remove(t);
                    t.onComplete?.Invoke();
                }
            }
        }

        static float Eased(Ease? ease, float k)
        {
            switch (ease)
            {
                case Ease.Linear: return k;
                case Ease.OutBounce:
                    if (k < 1 / 2.75f) return 7.5625f * k * k;
                    if (k < 2 / 2.75f) { k -= 1.5f / 2.75f; return 7.5625f * k * k + 0.75f; }
                    if (k < 2.5f / 2.75f) { k -= 2.25f / 2.75f; return 7.5625f * k * k + 0.9375f; }
                    k -= 2.625f / 2.75f; return 7.5625f * k * k + 0.984375f;
                default: return 1 - (1 - k) * (1 - k); // DOTween's default, OutQuad
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
    }

    public static class TweenExtensions
    {
        public static float ElapsedDirectionalPercentage(this Tween t) => t.duration <= 0 ? 1 : Math.Min(1, t.elapsed / t.duration);
    }

    public static class ShortcutExtensions
    {
        static Tweener Move(Transform t, float duration, Func<Vector3> from, Func<Vector3, float, Vector3> at, Action<Vector3> set) =>
            TweenRunner.Add(t, duration, () => { var start = from(); return k => set(at(start, k)); });

        /// <summary>
        /// snapping is ignored in this stub; in DOTween, true rounds the tweened values to whole
        /// numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Move(target, duration, () => target.position, (s, k) => Vector3.LerpUnclamped(s, endValue, k), v => target.position = v);

        public static Tweener DOMoveX(this Transform target, float endValue, float duration) =>
            Move(target, duration, () => target.position, (s, k) => new Vector3(s.x + (endValue - s.x) * k, target.position.y, target.position.z), v => target.position = v);

        public static Tweener DOMoveY(this Transform target, float endValue, float duration) =>
            Move(target, duration, () => target.position, (s, k) => new Vector3(target.position.x, s.y + (endValue - s.y) * k, target.position.z), v => target.position = v);

        /// <summary>
        /// snapping is ignored here, as in DOMove.
        /// </summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Move(target, duration, () => target.localPosition, (s, k) => Vector3.LerpUnclamped(s, endValue, k), v => target.localPosition = v);

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration) =>
            Move(target, duration, () => target.localPosition, (s, k) => new Vector3(target.localPosition.x, s.y + (endValue - s.y) * k, target.localPosition.z), v => target.localPosition = v);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Move(target, duration, () => target.localScale, (s, k) => Vector3.LerpUnclamped(s, endValue, k), v => target.localScale = v);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            TweenRunner.Add(target, duration, () =>
            {
                float start = target.color.a;
                return k => { var c = target.color; c.a = start + (endValue - start) * k; target.color = c; };
            });

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            TweenRunner.Add(target, duration, () =>
            {
                var start = target.color;
                return k => target.color = Color.LerpUnclamped(start, endValue, k);
            });

        /// <summary>Stops this target's tweens (and those of its transform) without completing them.</summary>
        public static int DOKill(this Component target)
        {
            var mine = TweenRunner.tweens.Where(t => t.target == target).ToList();
            foreach (var t in mine) { t.killed = true; TweenRunner.tweens.Remove(t); }
            return mine.Count;
        }
    }
}
