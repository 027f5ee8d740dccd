/*
 * Drives the top bar of the timed-effects panel. SetModel shows the effect count, or hides the
 * bar's views when there are none, and refreshes them whenever the bottom list reports an expired
 * item. The up and down buttons set an open flag. Each frame, Update moves an interpolator toward
 * that flag and uses its value to fade the bottom panel and slide its scroll view.
 */
using VelroLix.Common;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using Prividex.Code.Common.Interfaces.UI.ItemWorks.Item;
using UnityEngine.UI;

namespace VelroLix.TempEffects
{
    class TempEffectsTopCompound : MonoBehaviour
    {
        [SerializeField]
        GameObject[] _view;
        [SerializeField]
        TextMeshProUGUI _text;
        [SerializeField]
        GameObject _buttonUp;
        [SerializeField]
        GameObject _buttonDown;
        [SerializeField]
        CanvasGroup _bottomCanvasGroup;
        [SerializeField]
        GameObject _hint;
        [SerializeField]
        TempEffectsBottomCompound _bottom;
        [SerializeField]
        RectTransform _bottomRectTransform;

        [SerializeField]
        RectTransform _bottomScrollViewRectTransform;

        [SerializeField]
        RectTransform _bottomScrollContentRectTransform;
        [SerializeField]
        private float _singleItemHeight = 35;
        [SerializeField]
        private float _spanHeight = 7;
        [SerializeField]
        private float _interpolationSpeed = 10;

        private ValueInterpolator _interpolator;
        private bool _isOpened;
        private bool _isDirty;
        void Awake()
        {
            // Starts at 0, so the bottom panel begins hidden and collapsed.
            _interpolator = new ValueInterpolator(0);
            _interpolator.UnitsPerSecond = _interpolationSpeed;
        }

        internal void SetModel(List<IItemModel> itemModels)
        {
            // Reads the captured list each time it runs, so an expiry shows the count of that same
            // list as it is then.
            void showEffects()
            {
                if (itemModels.Count > 0)
                {
                    for (int i = 0; i < _view.Length; i++)
                    {
                        _view[i].SetActive(true);
                    }

                    _text.text = itemModels.Count.ToString();
                }
                else
                {
                    for (int i = 0; i < _view.Length; i++)
                    {
                        _view[i].SetActive(false);
                    }
                }
            }

            showEffects();
            _bottom.OnItemExpire -= showEffects;
            // Removing before adding keeps this handler from being added twice when the same
            // delegate is passed again.
            _bottom.OnItemExpire += showEffects;

            _isDirty = true;
        }

        public void OnDownButtonClick()
        {
            _isOpened = true;
            _buttonDown.gameObject.SetActive(false);
            _buttonUp.gameObject.SetActive(true);
            _hint.SetActive(true);
        }

        public void OnUpButtonClick()
        {
            _isOpened = false;
            _buttonDown.gameObject.SetActive(true);
            _buttonUp.gameObject.SetActive(false);
            _hint.SetActive(false);
        }

        void Update()
        {
            // The target is 1 when open and 0 when closed. The interpolated value becomes the
            // panel's alpha and the slide factor below.
            _interpolator.SetTargetValue(_isOpened ? 1 : 0);
            _interpolator.Update();
            _bottomCanvasGroup.alpha = _interpolator.Value;
            float maxHeight = _bottomRectTransform.GetScreenRect().height;
            float scollContentHeight = _bottomScrollContentRectTransform.GetScreenRect().height;
            // The scroll view is as tall as the smaller of the panel's and the content's screen
            // heights. A panel of 200 with content of 120 gives 120.
            float scollViewHeight = maxHeight < scollContentHeight ? maxHeight : scollContentHeight;
            // The top offset runs from that height when closed down to 0 when open. With 120 and a
            // value of 0.5 it is 60.
            _bottomScrollViewRectTransform.offsetMax = new Vector2(_bottomScrollViewRectTransform.offsetMax.x, Mathf.Lerp(scollViewHeight, 0, _interpolator.Value));
            _bottomScrollViewRectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, scollViewHeight);
            _isDirty = false;
        }
    }
}
