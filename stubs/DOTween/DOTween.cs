// Stand-in for DOTween: the DOTween and DOVirtual entry points, and the hidden driver that steps tweens each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public enum LogBehaviour { Default, Verbose, ErrorsOnly }

    public enum RotateMode { Fast, FastBeyond360 }

    public static class DOTween
    {
        public static Ease defaultEaseType = Ease.OutQuad;

        public static void Init(bool? recycleAllByDefault = null, bool? useSafeMode = null, LogBehaviour? logBehaviour = null) { }

        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make<float, float, FloatOptions>(getter, setter, endValue, duration, Mathf.LerpUnclamped);

        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            Make<int, int, NoOptions>(getter, setter, endValue, duration, (a, b, t) => (int)Math.Round(a + (b - a) * (double)t));

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            Make<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration, Vector3.LerpUnclamped);

        /// <summary>A virtual tween: calls the setter with values from startValue to endValue.</summary>
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        {
            var value = startValue;
            return To(() => value, v => { value = v; setter(v); }, endValue, duration);
        }

        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenManager.Add(sequence);
            return sequence;
        }

        /// <summary>Kills the tweens of a target (complete: jumps them to their end first); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var count = 0;
            foreach (var tween in TweenManager.Active())
                if (ReferenceEquals(tween.target, targetOrId)) { tween.Kill(complete); count++; }
            return count;
        }

        internal static TweenerCore<T1, T2, TP> Make<T1, T2, TP>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            Func<T1, T2, float, T1> lerp, object target = null) where TP : struct
        {
            var tween = new TweenerCore<T1, T2, TP> { getter = getter, setter = setter, endValue = endValue, duration = duration, lerp = lerp, target = target };
            TweenManager.Add(tween);
            return tween;
        }
    }

    public static class DOVirtual
    {
        /// <summary>Calls back after a delay (in unscaled time unless told otherwise). The call is the step end, so OnComplete stays free.</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
        {
            var tween = DOTween.Sequence();
            tween.duration = delay;
            tween.ignoreTimeScale = ignoreTimeScale;
            tween.onStepComplete = callback;
            return tween;
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>The hidden object whose Update steps every running tween, created with the first tween (again after EngineLoop.Reset).</summary>
    internal sealed class DOTweenComponent : MonoBehaviour
    {
        private void Update() => TweenManager.Update(Time.deltaTime, Time.unscaledDeltaTime);
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> tweens = new List<Tween>();
        private static DOTweenComponent driver;

        internal static void Add(Tween tween)
        {
            if (!driver)
            {
                tweens.Clear(); // the engine was reset: the old tweens went with their objects
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(tween);
        }

        internal static void Remove(Tween tween) => tweens.Remove(tween);

        internal static List<Tween> Active() => tweens.FindAll(t => t.active);

        internal static void Update(float deltaTime, float unscaledDeltaTime)
        {
            foreach (var tween in Active())
            {
                try
                {
                    // Safe mode: a tween whose target was destroyed is killed quietly.
                    if (tween.target is UnityEngine.Object o && !o) tween.active = false;
                    else tween.Step(tween.ignoreTimeScale ? unscaledDeltaTime : deltaTime);
                }
                catch (Exception e)
                {
                    tween.active = false;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.active);
        }
    }
}
