/*
 * Fades a CanvasGroup's alpha with DOTween, following rules set in the inspector. Tween picks a
 * rule by list index, kills any fade still running and starts a new one from the current alpha, so
 * an interrupted fade carries on from where it stopped. After the rule's delay and duration, the
 * stored tween is cleared and the rule's event fires.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Events;

namespace Prividex.Code.Common.Utils {
    internal class CanvasGroupAlphaTweener : MonoBehaviour {
        [Serializable]
        private class Rule {
            [SerializeField] private string ruleName;
            [SerializeField] private float targetAlphaValue;
            [SerializeField] private float durationSeconds;

            [SerializeField] private float delaySeconds;
            [SerializeField] private UnityEvent onComplete;

            // ReSharper disable ConvertToAutoProperty
            internal float TargetAlphaValue => targetAlphaValue;
            internal float DurationSeconds => durationSeconds;
            internal float DelaySeconds => delaySeconds;

            internal UnityEvent OnComplete => onComplete;
            // ReSharper restore ConvertToAutoProperty
        }

        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private List<Rule> rules;

        private Tweener tween;

        public void Tween (int ruleIndex) {
            var rule = rules[ruleIndex];
            // Killing does not complete the old tween, so the interrupted rule's onComplete event
            // never fires.
            tween?.Kill();
            tween = DOTween.To(value => canvasGroup.alpha = value, canvasGroup.alpha, rule.TargetAlphaValue,
                rule.DurationSeconds).SetDelay(rule.DelaySeconds);
            tween.onComplete = () => {
                tween = null;
                rule.OnComplete.Invoke();
            };
        }
    }
}
