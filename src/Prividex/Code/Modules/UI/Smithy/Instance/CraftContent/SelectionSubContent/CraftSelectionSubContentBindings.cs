/*
 * Holds the inspector-assigned references for the selected-recipe panel and hands them out through
 * getters that contain no logic, apart from ResultItem's component lookup. Nothing is validated
 * here, so a field left unassigned in the inspector only shows up when a caller uses it. The class
 * keeps no state beyond these serialized values and needs no particular call order.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.UI;
using UnityEngine;
using UnityEngine.UI;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.SelectionSubContent
{
    /// <summary>
    /// Serialized references for the selected-recipe panel, exposed read-only to the code that
    /// fills it.
    /// </summary>
    internal class CraftSelectionSubContentBindings : MonoBehaviour
    {
        /// <summary>
        /// Only the inspector sets this flag, since the private field is never written in code, so
        /// its value stays fixed for the object's lifetime.
        /// </summary>
        [SerializeField]
        private bool isClanCraft;
        [SerializeField]
        private GameObject mainPart;
        [SerializeField]
        private TextMeshProUGUI instructionsField;
        [SerializeField]
        private TextMeshProUGUI recipeTitleField;
        [SerializeField]
        private TextMeshProUGUI recipeMasteryField;
        [SerializeField]
        private TextMeshProUGUI recipeMyMasteryField;
        [SerializeField]
        private TextMeshProUGUI recipeClanMasteryField;
        [SerializeField]
        private TextMeshProUGUI resultTitleField;
        [SerializeField]
        private TextMeshProUGUI piecesLeftField;
        [SerializeField]
        private TextMeshProUGUI currentTimeField;
        [SerializeField]
        private TextMeshProUGUI totalTimeField;
        [SerializeField]
        private GameObject resourceItemPrefab;
        [SerializeField]
        private GameObject resourcesContainer;
        [SerializeField]
        private GameObject resultItem;
        [SerializeField]
        private GameObject insufficientResourcesIndicator;
        [SerializeField]
        private GameObject insufficientMasteryIndicator;
        [SerializeField]
        private NumericStepper amountStepper;
        [SerializeField]
        private CanvasGroup controlsInteractivityCanvasGroup;
        /// <summary>
        /// Alpha applied to the controls group when they are not interactable; the inspector limits
        /// it to 0 to 1.
        /// </summary>
        [SerializeField, Range(0f, 1f)]
        private float controlsNotInteractableAlpha;
        [SerializeField]
        private Button craftButton;
        [SerializeField]
        private Button cancelButton;
        [SerializeField]
        private Button boostButton;
        /// <summary>
        /// The two lists are separate serialized fields, and nothing here checks that they are
        /// disjoint, non-empty or free of null entries.
        /// </summary>
        [SerializeField]
        private List<GameObject> activeWhileCrafting;
        [SerializeField]
        private List<GameObject> activeWhileNotCrafting;

        /// <summary>
        /// Each getter returns its field unchanged, with no copy and no null check, so callers
        /// receive exactly what the inspector assigned.
        /// </summary>
        internal bool IsClanCraft
        {
            get { return isClanCraft; }
        }
        internal GameObject MainPart
        {
            get { return mainPart; }
        }
        internal TextMeshProUGUI InstructionsField
        {
            get { return instructionsField; }
        }
        internal TextMeshProUGUI RecipeTitleField
        {
            get { return recipeTitleField; }
        }
        internal TextMeshProUGUI RecipeMasteryField
        {
            get { return recipeMasteryField; }
        }
        internal TextMeshProUGUI RecipeMyMasteryField
        {
            get { return recipeMyMasteryField; }
        }
        internal TextMeshProUGUI RecipeClanMasteryField
        {
            get { return recipeClanMasteryField; }
        }
        internal TextMeshProUGUI ResultTitleField
        {
            get { return resultTitleField; }
        }
        internal TextMeshProUGUI PiecesLeftField
        {
            get { return piecesLeftField; }
        }
        internal TextMeshProUGUI CurrentTimeField
        {
            get { return currentTimeField; }
        }
        internal TextMeshProUGUI TotalTimeField
        {
            get { return totalTimeField; }
        }
        internal GameObject ResourceItemPrefab
        {
            get { return resourceItemPrefab; }
        }
        internal GameObject ResourcesContainer
        {
            get { return resourcesContainer; }
        }
        /// <summary>
        /// Looked up on each access, so the result object must carry an IItem component.
        /// </summary>
        internal IItem ResultItem
        {
            // GetComponent runs on every read and returns the first IItem on that object, so
            // callers that read this often may want to cache the result.
            get { return resultItem.GetComponent<IItem>(); }
        }
        internal GameObject InsufficientResourcesIndicator
        {
            get { return insufficientResourcesIndicator; }
        }
        internal GameObject InsufficientMasteryIndicator
        {
            get { return insufficientMasteryIndicator; }
        }
        internal NumericStepper AmountStepper
        {
            get { return amountStepper; }
        }
        internal CanvasGroup ControlsInteractivityCanvasGroup
        {
            get { return controlsInteractivityCanvasGroup; }
        }
        /// <summary>
        /// RangeAttribute only shapes the inspector slider, so a value written into the serialized
        /// data outside 0 to 1 reaches callers unchanged.
        /// </summary>
        internal float ControlsNotInteractableAlpha
        {
            get { return controlsNotInteractableAlpha; }
        }
        internal Button CraftButton
        {
            get { return craftButton; }
        }
        internal Button CancelButton
        {
            get { return cancelButton; }
        }
        internal Button BoostButton
        {
            get { return boostButton; }
        }
        /// <summary>
        /// Objects shown only while a craft runs; the companion list holds those shown only when
        /// none runs.
        /// </summary>
        internal List<GameObject> ActiveWhileCrafting
        {
            // The serialized list itself is returned, so adding or removing entries through this
            // property changes the component's own data.
            get { return activeWhileCrafting; }
        }
        internal List<GameObject> ActiveWhileNotCrafting
        {
            // The same list-sharing rule applies here, and the same object can appear in both
            // lists because nothing here prevents it.
            get { return activeWhileNotCrafting; }
        }
    }
}
