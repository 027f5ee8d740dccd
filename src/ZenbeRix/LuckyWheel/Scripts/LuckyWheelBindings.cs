/*
 * Holds the inspector-assigned references for one lucky wheel screen and exposes each as a
 * read-only property. The screen's parts are a common container, a sector group with a sector
 * item, the purchase buttons, a background, two win border transforms, title and description
 * labels, a money bar with its content transform, and an ArtMoneyItem. Other scripts read these
 * references but cannot replace them, so the scene or prefab is the only place they are wired.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using Prividex.Code.Common.Abstractions.UI;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelBindings : MonoBehaviour
    {
        [SerializeField]
        private Transform _commonContainer = null;
        [SerializeField]
        private Transform _sectorGroup = null;
        [SerializeField]
        private LuckyWheelSectorController _sectorItem = null;
        /// <summary>
        /// Initialised to default (null) in code. Unity fills a serialized list from scene or
        /// prefab data, so in practice it holds whatever buttons were dragged in, possibly none.
        /// </summary>
        [SerializeField]
        private List<LuckyWheelButtonController> _buttons = default;
        [SerializeField]
        private Image _mainBackground = null;
        [SerializeField]
        private Transform _winBorderUp = null;
        [SerializeField]
        private Transform _winBorderDown = null;
        [SerializeField]
        private TextMeshProUGUI _titleLabel = null;
        [SerializeField]
        private TextMeshProUGUI _descriptionLabel = null;
        [SerializeField]
        private AbstractGeneralMoneyView _moneyBar = null;
        [SerializeField]
        private Transform _moneyBarContent = null;
        /// <summary>
        /// Pairs an image with a label, as defined by ArtMoneyItem.
        /// </summary>
        [SerializeField]
        private ArtMoneyItem _artMoneyItem = null;

        public Transform CommonContainer => _commonContainer;
        public Transform SectorGroup => _sectorGroup;
        public LuckyWheelSectorController SectorItem => _sectorItem;
        public List<LuckyWheelButtonController> Buttons => _buttons;
        public Image MainBackground => _mainBackground;
        public Transform WinBorderUp => _winBorderUp;
        public Transform WinBorderDown => _winBorderDown;
        public TextMeshProUGUI TitleLabel => _titleLabel;
        public TextMeshProUGUI DescriptionLabel => _descriptionLabel;
        public AbstractGeneralMoneyView MoneyBar => _moneyBar;
        public Transform MoneyBarContent => _moneyBarContent;
        public ArtMoneyItem ArtMoneyItem => _artMoneyItem;
    }
}
