/*
 * Holds the inspector references the info tab reads. These are its root transform, its description
 * label, and the tab-button, scroll-view and level-row templates that are cloned per building and
 * per level. It also holds the horizontal layout group, which is disabled after the first frame.
 */
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.InfoTab
{
    public class IslandBuilderInfoTabBindings : MonoBehaviour
    {
        [SerializeField] private RectTransform _selfRectTransform;
        
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        
        [SerializeField] private Tab _tabItem;
        [SerializeField] private RectTransform _tabGroupRectTransform;
        [SerializeField] private HorizontalLayoutGroup _tabGroupHorizontalLayout;
        /// <summary>
        /// Template cloned once per building; the content of each clone holds that building's level
        /// rows.
        /// </summary>
        [SerializeField] private ScrollRect _tabContentItem;        
        [SerializeField] private IslandBuilderBuildingLevelItem _levelItem;
        
        
        public RectTransform SelfRectTransform => _selfRectTransform;
        
        
        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
        
        public Tab TabItem => _tabItem;
        public RectTransform TabGroupRectTransform => _tabGroupRectTransform;
        public HorizontalLayoutGroup TabGroupHorizontalLayout => _tabGroupHorizontalLayout;
        public ScrollRect TabContentItem => _tabContentItem;
        public IslandBuilderBuildingLevelItem LevelItem => _levelItem;
    }
}
