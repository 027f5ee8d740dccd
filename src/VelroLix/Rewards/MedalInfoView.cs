/*
 * Shows the info panel for a medal with the same show, hide and fade flow as the hint view. The
 * layout views fill themselves, but their returned sizes are not used. Instead, the panel's height
 * is set from the content rect several times after short delays, capped at this object's own
 * height.
 */
using System.Collections.Generic;
using System.Collections;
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
using System.Linq;
using System;

namespace VelroLix.Rewards
{
    public class MedalInfoView : MonoBehaviour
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
            if (_showed && _medal == medal)
                return;

            if (_tweenCt != null)
                _tweenCt.Kill(false);

            _tweenCt = DOTween.To(() => _currentAlpha, (value) => _currentAlpha = value, 1, _fadeDuration - _currentAlpha)
            .OnStart(() => _canvasGroup.alpha = _currentAlpha)
            .OnUpdate(() => _canvasGroup.alpha = _currentAlpha)
            .OnComplete(() => _tweenCt = null);

            _medal = medal;
            _viewGO.SetActive(true); 
            _titleText.text = medal.Title; 
            var views = GetComponentsInChildren<IHintLayoutView>(true);

            foreach (var view in views)
            {  
                // The returned size is ignored; the panel height is taken from _content later.
                view.SetModel(medal, readOnly);
            }

            StartCoroutine(SetTimer(0.05f, () =>
            {
                // Height is the content height plus a fixed margin, capped at this object's
                // height, for example content 500 and own height 400 give 400.
                _viewTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Math.Min(_content.rect.height + 30, gameObject.GetComponent<RectTransform>().rect.height));
            }));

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
            _currentAlpha = 0;
        }

        /// <summary>
        /// Runs OnComplete five times, each after waiting the given seconds, so with 0.05 the size
        /// is set at about 0.05, 0.1, 0.15, 0.2 and 0.25 seconds of scaled time.
        /// </summary>
        IEnumerator SetTimer(float seconds, Action OnComplete) {

            yield return new UnityEngine.WaitForSeconds(seconds);

            OnComplete?.Invoke();

            yield return new UnityEngine.WaitForSeconds(seconds);

            OnComplete?.Invoke();

            yield return new UnityEngine.WaitForSeconds(seconds);

            OnComplete?.Invoke();

            yield return new UnityEngine.WaitForSeconds(seconds);

            OnComplete?.Invoke();

            yield return new UnityEngine.WaitForSeconds(seconds);

            OnComplete?.Invoke();

        }

    }
}
