/*
 * Holds the Inspector-assigned references for one shop window's UI: its title, tab strip, item
 * list, money displays and filter controls. Each private serialized field is exposed through a
 * read-only internal property, so other shop code can read this wiring but cannot reassign it.
 * Nothing here reacts to events or keeps state of its own. Every value comes from the scene or
 * prefab setup, and a field left unassigned there comes back as null through its property.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Shop.Instance
{
	/// <summary>
	/// A component placed on the shop window object. Its fields are filled in the Unity Inspector
	/// rather than in code.
	/// </summary>
	internal class ShopInstanceBindings : MonoBehaviour
	{
		/// <summary>
		/// SerializeField lets Unity save and assign these private fields from the Inspector while
		/// code outside the class still sees only the getters below.
		/// </summary>
		[SerializeField]
		private GameObject allMoneyDisplay;
		[SerializeField]
		private TextMeshProUGUI titleField;
		[SerializeField]
		private GameObject tabPrefab;
		[SerializeField]
		private GameObject tabsContainer;
		[SerializeField]
		private Button tabsUpScrollButton;
		[SerializeField]
		private Button tabsDownScrollButton;
		[SerializeField]
		private TabGroup tabGroup;
		[SerializeField]
		private MyLayoutGroup zatychkaTabsLayout;
		[SerializeField]
		private ContentSizeFitter zatychkaFitter;
		[SerializeField]
		private GameObject playerCoinsRoot;
		[SerializeField]
		private GameObject playerPremiumsRoot;
		[SerializeField]
		private GameObject playerTeethRoot;
		[SerializeField]
		private GameObject itemsContainer;
		[SerializeField]
		private GameObject noItemsIndicator;
		[SerializeField]
		private ScrollRect itemsContainerScrollRect;
		[SerializeField]
		private ScrollRect tabsContainerScrollRect;
		[SerializeField]
		private RectTransform viewport;
		[SerializeField]
		private Button discountsButton;
		[SerializeField]
		private GameObject clanMoneyToggleRoot;
		[SerializeField]
		private GameObject clanMoneyRoot;
		[SerializeField]
		private GameObject playerMoneyRoot;
		[SerializeField]
		private GameObject clanMoneyViewGameObject;
		[SerializeField]
		private Toggle priceFilter;
		[SerializeField]
		private Toggle levelFilter;
		[SerializeField]
		private Toggle useClanMoneyFilter;
		[SerializeField]
		private TMP_InputField searchFilter;
		/// <summary>
		/// The list keeps the order set in the Inspector, and that order is the order callers get
		/// when they iterate the property.
		/// </summary>
		[SerializeField]
		private List<Toggle> rarityFilterToggles;
		[SerializeField]
		private Button clearFiltersButton;
		[SerializeField]
		private Button allMoneyDisplayOpenButton;
		[SerializeField]
		private Button allMoneyDisplayCloseButton;

        internal GameObject AllMoneyDisplay => allMoneyDisplay;

        internal TextMeshProUGUI TitleField => titleField;

        internal GameObject TabPrefab => tabPrefab;

        internal GameObject TabsContainer => tabsContainer;

        internal TabGroup TabGroup => tabGroup;

        internal Button TabsUpScrollButton => tabsUpScrollButton;

        internal Button TabsDownScrollButton => tabsDownScrollButton;

        internal MyLayoutGroup ZatychkaTabsLayout => zatychkaTabsLayout;

        internal ContentSizeFitter ZatychkaFitter => zatychkaFitter;

        internal GameObject PlayerCoinsRoot => playerCoinsRoot;

        internal GameObject PlayerPremiumsRoot => playerPremiumsRoot;

        internal GameObject PlayerTeethRoot => playerTeethRoot;

        internal GameObject ItemsContainer => itemsContainer;

        internal GameObject NoItemsIndicator => noItemsIndicator;

        internal ScrollRect ItemsContainerScrollRect => itemsContainerScrollRect;

        internal ScrollRect TabsContainerScrollRect => tabsContainerScrollRect;

        internal RectTransform Viewport => viewport;

        internal Button DiscountsButton => discountsButton;

        internal Toggle PriceFilter => priceFilter;

        internal Toggle LevelFilter => levelFilter;

        internal GameObject ClanMoneyToggleRoot => clanMoneyToggleRoot;

        internal GameObject ClanMoneyRoot => clanMoneyRoot;
        
        internal GameObject PlayerMoneyRoot => playerMoneyRoot;
        
        /// <summary>
        /// Calls GetComponent on every access instead of caching the result. It returns null when
        /// the referenced object has no component implementing IGeneralMoneyView, and it fails if
        /// the field itself was left unassigned.
        /// </summary>
        internal IGeneralMoneyView ClanMoneyView => clanMoneyViewGameObject.GetComponent<IGeneralMoneyView>();

        internal Toggle UseClanMoneyFilter => useClanMoneyFilter;
	        
        internal TMP_InputField SearchFilter => searchFilter;
	        
        /// <summary>
        /// Exposed as IEnumerable, so callers can loop over the toggles but the property type
        /// offers no way to add or remove them.
        /// </summary>
        internal IEnumerable<Toggle> RarityFilterToggles => rarityFilterToggles;
	        
        /// <summary>
        /// The property name differs from its backing field clearFiltersButton, but both refer to
        /// the same button.
        /// </summary>
        internal Button CleanFiltersButton => clearFiltersButton;
	        
        internal Button AllMoneyDisplayOpenButton => allMoneyDisplayOpenButton;
	        
        internal Button AllMoneyDisplayCloseButton => allMoneyDisplayCloseButton;
    }
}
