// Stands in for DOTween (DG.Tweening): DOTween.To over a float with SetEase (Linear, InSine) and OnComplete. A hidden
// "[DOTween]" object kept across scenes advances the tweens in its Update by game time (Time.deltaTime); each frame
// the setter gets the eased value, the last frame the end value, and then OnComplete runs. A setter that throws (its
// target destroyed) kills its tween and the error is logged. A Host.Reset drops every tween.
// SetEase and OnComplete are Tweener's own methods here, not extension methods over Tween.
// Leaves out every other tween kind and shortcut (DOMove...), sequences, loops, delays, the other eases, pause, kill,
// speed, unscaled or fixed update, recycling and every other callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void DOSetter<in T>(T pNewValue);

    public delegate void TweenCallback();

    public enum Ease
    {
        Linear,
        InSine
    }

    public sealed class Tweener
    {
        private Ease _ease = Ease.Linear;
        internal TweenCallback _onComplete;
        private readonly DOSetter<float> _setter;
        private readonly float _from;
        private readonly float _to;
        private readonly float _duration;
        private float _elapsed;

        internal Tweener(DOSetter<float> setter, float from, float to, float duration)
        {
            _setter = setter;
            _from = from;
            _to = to;
            _duration = duration;
        }

        public Tweener SetEase(Ease ease)
        {
            _ease = ease;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        // True once the tween has reached its end.
        internal bool Advance(float dt)
        {
            _elapsed += dt;
            // The tolerance absorbs float rounding of the summed frame times.
            float t = _duration > 0 && _elapsed + 1e-4f < _duration ? _elapsed / _duration : 1;
            float eased = _ease == Ease.InSine ? 1 - (float)Math.Cos(t * Math.PI / 2) : t;
            _setter(t >= 1 ? _to : _from + (_to - _from) * eased);
            return t >= 1;
        }
    }

    public static class DOTween
    {
        private static readonly List<Tweener> _tweens = new List<Tweener>();
        private static Driver _driver;

        static DOTween() => Host.Resetting += () =>
        {
            _tweens.Clear();
            _driver = null;
        };

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            if (!_driver)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                _driver = go.AddComponent<Driver>();
            }

            var tween = new Tweener(setter, startValue, endValue, duration);
            _tweens.Add(tween);
            return tween;
        }

        internal static void Update(float dt)
        {
            foreach (var tween in _tweens.ToArray())
            {
                bool done = true;
                try
                {
                    done = tween.Advance(dt);
                }
                catch (Exception e)
                {
                    tween._onComplete = null;
                    Debug.LogException(e);
                }

                if (done)
                {
                    _tweens.Remove(tween);
                    tween._onComplete?.Invoke();
                }
            }
        }

        internal sealed class Driver : MonoBehaviour
        {
            private void Update() => DOTween.Update(Time.deltaTime);
        }
    }
}
