/*
 * Shows the list of bonus sets as pooled entries and hands the controller's callbacks to each
 * entry. It also drives up and down arrows whose enabled images reflect whether the list can
 * scroll further. The pool is created on the first UpdateView.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.UI.MyUnityUI;
using UnityEngine;
using UnityEngine.UI;
using ZenbeRix.Common.Universal;

namespace ZenbeRix.Scripts.BonusSets
{
    public class BonusSetsListCompound : MonoBehaviour
    {
        [SerializeField] private Button _arrowUp;
        [SerializeField] private Button _arrowDown;
        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _viewport;
        [SerializeField] private MyScrollRect _scrollRect;
        [SerializeField] private BonusSetCompound _setItem;

        public Action<BonusSetCompound> OnSetClicked;
        public Action<BonusSubLevelCompound> OnSubLevelClicked;
        public Action<BonusSubSetCompound> OnSubSetClicked;
        
        private LocalPool<BonusSetCompound> _pool;

        public void Start()
        {
            _arrowUp.onClick.AddListener(() => OnArrowClicked(1));
            _arrowDown.onClick.AddListener(() => OnArrowClicked(-1));
            _scrollRect.onValueChanged.AddListener(OnScrollRectValueChanged);
        }
        
        /// <summary>
        /// Each shown entry is closed, refilled and given the current callbacks. Assigning a
        /// delegate copies the handlers held at that moment, so handlers set on this list later
        /// reach the entries only on the next UpdateView.
        /// </summary>
        public void UpdateView(List<BonusSetsXmlStructures.ShortBonusSetInfo> sets)
        {
            var size = sets.Count;
            if (_pool == null) _pool = new LocalPool<BonusSetCompound>(_setItem, _content);
            _pool.SetShowingAmount(size);
            for (var i = 0; i < size; ++i)
            {
                _pool.BusyList[i].CloseAllItems();
                _pool.BusyList[i].UpdateView(sets[i]);
                _pool.BusyList[i].OnSetClicked = OnSetClicked;
                _pool.BusyList[i].OnSubLevelClicked = OnSubLevelClicked;
                _pool.BusyList[i].OnSubSetClicked = OnSubSetClicked;
                _pool.BusyList[i].gameObject.SetActive(true);
            }

            // The layout is rebuilt first so that the content height already includes the new
            // entries when compared with the viewport.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_content);
            _arrowUp.image.enabled = false;
            _arrowDown.image.enabled = false;
            if (_content.rect.height > _viewport.rect.height)
            {
                _arrowDown.image.enabled = true;
            }
        }

        /// <summary>
        /// Each click moves the content by a twentieth of its height; for example, a content height
        /// of 1000 moves 50 units. The up arrow needs y above 1 here, but the scroll handler uses
        /// above 0.
        /// </summary>
        private void OnArrowClicked(int direction)
        {
            float newy = _content.localPosition.y - direction * (_content.rect.height / 20);

            _content.localPosition = new Vector3(0, newy, 0);
            
            _arrowUp.image.enabled = newy > 1;
            _arrowDown.image.enabled = Math.Abs(newy) < _content.rect.height - _viewport.rect.height;
        }
        
        private void OnScrollRectValueChanged(Vector2 value)
        {
            _arrowUp.image.enabled = _content.localPosition.y > 0;
            _arrowDown.image.enabled =
                Math.Abs(_content.localPosition.y) < _content.rect.height - _viewport.rect.height;
        }
    }
}
