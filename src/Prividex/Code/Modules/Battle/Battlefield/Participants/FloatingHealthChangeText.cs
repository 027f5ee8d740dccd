/*
 * Shows a short-lived health-change number: it colours and sizes a text label, pops it in by scale
 * and alpha, holds it, fades it out and then destroys its own GameObject. Setup must run before
 * Animate, because Animate scales back to the scale Setup cached and records its tweens in the
 * list Setup creates. Each running tween is kept in that list. RemoveSelf, reached at the end of
 * the fade-out or whenever the object is disabled, kills whatever is still in flight before
 * destroying the object.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Utils;
using com.rensavik.Unity.Converged;
using Prividex.Code.Modules.Tweener.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace Prividex.Code.Modules.Battle.Battlefield.Participants
{
    internal class FloatingHealthChangeText: ConvergedMonoBehaviour
    {
        [SerializeField] Color                  positive;
        [SerializeField] Color                  negative;
        
        [SerializeField] TextMeshProUGUI        textField;
        [SerializeField] float                  fadeInDuration;
        [SerializeField] float                  stayDuration;
        [SerializeField] float                  fadeOutDuration;
        [SerializeField] CanvasGroup            canvasGroup;
        [SerializeField] ContentSizeFitter      fitter;

        List<ITween>    tweens;
        Vector3         originalScale;


        /// <summary>
        /// Caches the current scale as the pop-in target. Any difference above zero gets the
        /// positive colour, while zero or below gets the negative one. A gain of 15 shows as "15"
        /// with no sign.
        /// </summary>
        internal void Setup(int healthDifference)
        {
            MyAssert.IsNotNull(transform, "FloatingHealthChangeText, Setup, transform");
            originalScale               = transform.localScale;
            
            tweens                      = new List<ITween>();
            Color fontColor             = healthDifference > 0 ? positive : negative;
            
            MyAssert.IsNotNull(textField, "FloatingHealthChangeText, Setup, textField");
            textField.color             = fontColor;
            textField.text              = healthDifference.ToString();
            
            RectTransform rectTransform = gameObject.GetComponent<RectTransform>();
            // Rebuilds the layout now so the content size fitter measures the new text. The fitter
            // is then switched off so that size stays as measured while the scale tween runs.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rectTransform);
            
            MyAssert.IsNotNull(fitter, "FloatingHealthChangeText, Setup, fitter");
            fitter.enabled              = false;
        }
        
        
        /// <summary>
        /// Kills and forgets every tracked tween before destroying the object, so none keeps
        /// driving a destroyed transform or canvas group.
        /// </summary>
        void RemoveSelf()
        {
            MyAssert.IsNotNull(tweens, "FloatingHealthChangeText, RemoveSelf, tweens");
            tweens.ForEach(tween =>
            {
                MyAssert.IsNotNull(tween, "FloatingHealthChangeText, RemoveSelf, tween");
                tween.Kill();
            });
            tweens.Clear();
            
            Destroy(gameObject);
        }
        
        
        /// <summary>
        /// Disabling the object ends the animation and destroys the object.
        /// </summary>
        void OnDisable() => RemoveSelf(); 
        
        
        public void Animate()
        {
            MyAssert.IsNotNull(Convergence, "FloatingHealthChangeText, Setup, Convergence");
            ITweener    tweener     = Convergence.Ask<ITweener>();

            Transform thisTransform = transform;
            MyAssert.IsNotNull(thisTransform, "FloatingHealthChangeText, Setup, thisTransform");
            // Scale restarts from zero and grows back to the scale cached by Setup over
            // fadeInDuration.
            thisTransform.localScale = Vector3.zero;
            
            MyAssert.IsNotNull(tweener, "FloatingHealthChangeText, Setup, tweener");
            ITween      tween       = tweener.TweenTransformScaleTo(thisTransform, originalScale, 
                                                                    fadeInDuration);
            
            MyAssert.IsNotNull(tweens, "FloatingHealthChangeText, Setup, tweens");
            tweens.Add(tween);
            
            MyAssert.IsNotNull(tween, "FloatingHealthChangeText, Setup, tween");
            tween.OnComplete(() =>
            {
                MyAssert.IsNotNull(tweens, "FloatingHealthChangeText, Setup, tweens 2");
                tweens.Remove(tween);
                // Reassigning the captured variable to the empty delayed call makes the inner
                // handler remove that call, not the finished scale tween. This chain only tracks
                // the stay period and never ends the object.
                tween = tweener.DelayedCall(stayDuration, () =>
                {
                });
                tweens.Add(tween);
                
                tween.OnComplete(() =>
                {
                    tweens.Remove(tween);
                });
            });
            
            
            MyAssert.IsNotNull(canvasGroup, "FloatingHealthChangeText, Setup, canvasGroup");
            // The alpha chain runs alongside the scale chain and sets the lifetime: fade in, hold,
            // fade to zero, then RemoveSelf. With durations 0.2, 1 and 0.3, the text is destroyed
            // about 1.5 seconds after Animate.
            ITween      tween2      = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 1.0f, fadeInDuration);
            tweens.Add(tween2);
            
            tween2.OnComplete(() =>
            {
                tweens.Remove(tween2);
                tween2              = tweener.DelayedCall(stayDuration, () =>
                {
                });
                tweens.Add(tween2);

                tween2.OnComplete(() =>
                {
                    tweens.Remove(tween2);
                    
                    tween2          = tweener.TweenCanvasGroupAlphaTo(canvasGroup, 0.0f, 
                                                                      fadeOutDuration);
                    tweens.Add(tween2);
                    
                    tween2.OnComplete(() =>
                    {
                        tweens.Remove(tween2);
                        RemoveSelf();
                    });
                });
            });
        }
    }
}
