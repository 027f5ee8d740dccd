/*
 * Groups every inspector reference the rating tab needs: the title and description labels, the
 * sortable column headers with their arrow images, the row template and its container, the list
 * sizing settings, the clan-member filter toggle, and the total and self summary rows. It holds no
 * logic, and each property just returns its serialized field.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.IslandBuilder.Scripts.RatingTab
{
    public class IslandBuilderRatingTabBindings : MonoBehaviour
    {
        [SerializeField] private RectTransform _selfRectTransform;
        
        [SerializeField] private TextMeshProUGUI _titleLabel;
        [SerializeField] private TextMeshProUGUI _descriptionLabel;
        
        /// <summary>
        /// Clicking these headers sorts by month or by total value. The arrow image of the active
        /// column is tinted red and the other is tinted white.
        /// </summary>
        [SerializeField] private Button _currentMonthHeaderButton;
        [SerializeField] private Button _totalTimeHeaderButton;
        [SerializeField] private Image _currentMonthHeaderArrow;
        [SerializeField] private Image _totalTimeHeaderArrow;
        [SerializeField] private TextMeshProUGUI _placeHeaderLabel;
        [SerializeField] private TextMeshProUGUI _nickHeaderLabel;
        [SerializeField] private TextMeshProUGUI _currentMonthHeaderLabel;
        [SerializeField] private TextMeshProUGUI _totalTimeHeaderLabel;
        
        /// <summary>
        /// Template cloned once per user into the group below. Its rendered height also sets the
        /// row height used to size the list.
        /// </summary>
        [SerializeField] private IslandBuilderUserItem _userItem;
        [SerializeField] private Transform _userItemsGroup;
        /// <summary>
        /// Cap on the rows that count toward the list's minimum height; users beyond this number do
        /// not make the list taller.
        /// </summary>
        [SerializeField] private int _userMaxVisibleCount;
        [SerializeField] private LayoutElement _scrollRectLayoutElement;
        
        /// <summary>
        /// Filled through the string overload, so it shows sums and hides its info button.
        /// </summary>
        [SerializeField] private IslandBuilderUserItem _totalRatingItem;
        [SerializeField] private Toggle _showCurrentMembersCheckbox;
        [SerializeField] private TextMeshProUGUI _showCurrentMembersCheckboxLabel;
        
        [SerializeField] private TextMeshProUGUI _selfRatingLabel;
        /// <summary>
        /// Shows the current player's place, nick and values, with an empty place when the place is
        /// not positive.
        /// </summary>
        [SerializeField] private IslandBuilderUserItem _selfRatingItem;
        
        
        public RectTransform SelfRectTransform => _selfRectTransform;
        
        
        public TextMeshProUGUI TitleLabel => _titleLabel;
        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
        
        public Button CurrentMonthHeaderButton => _currentMonthHeaderButton;
        public Button TotalTimeHeaderButton => _totalTimeHeaderButton;
        
        public Image CurrentMonthHeaderArrow => _currentMonthHeaderArrow;
        public Image TotalTimeHeaderArrow => _totalTimeHeaderArrow;
        
        public TextMeshProUGUI PlaceHeaderLabel => _placeHeaderLabel;
        public TextMeshProUGUI NickHeaderLabel => _nickHeaderLabel;
        public TextMeshProUGUI CurrentMonthHeaderLabel => _currentMonthHeaderLabel;
        public TextMeshProUGUI TotalTimeHeaderLabel => _totalTimeHeaderLabel;
        
        public IslandBuilderUserItem UserItem => _userItem;
        public Transform UserItemsGroup => _userItemsGroup;
        public int UserMaxVisibleCount => _userMaxVisibleCount;
        public LayoutElement ScrollRectLayoutElement => _scrollRectLayoutElement;
        
        public IslandBuilderUserItem TotalRatingItem => _totalRatingItem;
        public Toggle ShowCurrentMembersCheckbox => _showCurrentMembersCheckbox;
        public TextMeshProUGUI ShowCurrentMembersCheckboxLabel => _showCurrentMembersCheckboxLabel;
        
        public TextMeshProUGUI SelfRatingLabel => _selfRatingLabel;
        public IslandBuilderUserItem SelfRatingItem => _selfRatingItem;
    }
}
