// Stand-in for DOTween: tweens and sequences that change their target's value every frame in
// scaled time, driven by one behaviour kept by DontDestroyOnLoad. A finished or killed tween is
// no longer active, and a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three eases exist here, each worked out in Evaluate, while DOTween offers many more.
    /// </summary>
    public enum Ease
    {
        Linear,
        InOutSine,
        OutQuad,
    }

    /// <summary>
    /// Only Restart and Yoyo are here, while DOTween's LoopType also has Incremental.
    /// </summary>
    public enum LoopType
    {
        Restart,
        Yoyo,
    }

    public abstract class Tween
    {
        internal UnityEngine.Object Target;
        internal TweenCallback Completed;
        internal Ease Easing = Ease.OutQuad;
        internal int Loops = 1;
        internal LoopType Looping;
        internal bool Killed;
        private float _elapsed;
        private int _loopsDone;

        protected Tween() => DOTween.Add(this);

        internal abstract float Duration { get; }

        /// <summary>
        /// Kill takes no complete flag here, so it never runs OnComplete, while DOTween's
        /// Kill(true) completes the tween and fires its callback first.
        /// </summary>
        public void Kill() => Killed = true;

        internal void Advance(float deltaTime)
        {
            if (Killed) return;
            if (!(Target is null) && Target == null)
            {
                Killed = true;
                return;
            }
            float from = _elapsed;
            _elapsed += deltaTime;
            while (_elapsed >= Duration)
            {
                Reach(from, Duration);
                if (Killed) return;
                _loopsDone++;
                if (Loops >= 0 && _loopsDone >= Loops)
                {
                    Finish();
                    return;
                }
                if (Duration <= 0f) return;
                _elapsed -= Duration;
                from = 0f;
            }
            Reach(from, _elapsed);
        }

        private void Finish()
        {
            Killed = true;
            Completed?.Invoke();
        }

        /// <summary>
        /// Moves from one point of the current loop to a later one.
        /// </summary>
        private void Reach(float from, float to)
        {
            float position = Duration <= 0f ? 1f : to / Duration;
            if (Looping == LoopType.Yoyo && _loopsDone % 2 == 1) position = 1f - position;
            Apply(from, to, Evaluate(position));
        }

        private float Evaluate(float t)
        {
            switch (Easing)
            {
                case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
                case Ease.OutQuad: return 1f - (1f - t) * (1f - t);
                default: return t;
            }
        }

        internal abstract void Apply(float from, float to, float eased);
    }

    public class Tweener : Tween
    {
        private readonly float _duration;
        private readonly Action<float> _setter;

        internal Tweener(UnityEngine.Object target, float duration, Action<float> setter)
        {
            Target = target;
            _duration = duration;
            _setter = setter;
        }

        internal override float Duration => _duration;

        internal override void Apply(float from, float to, float eased) => _setter(eased);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float Time, TweenCallback Callback)> _callbacks = new List<(float, TweenCallback)>();
        private float _duration;

        internal Sequence() => Easing = Ease.Linear;

        internal override float Duration => _duration;

        public Sequence AppendInterval(float interval)
        {
            _duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            _callbacks.Add((_duration, callback));
            return this;
        }

        internal override void Apply(float from, float to, float eased)
        {
            foreach ((float time, TweenCallback callback) in _callbacks.ToArray())
            {
                if (Killed) return;
                if (time >= from && time <= to && (time > from || from == 0f)) callback();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> Tweens = new List<Tween>();
        private static DOTweenRunner _runner;

        public static Sequence Sequence() => new Sequence();

        internal static void Add(Tween tween)
        {
            if (_runner == null)
            {
                var host = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _runner = host.AddComponent<DOTweenRunner>();
                Tweens.Clear();
            }
            Tweens.Add(tween);
        }

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in Tweens.ToArray()) tween.Advance(deltaTime);
            Tweens.RemoveAll(tween => tween.Killed);
        }
    }

    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update() => DOTween.Update(Time.deltaTime);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.Easing = ease;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops) where T : Tween => tween.SetLoops(loops, LoopType.Restart);

        /// <summary>
        /// -1 loops forever; with Yoyo every other loop runs backwards.
        /// </summary>
        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.Loops = loops;
            tween.Looping = loopType;
            return tween;
        }

        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.Completed = action;
            return tween;
        }
    }

    public static class TweenExtensions
    {
        public static bool IsActive(this Tween tween) => tween != null && !tween.Killed;
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            // The start scale is read when DOScale is called, while DOTween reads a tween's start
            // value when the tween starts, so a change to localScale before the first update is
            // overwritten here.
            Vector3 start = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Vector3.LerpUnclamped(start, endValue, t));
        }

        /// <summary>
        /// Swings around the strength's axes, vibrato times, fading out if asked, and ends where it
        /// began.
        /// </summary>
        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90f, bool fadeOut = true)
        {
            Quaternion start = target.localRotation;
            return new Tweener(target, duration, t =>
            {
                // The randomness argument is ignored, so every shake is the same sine swing along
                // the strength's axes, while DOTween picks random shake directions.
                float swing = Mathf.Sin(t * vibrato * 2f * Mathf.PI) * (fadeOut ? 1f - t : 1f);
                target.localRotation = start * Quaternion.Euler(strength.x * swing, strength.y * swing, strength.z * swing);
            }).SetEase(Ease.Linear);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            float start = target.alpha;
            return new Tweener(target, duration, t => target.alpha = Mathf.LerpUnclamped(start, endValue, t));
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            float start = target.color.a;
            return new Tweener(target, duration, t =>
            {
                Color color = target.color;
                color.a = Mathf.LerpUnclamped(start, endValue, t);
                target.color = color;
            });
        }
    }
}
