/*
 * Lays out a horizontal row of promotional icons that widens on hover. SetModel replaces the icon
 * instances, subscribes to their expiry and refresh events, and creates a new ValueInterpolator
 * that drives the row width through setWidth. OnEnter and OnExit set the interpolator's target to
 * the full content width or back to the collapsed width. Update advances the interpolator and fits
 * the icons parent to its content. While the pointer is outside, it also moves a random icon that
 * isn't first to the front every _shufflePeriod seconds. OnEnter and OnExit need SetModel to have
 * run, because they use the interpolator it creates.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces.PersistentStorage;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using System.Collections.Generic;
using SolroNex;
using VelroLix.Common;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.PromotionalIcons
{
    public class PromotionalIconsRowCompound : MonoBehaviour
    {
        [SerializeField]
        private GameObject _iconPrefab;
        [SerializeField]
        private RectTransform _iconsParent;
        [SerializeField]
        private Image _bg;
        [SerializeField]
        private RectTransform _selfRect;
        [SerializeField]
        private MyHorizontalLayoutGroup _layout;
        [SerializeField]
        private float _initialRowWidth;
        [SerializeField]
        private Image _arrow;
        [SerializeField]
        private float _shufflePeriod = 60f;

        /// <summary>
        /// RectTransforms of the live icons, in display order; the last one sets the content width.
        /// </summary>
        private List<RectTransform> _items = new List<RectTransform>();
        private ValueInterpolator _interpolator;
        private float _counter;
        private bool _mouseEntered;

        public event System.Action NeedToRefresh;

        internal void SetModel(List<Item> items)
        {
            foreach (RectTransform oldItem in _items)
            {
                // Entries already destroyed by Unity compare equal to null and are skipped.
                if (oldItem != null)
                {
                    Destroy(oldItem.gameObject);
                }
            }
            _items.Clear();
            for (int i = 0; i < items.Count; i++)
            {
                PromotionIconCompound icon = TransformExtensions.InstantiateUnder<PromotionIconCompound>(_iconPrefab, _iconsParent, true);
                icon.SetModel(items[i]);
                _items.Add(icon.Rect());
                icon.Expired += onExpired;
                icon.NeedToRefresh += onNeedToRefresh;
            }
            // The background and arrow are shown only when there are two or more icons.
            _bg.enabled = items.Count > 1;
            _arrow.enabled = items.Count > 1;

            if (_interpolator != null)
            {
                // Unsubscribing the old interpolator stops it from still driving the width.
                _interpolator.OnValueUpdate -= setWidth;
            }
            _interpolator = new ValueInterpolator(_initialRowWidth);
            _interpolator.OnValueUpdate += setWidth;
            // The row snaps to the collapsed width at once instead of animating there.
            setWidth(_initialRowWidth);
        }

        private void onNeedToRefresh()
        {
            NeedToRefresh?.Invoke();
        }

        private void onExpired(Item itemModel, RectTransform rectTransform)
        {
            _items.Remove(rectTransform);
            Destroy(rectTransform.gameObject);
            // The layout group is destroyed and a new one is added with these fixed settings:
            // right padding 7, upper-right alignment, spacing 2, and no child control or
            // expansion. Any other settings the old component had are not kept.
            DestroyImmediate(_layout);
            _layout = _iconsParent.gameObject.AddComponent<MyHorizontalLayoutGroup>();
            _layout.padding = new RectOffset(0, 7, 0, 0);
            _layout.childAlignment = TextAnchor.UpperRight;
            _layout.childControlHeight = false;
            _layout.childControlWidth = false;
            _layout.childScaleHeight = false;
            _layout.childScaleWidth = false;
            _layout.childForceExpandHeight = false;
            _layout.childForceExpandWidth = false;
            _layout.spacing = 2;
        }

        private void setWidth(float width)
        {
            _selfRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
            // Arrow alpha falls as the row widens. With _initialRowWidth 100, widths of 90 or less
            // give alpha 1, 100 gives 0.9, and 190 or more gives 0.
            _arrow.color = new Color(1, 1, 1, 1 - Mathf.Clamp01((width + 10 - _initialRowWidth) / _initialRowWidth));
        }

        public void OnEnter()
        {
            // The target is the content width minus twice the parent's right offset.
            _interpolator.SetTargetValue(getContentWidth() - _iconsParent.offsetMax.x*2);
            _mouseEntered = true;
        }

        public void OnExit()
        {
            _interpolator.SetTargetValue(_initialRowWidth);
            _mouseEntered = false;
        }

        
        private void Update()
        {
            // The icons parent is fitted to its content every frame, so additions and removals
            // show up without extra calls.
            _iconsParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, getContentWidth());
            _interpolator?.Update();
            if (!_mouseEntered)
            {
                _counter += Time.deltaTime;
                // The shuffle timer only runs while the pointer is outside; hovering pauses it
                // without resetting it.
                if (_counter / _shufflePeriod >= 1)
                {
                    _counter %= _shufflePeriod;
                    shuffle();
                }
            }
        }

        private void shuffle()
        {
            if (_items.Count > 1)
            {
                // The integer Random.Range excludes its upper bound, so the index is 1 to Count-1.
                // The front icon is never picked, and every shuffle changes the order; with 3
                // icons, index 1 or 2.
                int index = Random.Range(1, _items.Count);
                RectTransform rectTransform = _items[index];
                rectTransform.SetSiblingIndex(0);
                _items.RemoveAt(index);
                _items.Insert(0, rectTransform);
            }
        }

        private float getContentWidth()
        {
            float contentWidth = 0;
            if (_items.Count > 0)
            {
                // The content width is the last icon's left offset plus its width, that is, its
                // right edge; an empty row gives 0.
                contentWidth = _items[_items.Count - 1].sizeDelta.x + _items[_items.Count - 1].offsetMin.x;
            }

            return contentWidth;
        }
    }
}
