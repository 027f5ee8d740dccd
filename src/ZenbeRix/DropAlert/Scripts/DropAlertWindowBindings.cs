/*
 * Holds the scene references of a drop alert window, assigned in the Unity inspector, and exposes
 * each one through a read-only property. DropAlertWindowController reads them to toggle sections,
 * fill labels, spawn entries and hook up button clicks. Nothing here changes them at runtime.
 */
using ZenbeRix.Common.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.DropAlert.Scripts
{
    public class DropAlertWindowBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI title;
        [SerializeField]
        private TextMeshProUGUI yesButtonLabel;
        [SerializeField]
        private TextMeshProUGUI noButtonLabel;
        [SerializeField]
        private TextMeshProUGUI decorTitle;
        /// <summary>
        /// Each group object is a whole section that the controller shows or hides. All three start
        /// hidden in the controller's Awake and become visible only when the matching setter
        /// receives a non-empty list.
        /// </summary>
        [SerializeField]
        private GameObject customGroup;
        [SerializeField]
        private GameObject itemGroup;
        [SerializeField]
        private GameObject moneyGroup;
        /// <summary>
        /// Content objects are used only for their transforms, as the parents of spawned item,
        /// money and custom entries.
        /// </summary>
        [SerializeField]
        private GameObject customContent;
        [SerializeField]
        private GameObject itemContent;
        [SerializeField]
        private GameObject moneyContent;
        /// <summary>
        /// Acts as a prefab template: the controller registers it with the pool and takes copies
        /// from there, rather than showing this instance itself.
        /// </summary>
        [SerializeField]
        private MoneyItemCompound moneyItem;
        [SerializeField]
        private GameObject commitBtnGroup;
        [SerializeField]
        private GameObject canselBtnGroup;
        [SerializeField]
        private GameObject decorGroup;
        [SerializeField]
        private GameObject decorWinnerArt;
        [SerializeField]
        private Button yesButton;
        [SerializeField]
        private Button noButton;

        public TextMeshProUGUI Title => title;

        public TextMeshProUGUI YesButtonLabel => yesButtonLabel;

        public TextMeshProUGUI NoButtonLabel => noButtonLabel;

        public TextMeshProUGUI DecorTitle => decorTitle;

        public GameObject CustomGroup => customGroup;

        public GameObject ItemGroup => itemGroup;

        public GameObject MoneyGroup => moneyGroup;

        public GameObject CustomContent => customContent;

        public GameObject ItemContent => itemContent;

        public GameObject MoneyContent => moneyContent;

        public MoneyItemCompound MoneyItem => moneyItem;

        public GameObject CommitBtnGroup => commitBtnGroup;

        public GameObject CanselBtnGroup => canselBtnGroup;

        public GameObject DecorGroup => decorGroup;

        public GameObject DecorWinnerArt => decorWinnerArt;

        public Button YesButton => yesButton;

        public Button NoButton => noButton;
    }
}
