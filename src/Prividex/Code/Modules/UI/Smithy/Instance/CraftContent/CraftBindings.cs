/*
 * Holds the inspector-assigned references for the craft screen's UI and exposes each one to other
 * code through an internal read-only property. The references cover the tab prefab and tab
 * container, the large and compact recipe containers, the recipe scroll parts and viewport, the
 * search field, the filter and option toggles, the broom button, the clock, and the
 * drop-profession controls. It has no logic of its own, and all state stays in the serialized
 * fields set in the editor.
 */
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.UI.MyUnityUI;
using Prividex.Code.Common.UI.Tabs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    /// <summary>
    /// Every property returns the field as assigned in the inspector, so each one is null if that
    /// slot was left empty in the prefab.
    /// </summary>
    internal class CraftBindings : MonoBehaviour
    {
        /// <summary>
        /// The prefab is only handed out through TabPrefab, so any instantiating of tabs happens in
        /// the code that reads it.
        /// </summary>
        [SerializeField] private GameObject tabPrefab;
        [SerializeField] private GameObject tabsContainer;
        [SerializeField] private GameObject largeRecipesContainer;
        [SerializeField] private GameObject compactRecipesContainer;
        [SerializeField] private ScrollRect recipesContainerScrollRect;
        [SerializeField] private Scrollbar recipesContainerScrollBar;
        [SerializeField] private RectTransform recipesViewport;
        [SerializeField] private MyLayoutGroup tabsLayout;
        [SerializeField] private TabGroup tabGroup;
        [SerializeField] private TMP_InputField searchInputField;
        /// <summary>
        /// Holds one toggle per rarity filter. The list is kept private so callers cannot edit it
        /// through the property.
        /// </summary>
        [SerializeField] private List<Toggle> rarityFilterToggles;
        [SerializeField] private Toggle masteryFilter;
        [SerializeField] private Toggle useClanMoneyToggle;
        [SerializeField] private Toggle favoritesFilter;
        [SerializeField] private Toggle inProgressFilter;
        [SerializeField] private Toggle compactListToggle;
        [SerializeField] private Toggle sufficientResourcesFilter;
        /// <summary>
        /// The root object is exposed apart from the toggle itself, so callers can show or hide the
        /// whole row rather than just the toggle.
        /// </summary>
        [SerializeField] private GameObject useClanMoneyToggleRoot;
        [SerializeField] private Button broomButton;
        [SerializeField] private GameObject clockRoot;
        [SerializeField] private TextMeshProUGUI clockTimeTextField;
        [SerializeField] private GameObject dropProfessionRoot;
        [SerializeField] private Button dropProfessionButton;

        internal GameObject TabPrefab => tabPrefab;
        internal GameObject TabsContainer => tabsContainer;
        internal GameObject LargeRecipesContainer => largeRecipesContainer;
        internal GameObject CompactRecipesContainer => compactRecipesContainer;
        internal ScrollRect RecipesContainerScrollRect => recipesContainerScrollRect;
        internal Scrollbar RecipesContainerScrollBar => recipesContainerScrollBar;
        internal RectTransform RecipesViewport => recipesViewport;
        internal MyLayoutGroup TabsLayout => tabsLayout;
        internal TabGroup TabGroup => tabGroup;
        internal TMP_InputField SearchInput => searchInputField;
        /// <summary>
        /// Each call builds a new list with ToList, so callers that add or remove entries do not
        /// change the serialized list. This also means every read allocates.
        /// </summary>
        internal ICollection<Toggle> RarityFilterToggles => rarityFilterToggles.ToList();
        internal Toggle MasteryFilter => masteryFilter;
        internal GameObject UseClanMoneyToggleRoot => useClanMoneyToggleRoot;
        internal Toggle UseClanMoneyToggle => useClanMoneyToggle;
        internal Toggle FavoritesFilter => favoritesFilter;
        internal Toggle InProgressFilter => inProgressFilter;
        internal Toggle CompactListToggle => compactListToggle;
        internal Toggle SufficientResourcesFilter => sufficientResourcesFilter;
        internal Button BroomButton => broomButton;
        internal GameObject ClockRoot => clockRoot;
        internal TextMeshProUGUI ClockTimeTextField => clockTimeTextField;
        internal GameObject DropProfessionRoot => dropProfessionRoot;
        internal Button DropProfessionButton => dropProfessionButton;
    }
}
