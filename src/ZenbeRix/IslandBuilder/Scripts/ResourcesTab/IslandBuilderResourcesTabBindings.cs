/*
 * Holds the inspector references for the resources tab. These are its root, its title and
 * description labels, the resource row template with the container that rows are cloned into, and
 * the label pairs for the player's own contribution and the clan stock. The tab fills the value
 * labels with strings from the server as they arrive.
 */
using TMPro;
using UnityEngine;

namespace ZenbeRix.IslandBuilder.Scripts.ResourcesTab
{
    public class IslandBuilderResourcesTabBindings : MonoBehaviour
    {
        [SerializeField] private RectTransform _selfRectTransform;
        
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        
        /// <summary>
        /// Template cloned once per resource on every load; earlier clones are destroyed first.
        /// </summary>
        [SerializeField] private IslandBuilderResourceItem _resourcesItem;
        [SerializeField] private Transform _resourcesGroup;

        [SerializeField] private TextMeshProUGUI _addResoursesTitleLabel;
        
        [SerializeField] private TextMeshProUGUI _selfContributionLabel;
        [SerializeField] private TextMeshProUGUI _selfContributionMoneyLabel;
        [SerializeField] private TextMeshProUGUI _clanWalletLabel;
        [SerializeField] private TextMeshProUGUI _clanWalletGroupMoneyLabel;
        
        
        public RectTransform SelfRectTransform => _selfRectTransform;
        
        
        public TextMeshProUGUI TitleLabel => _titleLabel;
        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
        
        public IslandBuilderResourceItem ResourcesItem => _resourcesItem;
        public Transform ResourcesGroup => _resourcesGroup;
        
        public TextMeshProUGUI AddResoursesTitleLabel => _addResoursesTitleLabel;
        
        public TextMeshProUGUI SelfContributionLabel => _selfContributionLabel;
        public TextMeshProUGUI SelfContributionMoneyLabel => _selfContributionMoneyLabel;
        public TextMeshProUGUI ClanWalletLabel => _clanWalletLabel;
        public TextMeshProUGUI ClanWalletGroupMoneyLabel => _clanWalletGroupMoneyLabel;
    }
}
