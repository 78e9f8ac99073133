// Small working replacement for DOTween (DG.Tweening), which no registry here serves: tweens that take
// their start values when they first run and advance each frame by the engine's delta time.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
    /// <summary>
    /// Only three eases exist here, while DOTween has many more. A tween with no SetEase runs
    /// linear here, whereas DOTween's default ease is OutQuad.
    /// </summary>
    public enum Ease { Linear, InOutSine, OutQuad }

    public enum LoopType { Restart, Yoyo }

    public class Tween {
        private static readonly List<Tween> Running = new();
        private readonly object _target;
        private readonly Func<Vector3> _getter;
        private readonly Action<Vector3> _setter;
        private readonly Vector3 _end;
        private Vector3 _start;
        private float _duration, _elapsed;
        private bool _begun, _from, _speedBased;
        private int _loops = 1;
        private LoopType _loopType;
        private Ease _ease;
        private Action _onComplete;

        internal Tween(object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration) {
            (_target, _getter, _setter, _end, _duration) = (target, getter, setter, end, duration);
            Running.Add(this);
        }

        public Tween SetEase(Ease ease) { _ease = ease; return this; }
        public Tween SetSpeedBased() { _speedBased = true; return this; }
        public Tween SetLoops(int loops, LoopType loopType) { (_loops, _loopType) = (loops, loopType); return this; }
        public Tween OnComplete(Action action) { _onComplete = action; return this; }

        /// <summary>Jumps to the value now and tweens from it to the end value.</summary>
        public Tween From(float value) {
            _from = true;
            _start = Vector3.one * value;
            _setter(_start);
            return this;
        }

        /// <summary>
        /// Takes no complete flag, unlike DOTween's Kill(bool complete = false).
        /// </summary>
        public void Kill() => Running.Remove(this);

        internal static int Kill(object target) => Running.RemoveAll(x => x._target == target);
        internal static void Clear() => Running.Clear();

        internal static void Tick(float deltaTime) {
            foreach (var tween in Running.ToArray())
                if (Running.Contains(tween)) tween.Step(deltaTime);
        }

        private void Step(float deltaTime) {
            if (!_begun) {
                _begun = true;
                if (!_from) _start = _getter();
                if (_speedBased) _duration = (_end - _start).magnitude / _duration;
            }
            _elapsed += deltaTime;
            var done = _loops >= 0 && _elapsed >= _duration * Math.Max(_loops, 1);
            var loop = done ? Math.Max(_loops, 1) - 1 : _duration > 0 ? (int)(_elapsed / _duration) : 0;
            var t = done || _duration <= 0 ? 1 : _elapsed % _duration / _duration;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            _setter(_start + (_end - _start) * Evaluate(t));
            if (done) {
                Kill();
                _onComplete?.Invoke();
            }
        }

        private float Evaluate(float t) => _ease switch {
            Ease.InOutSine => -(MathF.Cos(MathF.PI * t) - 1) / 2,
            Ease.OutQuad => 1 - (1 - t) * (1 - t),
            _ => t,
        };
    }

    public static class ShortcutExtensions {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) =>
            new(target, () => target.position, x => target.position = x, endValue, duration);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            new(target, () => target.localScale, x => target.localScale = x, endValue, duration);

        /// <summary>Tweens the colour's alpha only, carried in x.</summary>
        public static Tween DOFade(this Material target, float endValue, float duration) =>
            new(target, () => new Vector3(target.color.a, 0), x => target.color.a = x.x, new Vector3(endValue, 0), duration);

        public static int DOKill(this Transform target) => Tween.Kill(target);

        public static int DOKill(this Material target) => Tween.Kill(target);
    }
}
