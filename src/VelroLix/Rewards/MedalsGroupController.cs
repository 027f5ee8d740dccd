/*
 * Runs one collapsible medal group in the rewards UI: a header with a title and an open/close
 * button above an OptimizedList that is attached later through SetList. CheckState builds a key
 * from the tab and tab id and restores the saved open state through RewardsModel, so SetList must
 * run first, because SetOpenState shows or hides the list. Each toggle flips the icons, shows or
 * hides the list, saves the state and raises OnButtonOpenClicked. The group also stores filtered
 * left/right medal pairs that callers read back by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.MyUnityUI;
using VelroLix.Common.UI.OptimizedList;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace VelroLix.Rewards
{
    public class MedalsGroupController : MonoBehaviour
    {
        [SerializeField] private RectTransform _headerRectTransform;
        [SerializeField] private UnityEngine.UI.LayoutElement _headerLayout;
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private Button _button;
        [SerializeField] private GameObject _openIcon;
        [SerializeField] private GameObject _closeIcon;
        [SerializeField] private Scrollbar _scrollBar;
        [SerializeField] private MyHorizontalLayoutGroup _titleLayout;

        /// <summary>
        /// Set by CheckState as "{tab}_{tabId}"; for example, tab value X with id 3 gives "X_3".
        /// </summary>
        private string SaveKey;
        private bool _isOpen = true;

        /// <summary>
        /// Last scrollbar visibility Update saw; the header is relaid out only when this value
        /// changes.
        /// </summary>
        private bool _isScrollBarActive = true;

        public Action OnButtonOpenClicked;
        public bool IsOpen => _isOpen;
        public OptimizedList List => _list;
        public RectTransform HeaderRectTransform => _headerRectTransform;
        public RectTransform ListRectTransform => _listRectTransform;
        public UnityEngine.UI.LayoutElement ListLayout => _listLayout;

        private OptimizedList _list;
        private RectTransform _listRectTransform;
        private UnityEngine.UI.LayoutElement _listLayout;

        /// <summary>
        /// Maps a key to a left/right medal pair; Add throws on a duplicate key, so clear the
        /// dictionary before refilling it.
        /// </summary>
        private Dictionary<int, (Medal left, Medal right)> _filteredMedals = new Dictionary<int, (Medal left, Medal right)>();

        private void Start()
        {
            _button.onClick.AddListener(OnOpenCloseButtonClicked);
            // The icons show the opposite action: the open icon is visible while the group is
            // closed.
            _openIcon.SetActive(!_isOpen);
            _closeIcon.SetActive(_isOpen);
        }

        private void Update()
        {
            if (_isScrollBarActive != _scrollBar.gameObject.activeSelf)
            {
                _isScrollBarActive = _scrollBar.gameObject.activeSelf;
                // Right padding is 18 while the scrollbar is visible and 0 otherwise; the
                // immediate rebuild resizes the header in this frame.
                _titleLayout.padding.right = _isScrollBarActive ? 18 : 0;
                LayoutRebuilder.ForceRebuildLayoutImmediate(_headerRectTransform);
            }
        }

        public void SetOpenState(bool value)
        {
            _isOpen = value;
            _openIcon.SetActive(!_isOpen);
            _closeIcon.SetActive(_isOpen);
            // _list is assigned only by SetList, so SetList must be called before this method.
            _list.gameObject.SetActive(_isOpen);
            RewardsModel.SaveMedalTabState(SaveKey, _isOpen);
        }

        private void OnOpenCloseButtonClicked()
        {
            _isOpen = !_isOpen;
            _openIcon.SetActive(!_isOpen);
            _closeIcon.SetActive(_isOpen);
            _list.gameObject.SetActive(_isOpen);
            RewardsModel.SaveMedalTabState(SaveKey, _isOpen);
            // Raised only for button clicks, never by SetOpenState.
            OnButtonOpenClicked?.Invoke();
        }

        public void SetTitle(string label)
        {
            _titleLabel.text = label;
        }

        public void SetList(OptimizedList list)
        {
            _list = list;
            _listRectTransform = list.GetComponent<RectTransform>();
            _listLayout = list.GetComponent<UnityEngine.UI.LayoutElement>();
        }

        public void CheckState(RewardTab tab, int tabId)
        {
            SaveKey = $"{tab}_{tabId}";
            SetOpenState(RewardsModel.GetMedalTabState(SaveKey));
        }

        public void SetHeaderInvisible()
        {
            // Setting both the minimum and preferred height to zero collapses the header in the
            // layout.
            _headerLayout.minHeight = _headerLayout.preferredHeight = 0;
        }

        public void ClearFilteredMedals()
        {
            _filteredMedals.Clear();
        }

        public void AddFilteredMedal(int key, (Medal left, Medal right) pair)
        {
            _filteredMedals.Add(key, pair);
        }

        public int GetFilteredMedalsCount()
        {
            return _filteredMedals.Count;
        }

        public (Medal left, Medal right) GetFilteredMedalsElementAt(int index)
        {
            // ElementAt enumerates the dictionary, so each call takes time linear in the index,
            // and an index outside the range throws.
            return _filteredMedals.ElementAt(index).Value;
        }
    }
}
