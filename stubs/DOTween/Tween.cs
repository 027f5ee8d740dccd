// Stand-in for DOTween: Tween, Tweener, TweenerCore and Sequence, stepped by TweenManager on the engine stand-in's frame loop.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        public TweenCallback onStart, onUpdate, onStepComplete, onComplete, onKill;
        internal object target;
        internal float delay, duration, position;
        internal int loops = 1, completedLoops;
        internal Ease ease = Ease.Unset;
        internal bool active = true, started, ignoreTimeScale;

        internal virtual void Startup() { }

        /// <summary>Shows the tween at a time within the current loop (0..duration).</summary>
        internal abstract void Render(float time);

        internal float FullDuration => delay + duration * Math.Max(1, loops);

        internal void Step(float dt)
        {
            if (!active) return;
            if (delay > 0) { delay -= dt; if (delay > 0) return; dt = -delay; delay = 0; }
            if (!Begin()) return;
            position += dt;
            while (active)
            {
                var end = position >= duration;
                Render(end ? duration : position);
                onUpdate?.Invoke();
                if (!end || !active) return;
                onStepComplete?.Invoke();
                if (!active) return;
                if (loops >= 0 && ++completedLoops >= loops) { Finish(); return; }
                position -= duration;
                if (duration <= 0) return;
            }
        }

        private bool Begin()
        {
            if (started) return active;
            started = true;
            Startup();
            onStart?.Invoke();
            return active;
        }

        internal void Complete()
        {
            // Unlike DOTween, where Complete has no effect on a tween with infinite loops, this
            // stub finishes any active tween, loops of -1 included, at the end of its current
            // loop.
            if (!active || !Begin()) return;
            delay = 0;
            Render(duration);
            onUpdate?.Invoke();
            if (active) Finish();
        }

        private void Finish()
        {
            onComplete?.Invoke();
            Kill(false);
        }

        internal virtual void Kill(bool complete)
        {
            if (!active) return;
            if (complete) { Complete(); return; }
            active = false;
            onKill?.Invoke();
        }
    }

    public abstract class Tweener : Tween
    {
        internal float Eased(float time) =>
            Easing.Evaluate(ease == Ease.Unset ? DOTween.defaultEaseType : ease, duration > 0 ? time / duration : 1f);
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> children = new List<(float, Tween)>();
        private float last;

        internal void Add(Tween tween)
        {
            TweenManager.Remove(tween);
            children.Add((duration, tween));
            duration += tween.FullDuration;
        }

        internal override void Render(float time)
        {
            foreach (var (at, tween) in children.ToArray())
                if (time >= at) tween.Step(Math.Max(0f, time - at) - Math.Max(0f, last - at));
            last = time;
            if (time < duration) return;
            foreach (var (_, tween) in children.ToArray()) tween.Complete(); // float rounding leftovers
        }

        internal override void Kill(bool complete)
        {
            if (!active) return;
            if (!complete) foreach (var (_, tween) in children.ToArray()) tween.Kill(false);
            base.Kill(complete);
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter;
        internal DOSetter<T1> setter;
        internal T1 startValue;
        internal T2 endValue;
        internal Func<T1, T2, float, T1> lerp;

        internal override void Startup() => startValue = getter();
        internal override void Render(float time) => setter(lerp(startValue, endValue, Eased(time)));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions { }
    public struct FloatOptions { }
    public struct VectorOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
