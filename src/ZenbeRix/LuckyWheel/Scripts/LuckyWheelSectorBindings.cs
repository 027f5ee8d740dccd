/*
 * Holds the inspector-set references of one sector prefab and exposes them through read-only
 * properties. LuckyWheelSectorController reads these to fill the sector: it picks sprites, clones
 * background pieces, places the prize group and fills the custom prize group.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using TMPro;
using Prividex.Code.Modules.UI.SimpleHint.Abstractions;

namespace ZenbeRix.LuckyWheel.Scripts
{
    public class LuckyWheelSectorBindings : MonoBehaviour
    {
        /// <summary>
        /// Cloned once for every 30 degrees the sector spans beyond the first piece.
        /// </summary>
        [SerializeField]
        private GameObject _backgroundGroup;
        [SerializeField]
        private Image _sectorImage;
        /// <summary>
        /// Indexed by i % 2 from the controller, so at least two sprites are needed.
        /// </summary>
        [SerializeField]
        private List<Sprite> _sectorSprites;

        /// <summary>
        /// Moved to the last sibling and turned by half a sector, so the prize is drawn above the
        /// backgrounds and sits at the sector's middle.
        /// </summary>
        [SerializeField]
        private Transform _prizeGroupTransform;
        /// <summary>
        /// Parent for the pooled regular item shown for art prizes.
        /// </summary>
        [SerializeField]
        private Transform _itemParentTransform;
        [SerializeField]
        private GameObject _customPrizeGroup;
        [SerializeField]
        private AbstractSimpleHintInvoker _customPrizeGroupHint;
        [SerializeField]
        private Image _customPrizeImage;
        /// <summary>
        /// Indexed by the sector's MoneyType - 1.
        /// </summary>
        [SerializeField]
        private List<Sprite> _customPrizeSprites;
        [SerializeField]
        private TextMeshProUGUI _customPrizeCountLabel;

        public GameObject BackgroundGroup => _backgroundGroup;
        public Image SectorImage => _sectorImage;
        public List<Sprite> SectorSprites => _sectorSprites;

        public Transform PrizeGroupTransform => _prizeGroupTransform;
        public Transform ItemParentTransform => _itemParentTransform;
        public GameObject CustomPrizeGroup => _customPrizeGroup;
        public AbstractSimpleHintInvoker CustomPrizeGroupHint => _customPrizeGroupHint;
        public Image CustomPrizeImage => _customPrizeImage;
        public List<Sprite> CustomPrizeSprites => _customPrizeSprites;
        public TextMeshProUGUI CustomPrizeCountLabel => _customPrizeCountLabel;
    }
}
