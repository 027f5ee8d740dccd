/*
 * Cross-fades two sprite renderers once Blink is called. On each frame their alphas follow
 * opposite cosine waves, one starting visible and the other hidden, until the set number of full
 * cycles has passed.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix {
    public class QuestArrowBlinker : MonoBehaviour {
        [SerializeField] int _blinkingTimes = 3;
        [SerializeField]
        [Tooltip ("Кол-во миганий в сек")]
        float _blinkingSpeed = 1f;
        [SerializeField] SpriteRenderer _standardRenderer;
        [SerializeField] SpriteRenderer _highlightRenderer;

        Color _currentStandardColor;
        Color _currentHighlightedColor;
        bool _isBlinking;
        float _blinkTimeCounter;

        public void Blink () {
            _currentHighlightedColor = _standardRenderer.color;
            _currentStandardColor = _highlightRenderer.color;

            _isBlinking = true;
            _blinkTimeCounter = 0.0f;
        }

        void Update () {
            if (!_isBlinking) {
                return;
            }

            _blinkTimeCounter += Time.deltaTime;
            // The two alphas always sum to 1: standard starts at 1 and highlight at 0, and one
            // full cycle takes 2 / _blinkingSpeed seconds.
            _currentStandardColor.a = (1 + Mathf.Cos (_blinkTimeCounter * _blinkingSpeed * Mathf.PI)) * 0.5f;
            _currentHighlightedColor.a = (1 + Mathf.Cos ((_blinkTimeCounter * _blinkingSpeed + 1) * Mathf.PI)) * 0.5f;
            _standardRenderer.color = _currentStandardColor;
            _highlightRenderer.color = _currentHighlightedColor;
            // Stops after _blinkingTimes full cycles; with speed 1 and 3 times, that is 6 seconds.
            if (_blinkingSpeed * _blinkTimeCounter >= _blinkingTimes * 2)
                _isBlinking = false;
        }
    }
}
