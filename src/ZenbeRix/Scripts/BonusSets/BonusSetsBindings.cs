/*
 * Holds the inspector-assigned references for the bonus sets screen and exposes each through a
 * getter-only property, so other code can read them but not replace them. It has no logic of its
 * own. Each property returns its serialized field as assigned in the scene or prefab, or null
 * where nothing was assigned.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.Scripts.BonusSets {
    public class BonusSetsBindings : MonoBehaviour {
        public Transform MainTransform => _mainTransform;
        /// <summary>
        /// The hint, its container object and the container's CanvasGroup are separate references.
        /// The CanvasGroup offers alpha and raycast control apart from activating the container.
        /// </summary>
        public AbstractItemInfoInner ItemHint => _itemHint;
        public GameObject ItemHintContainer => _itemHintContainer;
        public CanvasGroup ItemHintContainerCanvasGroup => _itemHintContainerCanvasGroup;
        public TextMeshProUGUI TitleLabel => _titleLabel;
        public TabGroup TabGroup => _tabGroup;
        /// <summary>
        /// The tab group is reachable through several references split by type, so callers need no
        /// GetComponent lookups.
        /// </summary>
        public RectTransform TabGroupRectTransform => _tabGroupRectTransform;
        public MyHorizontalLayoutGroup TabGroupHorizontalLayout => _tabGroupHorizontalLayout;
        public Tab TabPrototype => _tabPrototype;
        /// <summary>
        /// Unlike the filter toggles, nothing in this class localizes this toggle's label or
        /// attaches a listener to it, so whoever reads these must do both.
        /// </summary>
        public Toggle HasItemFromSetToggle => _hasItemFromSetToggle;
        public TextMeshProUGUI  HasItemFromSetToggleLabel=> _hasItemFromSetToggleLabel;
        public BonusSetsListCompound ListGroup => _listGroup;
        public GameObject DescriptionGroup => _descriptionGroup;
        /// <summary>
        /// Typed as the filter component itself, so a caller can read ActiveToggles and subscribe
        /// to OnTogglesSelected directly.
        /// </summary>
        public BonusSetFiltersGroupCompound FiltersGroup => _filtersGroup;
        public BonusSetsDescriptionItemsCompound ItemsGroup => _itemsGroup;
        public BonusSetsStatsCompound StatsGroup => _statsGroup;

        [SerializeField]
        private Transform _mainTransform;
        
        [SerializeField]
        private AbstractItemInfoInner _itemHint;
        
        [SerializeField]
        private GameObject _itemHintContainer;
        
        [SerializeField]
        private CanvasGroup _itemHintContainerCanvasGroup;
        
        [SerializeField]
        private TextMeshProUGUI _titleLabel;
        
        [SerializeField]
        private TabGroup _tabGroup;
        
        [SerializeField]
        private RectTransform _tabGroupRectTransform;
        
        [SerializeField]
        private MyHorizontalLayoutGroup _tabGroupHorizontalLayout;
        
        [SerializeField]
        private Tab _tabPrototype;
        
        [SerializeField]
        private Toggle _hasItemFromSetToggle;
        
        [SerializeField]
        private TextMeshProUGUI _hasItemFromSetToggleLabel;
        
        [SerializeField]
        private BonusSetsListCompound _listGroup;
        
        [SerializeField]
        private GameObject _descriptionGroup;
        
        [SerializeField]
        private BonusSetFiltersGroupCompound _filtersGroup;
        
        [SerializeField]
        private BonusSetsDescriptionItemsCompound _itemsGroup;
        
        [SerializeField]
        private BonusSetsStatsCompound _statsGroup;
    }
}
