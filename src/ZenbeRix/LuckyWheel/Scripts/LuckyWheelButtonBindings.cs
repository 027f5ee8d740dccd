/*
 * Collects the inspector-assigned pieces of a single lucky wheel purchase button for
 * LuckyWheelButtonController to drive. The controller writes the title, the price into the money
 * view or the item amount label, and the item model, then recolours the background and adjusts
 * canvas alpha and interactability according to whether the button is blocked.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using ZenbeRix.Common.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelButtonBindings : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI _titleLabel = null;
        [SerializeField]
        private AbstractGeneralMoneyView _moneyView = null;
        /// <summary>
        /// Receives the first model fetched for the id parsed from the model's ArtPic, after which
        /// ItemContainer is activated.
        /// </summary>
        [SerializeField]
        private AbstractItem _item = null;
        [SerializeField]
        private GameObject _itemContainer = null;
        [SerializeField]
        private TextMeshProUGUI _itemAmountLabel = null;
        [SerializeField]
        private Image _backgroundImage = null;
        /// <summary>
        /// Both colours default to white, so blocked and unblocked backgrounds look the same until
        /// the inspector sets them. In that case only the 0.99 versus 1 canvas alpha differs.
        /// </summary>
        [SerializeField]
        private Color _blockedColor = Color.white;
        [SerializeField]
        private Color _unblockedColor = Color.white;
        [SerializeField]
        private CanvasGroup _canvasGroup = null;
        [SerializeField]
        private Button _button = null;
        /// <summary>
        /// Each of these gets the same click handler as the main button and mirrors its
        /// interactable state.
        /// </summary>
        [SerializeField]
        private List<Button> _extraButtonsToRaycastArea = null;
        /// <summary>
        /// Pointer enter and exit on these are forwarded as if they happened on the button itself.
        /// </summary>
        [SerializeField]
        private List<PointerHandlersController> _extraPointersToRaycastArea = null;

        public TextMeshProUGUI TitleLabel => _titleLabel;
        public AbstractGeneralMoneyView MoneyView => _moneyView;
        public AbstractItem Item => _item;
        public GameObject ItemContainer => _itemContainer;
        public TextMeshProUGUI ItemAmountLabel => _itemAmountLabel;
        public Image BackgroundImage => _backgroundImage;
        public Color BlockedColor => _blockedColor;
        public Color UnblockedColor => _unblockedColor;
        public CanvasGroup CanvasGroup => _canvasGroup;
        public Button Button => _button;
        public List<Button> ExtraButtonsToRaycastArea => _extraButtonsToRaycastArea;
        public List<PointerHandlersController> ExtraPointersToRaycastArea => _extraPointersToRaycastArea;
    }
}
