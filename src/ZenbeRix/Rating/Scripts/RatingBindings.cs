/*
 * Holds references to one rating view's UI objects as private serialized fields assigned in the
 * Unity inspector, and exposes each through a get-only property so other code can read and use
 * them but cannot swap them. It contains no logic of its own: any field left unassigned in the
 * inspector stays null, and its property returns that null.
 */
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;

namespace ZenbeRix.Rating.Scripts
{
    public class RatingBindings : MonoBehaviour
    {
        /// <summary>
        /// Container object and title text at the top of the view.
        /// </summary>
        [SerializeField] private GameObject commonContainer;
        [SerializeField] private TextMeshProUGUI title;

        /// <summary>
        /// Category tab group, its tab and the text under the category tabs.
        /// </summary>
        [SerializeField] private TabGroup categoryTabGroup;
        [SerializeField] private Tab categoryTab;
        [SerializeField] private TextMeshProUGUI contentDescription;

        /// <summary>
        /// Period tabs with separate label texts, so the current and last period captions can be
        /// set independently of the tab objects.
        /// </summary>
        [SerializeField] private TabGroup periodTabGroup;
        [SerializeField] private Tab currentPeriodTab;
        [SerializeField] private Tab lastPeriodTab;
        [SerializeField] private TextMeshProUGUI currentPeriodTabLabel;
        [SerializeField] private TextMeshProUGUI lastPeriodTabLabel;

        /// <summary>
        /// Type tab group, its tab and the rating description text.
        /// </summary>
        [SerializeField] private TabGroup typeTabGroup;
        [SerializeField] private Tab typeTab;
        [SerializeField] private TextMeshProUGUI ratingDescription;

        /// <summary>
        /// Label and value pairs for the time left and the last update time, each pair shown or
        /// hidden through the GameObjects declared below.
        /// </summary>
        [SerializeField] private TextMeshProUGUI timeLeftLabel;
        [SerializeField] private TextMeshProUGUI timeLeftValue;

        [SerializeField] private TextMeshProUGUI timeUpdatedLabel;
        [SerializeField] private TextMeshProUGUI timeUpdatedValue;

        /// <summary>
        /// Toggleable groups: the description block, its time area and the separate time-left and
        /// time-updated rows.
        /// </summary>
        [SerializeField] private GameObject ratingDescriptionGroup;
        [SerializeField] private GameObject ratingDescriptionTimeGO;
        [SerializeField] private GameObject timeLeftGO;
        [SerializeField] private GameObject timeUpdatedGO;

        /// <summary>
        /// Column header texts for number, nick, race and value.
        /// </summary>
        [SerializeField] private TextMeshProUGUI ratingHeaderNum;
        [SerializeField] private TextMeshProUGUI ratingHeaderNick;
        [SerializeField] private TextMeshProUGUI ratingHeaderRace;
        [SerializeField] private TextMeshProUGUI ratingHeaderValue;

        /// <summary>
        /// Scroll view and the object that holds the rating rows.
        /// </summary>
        [SerializeField] private MyScrollRect ratingScrollView;
        [SerializeField] private GameObject ratingContent;

        /// <summary>
        /// Row objects for a regular rating entry and for the player's own entry.
        /// </summary>
        [SerializeField] private GameObject ratingItem;
        [SerializeField] private GameObject playerRatingItem;

        /// <summary>
        /// Expression-bodied getters return the field each time, with no caching or null checks.
        /// </summary>
        public GameObject CommonContainer => commonContainer;
        public TextMeshProUGUI Title => title;
        public TabGroup CategoryTabGroup => categoryTabGroup;
        public Tab CategoryTab => categoryTab;
        public TextMeshProUGUI ContentDescription => contentDescription;
        public TabGroup PeriodTabGroup => periodTabGroup;
        public Tab CurrentPeriodTab => currentPeriodTab;
        public Tab LastPeriodTab => lastPeriodTab;
        public TextMeshProUGUI CurrentPeriodTabLabel => currentPeriodTabLabel;
        public TextMeshProUGUI LastPeriodTabLabel => lastPeriodTabLabel;
        public TabGroup TypeTabGroup => typeTabGroup;
        public Tab TypeTab => typeTab;
        public TextMeshProUGUI RatingDescription => ratingDescription;
        public TextMeshProUGUI TimeLeftLabel => timeLeftLabel;
        public TextMeshProUGUI TimeLeftValue => timeLeftValue;
        public TextMeshProUGUI TimeUpdatedLabel => timeUpdatedLabel;
        public TextMeshProUGUI TimeUpdatedValue => timeUpdatedValue;
        public GameObject RatingDescriptionGroup => ratingDescriptionGroup;
        public GameObject RatingDescriptionTimeGO => ratingDescriptionTimeGO;
        public GameObject TimeLeftGO => timeLeftGO;
        public GameObject TimeUpdatedGO => timeUpdatedGO;
        public TextMeshProUGUI RatingHeaderNum => ratingHeaderNum;
        public TextMeshProUGUI RatingHeaderNick => ratingHeaderNick;
        public TextMeshProUGUI RatingHeaderRace => ratingHeaderRace;
        public TextMeshProUGUI RatingHeaderValue => ratingHeaderValue;
        public MyScrollRect RatingScrollView => ratingScrollView;
        public GameObject RatingContent => ratingContent;
        public GameObject RatingItem => ratingItem;
        public GameObject PlayerRatingItem => playerRatingItem;
    }
}
