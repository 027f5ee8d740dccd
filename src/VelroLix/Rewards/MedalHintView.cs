/*
 * Shows the hint panel for a medal. It fades the canvas group in with DOTween, sets the title, and
 * asks each IHintLayoutView below it, inactive ones included, to fill itself. The views are
 * stacked top-down by the heights they return, and the panel is sized to the total plus the
 * content padding. Hide turns the panel off and resets the medal and fade, so the next Show
 * rebuilds it.
 */
using Prividex.Code.Common.Interfaces.GameModel;
using com.rensavik.Unity.Converged;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using RestSharp.Contrib;
using VelroLix.Markup;
using VelroLix.Rewards.MedalHint.Layout.Interfaces;
using DG.Tweening;

namespace VelroLix.Rewards
{
    public class MedalHintView : MonoBehaviour
    {
        [SerializeField]
        GameObject _viewGO;
        [SerializeField]
        RectTransform _content;
        [SerializeField]
        TextMeshProUGUI _titleText;
        [SerializeField]
        RectTransform _viewTransform;
        [SerializeField]
        float _fadeDuration = 0.3f;

        [SerializeField]
        CanvasGroup _canvasGroup;

        bool _showed = false;
        Medal _medal;
        float _currentAlpha;
        Tweener _tweenCt;

        public void Show(Medal medal, bool readOnly)
        {
            // Showing the medal that is already shown does nothing.
            if (_showed && _medal == medal)
                return;

            // Stops a running fade without completing it, so the new tween starts from the alpha
            // reached so far.
            if (_tweenCt != null)
                _tweenCt.Kill(false);

            // Duration is shortened by the current alpha, for example a fade of 0.3 from alpha 0.1
            // runs 0.2 seconds, and from 0 it runs the full 0.3.
            _tweenCt = DOTween.To(() => _currentAlpha, (value) => _currentAlpha = value, 1, _fadeDuration - _currentAlpha)
            .OnStart(() => _canvasGroup.alpha = _currentAlpha)
            .OnUpdate(() => _canvasGroup.alpha = _currentAlpha)
            .OnComplete(() => _tweenCt = null);

            _medal = medal;
            _viewGO.SetActive(true);
            _titleText.text = medal.Title;
            float currentHeight = 0;
            // Views are stacked in the order GetComponentsInChildren returns them.
            var views = GetComponentsInChildren<IHintLayoutView>(true);

            foreach (var view in views)
            {
                var viewTransform = (view as Component).GetComponent<RectTransform>();

                var prevHeight = viewTransform.sizeDelta.y;

                // Only the vertical offsets change; the x offsets are kept.
                viewTransform.offsetMax = new Vector2(viewTransform.offsetMax.x, currentHeight * -1);
                viewTransform.offsetMin = new Vector2(viewTransform.offsetMin.x, currentHeight * -1);
                viewTransform.sizeDelta = new Vector2(viewTransform.sizeDelta.x, prevHeight);
                currentHeight += view.SetModel(medal, readOnly).y;
                // The running total is rounded up after each view.
                currentHeight = Mathf.CeilToInt(currentHeight);
            }

            currentHeight += Mathf.Abs(_content.offsetMax.y) + Mathf.Abs(_content.offsetMin.y);

            _viewTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, currentHeight);

            _showed = true;
        }

        public void Hide()
        {
            if (!_showed)
                return;

            _viewGO.SetActive(false);
            _medal = null;
            _showed = false;

            if (_tweenCt != null)
                _tweenCt.Kill(false);

            _tweenCt = null;
            // The CanvasGroup alpha is left as it is here; the next Show's OnStart writes the
            // restarted value.
            _currentAlpha = 0;
        }
    }
}
