/*
 * Sets a RectTransform's width to the preferred width of the current text plus an extra amount,
 * rounded up, and keeps its current height. Apply resizes at once, while the next-frame path waits
 * one frame first.
 */
using System.Collections;
using TMPro;
using UniRx;
using UnityEngine;

namespace VelroLix
{
    public class UiWidthToTextWidthApplier : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI _text;
        [SerializeField] private TextMeshProUGUI _textPrefab;
        [SerializeField] private RectTransform _targetTransform;
        [SerializeField] private float _addition;

        public void Apply()
        {
            applyNow();
        }

        private void applyNow()
        {
            // The text is measured with _textPrefab's settings, not those of _text itself.
            var size = _textPrefab.GetPreferredValues(_text.text);
            var height = _targetTransform.rect.height;

            _targetTransform.sizeDelta = new Vector2(Mathf.CeilToInt(size.x + _addition), height);
        }

        private void applyOnNextFrame()
        {
            Observable.FromCoroutine(applyOnNextFrameCoroutine).Subscribe();
        }

        private IEnumerator applyOnNextFrameCoroutine()
        {
            yield return null;

            // Unity's equality check treats a destroyed object as null, so the resize is skipped
            // if the component was destroyed during the wait.
            if (this != null && gameObject != null)
                applyNow();
        }
    }
}
