/*
 * Inspector-wired references for one shop item prefab, exposed read-only to ShopItemViewExtension
 * and ShopItemsFactory. The getters for interface components call GetComponent on every access
 * rather than caching.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.Items {
    internal class ShopItemExtensionBindings : MonoBehaviour {
        /// <summary>
        /// ShopItemViewExtension.SetHeight writes minHeight here so the item fills one grid row.
        /// </summary>
        [SerializeField] private LayoutElement layoutElement;
        /// <summary>
        /// Shown when the item can be bought; unavailableElements gets the opposite state in
        /// ShopItemViewExtension.Run.
        /// </summary>
        [SerializeField] private List<GameObject> availableElements;
        [SerializeField] private List<GameObject> unavailableElements;
        [SerializeField] private GameObject itemItself;
        [SerializeField] private TextMeshProUGUI availableTitleField;
        [SerializeField] private TextMeshProUGUI unavailableTitleField;
        /// <summary>
        /// Parent of the three money views, hidden when an item has no coin, gem or premium cost at
        /// all.
        /// </summary>
        [SerializeField] private GameObject simpleMoneyRoot;
        /// <summary>
        /// The nominal view shows a single unchanged price, and the was and now views replace it
        /// when the price differs.
        /// </summary>
        [SerializeField] private GameObject simpleMoneyNominalRoot;
        [SerializeField] private GameObject simpleMoneyWasRoot;
        [SerializeField] private GameObject simpleMoneyNowRoot;
        /// <summary>
        /// Badge items go into exactly one of these two containers, chosen per refresh by
        /// ShopUtils.IsLarge.
        /// </summary>
        [SerializeField] private GameObject smallBadgesContainer;
        [SerializeField] private GameObject largeBadgesContainer;
        [SerializeField] private Button hitZone;
        /// <summary>
        /// Optional: ShopItemViewExtension checks it for null before toggling it.
        /// </summary>
        [SerializeField] private GameObject saleIndicator;
        [SerializeField] private TextMeshProUGUI youHaveTextField;
        
        internal LayoutElement LayoutElement => layoutElement;
        /// <summary>
        /// Resolved on each access, so it reflects whatever IItem component is on itemItself at
        /// that moment.
        /// </summary>
        internal IItem ItemItself => itemItself.GetComponent<IItem>();
        internal TextMeshProUGUI AvailableTitleField => availableTitleField;
        internal TextMeshProUGUI UnavailableTitleField => unavailableTitleField;
        internal GameObject SimpleMoneyRoot => simpleMoneyRoot;
        internal GameObject SimpleMoneyNominalRoot => simpleMoneyNominalRoot;
        internal GameObject SimpleMoneyWasRoot => simpleMoneyWasRoot;
        internal GameObject SimpleMoneyNowRoot => simpleMoneyNowRoot;
        /// <summary>
        /// Returns null if the root lacks an IGeneralMoneyView component.
        /// </summary>
        internal IGeneralMoneyView SimpleMoneyWasView => simpleMoneyWasRoot.GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView SimpleMoneyNowView => simpleMoneyNowRoot.GetComponent<IGeneralMoneyView>();
        internal IGeneralMoneyView SimpleMoneyNominalView => simpleMoneyNominalRoot.GetComponent<IGeneralMoneyView>();
        internal GameObject SmallBadgesContainer => smallBadgesContainer;
        internal GameObject LargeBadgesContainer => largeBadgesContainer;
        internal Button HitZone => hitZone;
        internal List<GameObject> AvailableElements => availableElements;
        internal List<GameObject> UnavailableElements => unavailableElements;
        internal GameObject SaleIndicator => saleIndicator;
        internal TextMeshProUGUI YouHaveTextField => youHaveTextField;
    }
}
