/*
 * Shows one bonus set as a row with a title, a choose button that raises OnSetClicked with this
 * row, and an opener that expands its sub-levels. UpdateView must run before either button is
 * used, since the title reads ShortModel and expanding reads FullModel. Expanding fills pooled
 * sub-level rows from FullModel.BonusSubLevels and hands them this row's callbacks, while
 * collapsing asks the pool for zero rows.
 */
using System;
using ZenbeRix.Common.Universal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets {
    public class BonusSetCompound : MonoBehaviour {
        /// <summary>
        /// Set by the owner. The two child callbacks below are copied onto sub-level rows when the
        /// list opens, so reassigning them later reaches those rows only after the next open.
        /// </summary>
        public Action<BonusSetCompound> OnSetClicked;
        public Action<BonusSubLevelCompound> OnSubLevelClicked;
        public Action<BonusSubSetCompound> OnSubSetClicked;
        
        public BonusSetsXmlStructures.ShortBonusSetInfo ShortModel { get;private set; }
        
        public BonusSetsXmlStructures.FullBonusSetInfo FullModel { get;private set; }
        
        [SerializeField]
        private Button _chooseButton;
        
        [SerializeField]
        private Button _listOpenerButton;
        
        [SerializeField]
        private Sprite _openImg;
        
        [SerializeField]
        private Sprite _closeImg;
        
        [SerializeField]
        private TextMeshProUGUI _mainTitleLabel;
        
        [SerializeField]
        private Transform _subGroup;
        
        [SerializeField]
        private BonusSubLevelCompound _subItemPrototype;
        
        private bool _isOpened;
        
        private LocalPool<BonusSubLevelCompound> _pool;

        public void Start() {
            _chooseButton.onClick.AddListener(OnChooseSetButtonClicked);
            _listOpenerButton.onClick.AddListener(OnListOpenerButtonClicked);
        }

        public void UpdateView(BonusSetsXmlStructures.ShortBonusSetInfo shortModel, BonusSetsXmlStructures.FullBonusSetInfo fullModel = null) {
            ShortModel = shortModel;
            FullModel = fullModel;
            // Without a full model there is nothing to expand, so the opener's image is hidden.
            // The button still toggles, but it always asks the pool for zero rows.
            _listOpenerButton.image.enabled = FullModel != null;
            _mainTitleLabel.text = ShortModel.Title;
        }

        public void CloseAllItems() {
            // Collapses only when open, because the opener handler flips the state and a call
            // while closed would open the list instead.
            if (!_isOpened) return;
            OnListOpenerButtonClicked();
            _pool.BusyList.ForEach(level => level.CloseAllItems());
        }
        
        private void OnChooseSetButtonClicked() {
            OnSetClicked?.Invoke(this);
        }

        public void OnListOpenerButtonClicked() {
            _isOpened = !_isOpened;
            _listOpenerButton.image.sprite = _isOpened ? _openImg : _closeImg;
            // For example, opening with three sub-levels gives 3, and closing, or opening without
            // a full model, gives 0.
            var showingAmount = _isOpened && FullModel != null
                ? FullModel.BonusSubLevels.Count
                : 0;
                // The pool is built on the first open and reused after that, so UpdateView never
                // needs the pool to exist.
                _pool ??= new LocalPool<BonusSubLevelCompound>(_subItemPrototype, _subGroup);
                _pool.SetShowingAmount(showingAmount);
                for (var i = 0; i < showingAmount; i++) {
                    _pool.BusyList[i].UpdateView(FullModel.BonusSubLevels[i]);
                    // Plain assignment replaces whatever handler a reused pooled row held before,
                    // so handlers never pile up across opens.
                    _pool.BusyList[i].OnSubLevelClicked = OnSubLevelClicked;
                    _pool.BusyList[i].OnSubSetClicked = OnSubSetClicked;
                    _pool.BusyList[i].gameObject.SetActive(true);
                }
        }
    }
}
