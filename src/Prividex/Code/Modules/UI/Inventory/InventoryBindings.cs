/*
 * Holds inspector-assigned references to the inventory screen's widgets and exposes each one as a
 * read-only internal property. The controller fetches this component from its inventory GameObject
 * during Awake, then reads the sort, filter, search and scroll controls from it.
 */
using Prividex.Code.Common.Abstractions.UI.Hints;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Inventory
{
    internal class InventoryBindings : MonoBehaviour
    {
        [SerializeField] private GameObject sortRoot;
        [SerializeField] private Toggle sortToggle;
        [SerializeField] private GameObject itemsContainer;
        [SerializeField] private RectTransform viewport;
        [SerializeField] private Scrollbar scrollbar;
        [SerializeField] private MyScrollRect scrollRect;
        [SerializeField] private TabGroup tabGroup;
        /// <summary>
        /// Start reads each toggle's isOn state and its IItemTagImplementation tag to seed the
        /// model's rarity filters, so every toggle listed here is expected to carry that component.
        /// </summary>
        [SerializeField] private List<Toggle> rarityFilterToggles;
        [SerializeField] private Toggle wholeInventoryFilter;
        [SerializeField] private TMP_InputField searchInput;
        [SerializeField] private Toggle expiryCheckbox;
        [SerializeField] private Button clearFiltersButton;
        [SerializeField] private GameObject capacityHintGameObject;
        [SerializeField] private GameObject itemDummySlotPrefab;
        [SerializeField] private GameObject itemDummiesPoolContainer;

        internal GameObject SortRoot => sortRoot;
        internal Toggle SortToggle => sortToggle;
        internal GameObject ItemsContainer => itemsContainer;
        internal TabGroup TabGroup => tabGroup;

        /// <summary>
        /// Exposed as IEnumerable, so callers get no add or remove methods through this property.
        /// </summary>
        internal IEnumerable<Toggle> RarityFilterToggles => rarityFilterToggles;
        internal Toggle WholeInventoryFilter => wholeInventoryFilter;
        internal TMP_InputField SearchInput => searchInput;
        internal Toggle ExpiryCheckbox => expiryCheckbox;
        internal Button ClearFiltersButton => clearFiltersButton;
        internal GameObject CapacityHintGameObject => capacityHintGameObject;
        /// <summary>
        /// Calls GetComponent on every access instead of caching the result. It therefore returns
        /// whichever ISimpleHintInvoker is on the object at that moment, or null if there is none.
        /// </summary>
        internal ISimpleHintInvoker CapacityHint => capacityHintGameObject.GetComponent<ISimpleHintInvoker>();
        internal RectTransform Viewport => viewport;
        internal Scrollbar Scrollbar => scrollbar;
        internal MyScrollRect ScrollRect => scrollRect;
        internal GameObject ItemDummySlotPrefab => itemDummySlotPrefab;
        internal GameObject ItemDummiesPoolContainer => itemDummiesPoolContainer;
    }
}
