/*
 * One pooled row in the recipe list. Awake caches localized text templates and wires the buttons.
 * Setup fills those templates from a RecipeData, and clicks on the favorite and selection buttons
 * only raise events, leaving any state change to listeners. While a recipe is in progress, a
 * coroutine refreshes the time text every quarter second. OnEnable resumes that stored enumerator
 * after reactivation, and ResetByPool stops it and drops the listeners and data so the pool can
 * hand the row out again. Setup must follow Awake, because the templates it fills are read there.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using com.rensavik.Unity.Pool.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using UnityEngine;
using UnityEngine.UI;

using Math = System.Math;
using TextMeshProUGUI = TMPro.TextMeshProUGUI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent
{
    internal class CraftRecipeCompound : ConvergedMonoBehaviour, IPoolResettable
    {
        [SerializeField]
        private GameObject itemGameObject;
        [SerializeField]
        private GameObject oddIndicator;
        [SerializeField]
        private TextMeshProUGUI titleFieldForSufficientMastery;
        [SerializeField]
        private TextMeshProUGUI titleFieldForInsufficientMastery;
        [SerializeField]
        private TextMeshProUGUI inProgressField;
        [SerializeField]
        private TextMeshProUGUI inQueueField;
        [SerializeField]
        private List<Button> selectionButtons;
        [SerializeField]
        private GameObject temporaryRecipeIcon;
        [SerializeField]
        private GameObject selectionIndicator;
        [SerializeField]
        private Button addToFavoritesButton;
        [SerializeField]
        private Button removeFromFavoritesButton;
        [SerializeField]
        private List<CraftRecipeColor> colorIndicators;

        /// <summary>
        /// Captured from the fields' authored text in Awake, because Setup later overwrites that
        /// text; [r1] and [r2] are replaced on each Setup or refresh.
        /// </summary>
        private string titleTextFormatForSufficientMastery;
        private string titleTextFormatForInsufficientMastery;
        private string inProgressTextFormat;
        private string inQueueTextFormat;
        private IItem item;
        private WaitForSeconds wait;
        /// <summary>
        /// Kept so OnEnable can resume the same enumerator; it stays null unless the recipe is in
        /// progress.
        /// </summary>
        private IEnumerator tickCoroutine;
        /// <summary>
        /// Cached result of the Unity null check, so SetOrderNumber does not repeat it on every
        /// call.
        /// </summary>
        private bool isOddIndicatorNotNull;
        private ILocalizationService localizationService;

        internal RecipeData RecipeData { get; private set; }

        /// <summary>
        /// Listeners receive true for add and false for remove; the row itself never changes
        /// RecipeData.IsFavorite.
        /// </summary>
        internal event IsFavoriteChangeRequest OnIsFavoriteChangeRequested;
        internal event Action OnSelectionButtonClick;

        internal delegate void IsFavoriteChangeRequest(bool shouldBecomeFavorite);

        protected override void Awake()
        {
            base.Awake();

            localizationService = Convergence.Ask<ILocalizationService>();

            titleTextFormatForSufficientMastery = localizationService.LocalizeText(titleFieldForSufficientMastery.text);
            titleTextFormatForInsufficientMastery = localizationService.LocalizeText(titleFieldForInsufficientMastery.text);
            isOddIndicatorNotNull = oddIndicator != null;
            wait = new WaitForSeconds(0.25f);
            inProgressTextFormat = localizationService.LocalizeText(inProgressField.text);
            inQueueTextFormat = localizationService.LocalizeText(inQueueField.text);

            if (itemGameObject != null)
            {
                item = itemGameObject.GetComponent<IItem>();
            }

            addToFavoritesButton.onClick.AddListener(HandleAddToFavoritesButtonClick);
            removeFromFavoritesButton.onClick.AddListener(HandleRemoveFromFavoritesButtonClick);
            // Every selection button raises the same event. The lambda reads the event field at
            // click time, so subscribers added after Awake, or cleared by ResetByPool, are
            // honored.
            selectionButtons.ForEach(button => button.onClick.AddListener(() => { OnSelectionButtonClick?.Invoke(); }));
        }

        private void HandleAddToFavoritesButtonClick()
        {
            OnIsFavoriteChangeRequested?.Invoke(true);
        }

        private void HandleRemoveFromFavoritesButtonClick()
        {
            OnIsFavoriteChangeRequested?.Invoke(false);
        }

        internal void Setup(RecipeData recipeData, IItemModel itemModel)
        {
            // IsGhost below is set on the returned model, not on the argument passed in.
            itemModel = itemModel.CloneCurrentShallow();

            if (recipeData.IsMasterySufficient == false)
            {
                itemModel.IsGhost = true;
            }

            // Only indicators whose TechnicalName equals the recipe color stay active, e.g. Color
            // "red" with indicators "red" and "blue" shows only "red". Temporary recipes show
            // none, and indicators with duplicate names all show.
            colorIndicators.ForEach(color => color.gameObject.SetActive(recipeData.IsTemporary == false && color.TechnicalName == recipeData.Color));
            RecipeData = recipeData;
            if (item != null)
            {
                item.Model = itemModel;
            }

            Color itemModelColor = itemModel.Color;
            string title = RecipeData.Title;
            titleFieldForSufficientMastery.gameObject.SetActive(recipeData.IsMasterySufficient);
            titleFieldForInsufficientMastery.gameObject.SetActive(recipeData.IsMasterySufficient == false);
            // Checked right after SetActive, so only the visible title is filled. [r1] becomes the
            // item color as "#RRGGBB", e.g. pure red gives "#FF0000"; [r2] becomes the title.
            if (titleFieldForSufficientMastery.gameObject.activeSelf)
            {
                titleFieldForSufficientMastery.text = titleTextFormatForSufficientMastery
                    .Replace("[r1]", "#" + ColorUtility.ToHtmlStringRGB(itemModelColor))
                    .Replace("[r2]", title);
            }
            if (titleFieldForInsufficientMastery.gameObject.activeSelf)
            {
                titleFieldForInsufficientMastery.text = titleTextFormatForInsufficientMastery
                    .Replace("[r1]", "#" + ColorUtility.ToHtmlStringRGB(itemModelColor))
                    .Replace("[r2]", title);
            }

            temporaryRecipeIcon.SetActive(RecipeData.IsTemporary);

            // UpdateFavoritesButtons depends on RecipeData, which is assigned above.
            UpdateTimeTexts();
            IndicateSelection(false);
            UpdateFavoritesButtons();

            // Only in-progress recipes tick; queued and idle rows keep the static text set just
            // above.
            if (recipeData.IsInProgress)
            {
                tickCoroutine = Tick();
                StartCoroutine(tickCoroutine);
            }
        }

        internal void SetOrderNumber(int orderNumber)
        {
            if (isOddIndicatorNotNull)
            {
                // Odd numbers show the stripe: 1 and 3 show it, 0 and 2 hide it, and -1 shows it
                // because -1 % 2 is -1.
                oddIndicator.SetActive(orderNumber % 2 != 0);
            }
        }


        /// <summary>
        /// Loops forever and ends only when StopAllCoroutines runs or the GameObject is
        /// deactivated; OnEnable can later resume it.
        /// </summary>
        private IEnumerator Tick()
        {
            while (true)
            {
                yield return wait;
                UpdateTimeTexts();
            }
        }

        private void UpdateTimeTexts()
        {
            if (RecipeData.IsInProgress)
            {
                // Negative remaining time is clamped, e.g. -3 becomes 0, so the text never shows a
                // negative span.
                long timeLeftForAll = Math.Max(RecipeData.TimeLeftForAll, 0L);
                inProgressField.text = inProgressTextFormat
                    .Replace("[r1]", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(timeLeftForAll)))
                    .Replace("[r2]", RecipeData.CountCraft.ToString());

                inProgressField.gameObject.SetActive(true);
                inQueueField.gameObject.SetActive(false);
            }
            else if (RecipeData.IsInQueue)
            {
                // Queued rows show the total duration for all crafts, a fixed value, so they need
                // no ticking.
                inProgressField.gameObject.SetActive(false);
                inQueueField.text = inQueueTextFormat
                    .Replace("[r1]", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(RecipeData.DurationForAll)))
                    .Replace("[r2]", RecipeData.CountCraft.ToString());
                inQueueField.gameObject.SetActive(true);
            }
            else
            {
                inProgressField.gameObject.SetActive(false);
                inQueueField.gameObject.SetActive(false);
            }
        }

        internal void UpdateFavoritesButtons()
        {
            // RecipeData is null after ResetByPool, so a call between reset and the next Setup
            // does nothing.
            if (RecipeData != null)
            {
                // Temporary recipes cannot be added to favorites, but a recipe already marked
                // favorite still offers removal.
                addToFavoritesButton.gameObject.SetActive(RecipeData.IsFavorite == false && RecipeData.IsTemporary == false);
                removeFromFavoritesButton.gameObject.SetActive(RecipeData.IsFavorite);
            }
        }

        internal void IndicateSelection(bool isSelected)
        {
            selectionIndicator.SetActive(isSelected);
        }

        public void ResetByPool()
        {
            StopAllCoroutines();
            // Cleared so the handlers of a previous owner are not called when the pool reuses this
            // row.
            OnSelectionButtonClick = null;
            OnIsFavoriteChangeRequested = null;

            titleFieldForSufficientMastery.text = null;
            titleFieldForInsufficientMastery.text = null;

            // Nulled so that OnEnable after reuse does not resume the previous recipe's tick.
            tickCoroutine = null;

            if (RecipeData != null)
            {
                RecipeData = null;
            }
        }

        private void OnEnable()
        {
            // Stops first so the stored enumerator never runs twice. Resuming it continues from
            // its last yield rather than starting over.
            StopAllCoroutines();
            if (tickCoroutine != null)
            {
                StartCoroutine(tickCoroutine);
            }
        }
    }
}
