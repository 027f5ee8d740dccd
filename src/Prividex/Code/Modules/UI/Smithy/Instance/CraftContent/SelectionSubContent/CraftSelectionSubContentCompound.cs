/*
 * Drives the smithy's craft-selection panel, which shows either profession instructions or the
 * details of one recipe and sends start or stop crafting requests. Start caches localized
 * templates taken from the bound text fields, wires the buttons and the amount stepper, and
 * creates the lists that ShowRecipe and the stepper handlers use, so it must run before
 * ShowRecipe. ShowRecipe parses the recipe's requirements, fetches item models asynchronously,
 * then fills the panel, rebuilds resource rows and picks a static or ticking time display. The
 * craft, cancel and boost handlers read the recipeData and isCraftByClan stored by the latest
 * ShowRecipe call. While a fetch is pending the UI is blocked, and the isDestroyed flag makes late
 * callbacks return early.
 */
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using static Prividex.Code.Common.UI.NumericStepper;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.Data;
using Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.InstantCraft;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.CraftContent.SelectionSubContent
{
    internal class CraftSelectionSubContentCompound : ConvergedMonoBehaviour
    {
        [SerializeField]
        private CraftSelectionSubContentBindings bindings;

        internal event Action OnCraftStart;
        internal event Action OnCraftCancel;
        internal event Action OnInstantCraftBuy;

        private string recipeTitleFormat;
        private string recipeMasteryFormat;
        private string recipeMyMasteryFormat;
        private string recipeClanMasteryFormat;
        private string resultTitleFormat;
        /// <summary>
        /// Requirements parsed by the latest ShowRecipe; the same list is cleared and refilled, not
        /// replaced.
        /// </summary>
        private List<RequirementData> requirements;
        private IItemModel resultItemModel;
        private string piecesLeftFormat;
        private string currentTimeTextFormat;
        /// <summary>
        /// One shared 0.25 second delay for the in-progress timer, reused on every tick.
        /// </summary>
        private WaitForSeconds wait;
        private string timeLeftForAllFormat;
        private RecipeData recipeData;
        private CraftPathsProvider paths;
        private IXmlLoader xmlLoader;
        /// <summary>
        /// Row objects spawned for the current recipe, kept so the next ShowRecipe can destroy
        /// them.
        /// </summary>
        private List<GameObject> resourceItemGameObjects;
        private List<CraftResourceCompound> resourceItemCompounds;
        private bool isDestroyed;
        private IItemModel instantCraftBuyItemModel;
        /// <summary>
        /// The running timer enumerator, kept so OnEnable can resume it after the object is
        /// reactivated; null when no recipe is in progress.
        /// </summary>
        private IEnumerator inProgressTimesUpdateCoroutine;
        /// <summary>
        /// Localized starting text of the instructions field, kept because ShowInstructions
        /// overwrites the field and falls back to this value.
        /// </summary>
        private string originalInstructionText;
        private bool isCraftByClan;
        private ILocalizationService localizationService;

        protected void Start()
        {
            localizationService = Convergence.Ask<ILocalizationService>();
            paths = Convergence.Ask<CraftPathsProvider>();
            xmlLoader = Convergence.Ask<IXmlLoader>();
            bindings.InstructionsField.gameObject.SetActive(true);
            // The field texts read here are templates with placeholders such as %title% or
            // %mastery%; each is captured once, before any recipe writes over the fields.
            originalInstructionText = localizationService.LocalizeText(bindings.InstructionsField.text);
            bindings.MainPart.SetActive(false);
            bindings.CraftButton.onClick.AddListener(HandleCraftButtonClick);
            bindings.CancelButton.onClick.AddListener(HandleCancelButtonClick);
            bindings.BoostButton.onClick.AddListener(HandleBoostButtonClick);
            // These handlers are added once. The last one updates the resource rows that
            // ShowRecipe keeps in resourceItemCompounds.
            bindings.AmountStepper.OnValueChange += _ => UpdateNotInProgressTimes();
            bindings.AmountStepper.OnValueChange += _ => UpdateResultAmount();
            bindings.AmountStepper.OnValueChange += _ => resourceItemCompounds.ForEach(compound => compound.UpdateAmounts());
            recipeTitleFormat = localizationService.LocalizeText(bindings.RecipeTitleField.text);
            recipeMasteryFormat = localizationService.LocalizeText(bindings.RecipeMasteryField.text);
            recipeMyMasteryFormat = localizationService.LocalizeText(bindings.RecipeMyMasteryField.text);
            recipeClanMasteryFormat = localizationService.LocalizeText(bindings.RecipeClanMasteryField.text);
            resultTitleFormat = localizationService.LocalizeText(bindings.ResultTitleField.text);
            piecesLeftFormat = localizationService.LocalizeText(bindings.PiecesLeftField.text);
            requirements = new List<RequirementData>();
            currentTimeTextFormat = localizationService.LocalizeText(bindings.CurrentTimeField.text);
            wait = new WaitForSeconds(0.25f);
            timeLeftForAllFormat = localizationService.LocalizeText(bindings.TotalTimeField.text);
            resourceItemGameObjects = new List<GameObject>();
            resourceItemCompounds = new List<CraftResourceCompound>();
        }

        private void HandleBoostButtonClick()
        {
            // Opens the instant-craft window and hands it the recipe and a price model whose
            // amount is computed below.
            InstantCraftCompound instantBuyUiInstance = Convergence.Ask<IUiManager>().OpenArbitraryUi(Uis.InstantCraft).GetComponent<InstantCraftCompound>();
            // Price amount is the per-piece price count times the number of pieces being crafted,
            // rounded up, then divided by DivCraft and rounded up again.
            instantCraftBuyItemModel.Amount = (int) Mathf.Ceil(recipeData.ArtPriceCnt * recipeData.CountCraft);
            instantCraftBuyItemModel.Amount = (int) Mathf.Ceil(instantCraftBuyItemModel.Amount / recipeData.DivCraft);
            instantBuyUiInstance.Setup(recipeData, instantCraftBuyItemModel, isCraftByClan);
            // The buy event of the opened window is forwarded as this panel's OnInstantCraftBuy.
            instantBuyUiInstance.OnBuy += () => OnInstantCraftBuy?.Invoke();
        }

        private void HandleCancelButtonClick()
        {
            // Blocks the UI until the stop request answers; both callbacks unblock again.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            // Stop request for the recipe last passed to ShowRecipe, with the clan flag appended
            // only for clan crafting.
            xmlLoader.FetchAsync(paths.StopCraftUrl + "&recipe_id=" + recipeData.Id + (isCraftByClan ? "&craftByClan=1" : ""), xDocument =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                if (isDestroyed)
                {
                    return;
                }

                // An "error" attribute of "0" means success; any other value is a message to show;
                // no attribute or no document means the reply could not be read.
                string errorType = xDocument?.Root?.Attribute("error")?.Value;
                if (errorType == "0")
                {
                    OnCraftCancel?.Invoke();
                }
                else if (errorType != null)
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorType);
                }
                else
                {
                    throw new Exception("Could not send Stop crafting request for recipe id '" + recipeData.RcptId + "', sorry. Server returned null response.");
                }
            }, error =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                throw new Exception("Could not send Stop crafting request for recipe id '" + recipeData.RcptId + "', sorry. Error: " + error);
            });
        }

        private void HandleCraftButtonClick()
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            // Start request sends the stepper's current count, plus clan and temporary-recipe
            // flags only when they apply.
            xmlLoader.FetchAsync(paths.StartCraftUrl + "&recipe_id=" + recipeData.Id + "&count=" + bindings.AmountStepper.GetCurrentValue() + (isCraftByClan ? "&craftByClan=1" : "") + (recipeData.IsTemporary ? "&timeRcp=1" : ""), xDocument =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                if (isDestroyed)
                {
                    return;
                }

                // Same reply rules as the stop request: "0" raises OnCraftStart, other codes are
                // shown, a missing code throws.
                string errorType = xDocument?.Root?.Attribute("error")?.Value;
                if (errorType == "0")
                {
                    OnCraftStart?.Invoke();
                }
                else if (errorType != null)
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorType);
                }
                else
                {
                    throw new Exception("Could not send crafting request for recipe id '" + recipeData.RcptId + "', sorry. Server returned null response.");
                }
            }, error =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                throw new Exception("Could not send crafting request for recipe id '" + recipeData.RcptId + "', sorry. Error: " + error);
            });
        }

        internal void ShowInstructions(ProfessionData data)
        {
            bindings.InstructionsField.gameObject.SetActive(true);
            // Uses the profession description unless the data is null or the description is blank,
            // in which case the cached original text returns.
            bindings.InstructionsField.text = data == null || string.IsNullOrWhiteSpace(data.Description) == true ? originalInstructionText : data.Description;
            bindings.MainPart.SetActive(false);
        }

        internal void ShowRecipe(RecipeData recipeData, IItemModel recipeItemModel, int maximumStackSizeToCraft, bool isCraftByClan)
        {
            this.recipeData = recipeData;
            this.isCraftByClan = isCraftByClan;
            // Stops the previous recipe's timer so it cannot keep writing times for a recipe no
            // longer shown.
            StopAllCoroutines();
            inProgressTimesUpdateCoroutine = null;
            requirements.Clear();
            // Collects every articule id the panel needs: the result, the price item and each
            // requirement, fetched together in one call below.
            List<long> itemArticuleIds = new List<long>();
            itemArticuleIds.Add(recipeData.ResultId);
            itemArticuleIds.Add(recipeData.ArtPrice);
            // Req holds requirements separated by ';', each as "articuleId,needed,have".
            string[] requirementsStringParts = recipeData.Req.Split(';');
            // canCraftAmount starts at the stack cap and shrinks to the fewest whole crafts any
            // resource allows. For example, a cap of 10 with "5,2,7;8,3,20" gives min(10, 7/2=3,
            // 20/3=6) = 3 using integer division.
            int canCraftAmount = maximumStackSizeToCraft;
            foreach (string requirementString in requirementsStringParts)
            {
                string[] requirementParts = requirementString.Split(',');
                RequirementData requirement = new RequirementData();
                requirement.ArticuleId = Convert.ToInt64(requirementParts[0]);
                requirement.NeededAmount = Convert.ToInt32(requirementParts[1]);
                requirement.HaveAmount = Convert.ToInt32(requirementParts[2]);
                itemArticuleIds.Add(requirement.ArticuleId);
                requirements.Add(requirement);
                canCraftAmount = Math.Min(canCraftAmount, requirement.HaveAmount / requirement.NeededAmount);
            }

            // The UI stays blocked until the item models arrive; OnDestroy also unblocks in case
            // the panel dies first.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
            Convergence.Ask<IItemsInfoProvider>().FetchItemModelsForItemArticuleIds(itemArticuleIds.ToArray(), itemModels =>
            {
                Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());

                if (isDestroyed)
                {
                    return;
                }

                // Result and price models are taken as CloneUnmodified copies, and the result one
                // gets its Amount changed by UpdateResultAmount.
                resultItemModel = itemModels.Find(model => model.ArticuleId == recipeData.ResultId)?.CloneUnmodified();
                instantCraftBuyItemModel = itemModels.Find(model => model.ArticuleId == recipeData.ArtPrice).CloneUnmodified();
                if (resultItemModel == null)
                {
                    throw new Exception(string.Format("Cannot find Result item model with Articule id '{0}', sorry.", recipeData.ResultId));
                }

                bindings.InstructionsField.gameObject.SetActive(false);
                bindings.MainPart.SetActive(true);
                // Two object groups swap visibility: crafting parts show when the recipe is in
                // progress or queued, the others only when it is neither.
                bindings.ActiveWhileCrafting.ForEach(obj => obj.SetActive(recipeData.IsInProgress == true || recipeData.IsInQueue == true));
                bindings.ActiveWhileNotCrafting.ForEach(obj => obj.SetActive(recipeData.IsInProgress == false && recipeData.IsInQueue == false));
                bindings.RecipeTitleField.text = recipeTitleFormat.Replace("%color%", ColorUtility.ToHtmlStringRGB(recipeItemModel.Color)).Replace("%title%", recipeData.Title);

                // Clan layouts show separate personal and clan mastery lines instead of the single
                // mastery line.
                if (bindings.IsClanCraft)
                {
                    bindings.RecipeMasteryField.gameObject.SetActive(false);
                    bindings.RecipeMyMasteryField.gameObject.SetActive(true);
                    bindings.RecipeClanMasteryField.gameObject.SetActive(true);
                    bindings.RecipeMyMasteryField.text = recipeMyMasteryFormat.Replace("%mastery%", recipeData.RequiredMastery.ToString());
                    bindings.RecipeClanMasteryField.text = recipeClanMasteryFormat.Replace("%mastery%", recipeData.RequiredClanMastery);
                }
                else
                {
                    bindings.RecipeMasteryField.gameObject.SetActive(true);
                    bindings.RecipeMyMasteryField.gameObject.SetActive(false);
                    bindings.RecipeClanMasteryField.gameObject.SetActive(false);
                    bindings.RecipeMasteryField.text = recipeMasteryFormat.Replace("%mastery%", recipeData.RequiredMastery.ToString());
                }

                bindings.ResultTitleField.text = resultTitleFormat.Replace("%color%", ColorUtility.ToHtmlStringRGB(resultItemModel.Color)).Replace("%title%", resultItemModel.Title);
                bindings.ResultItem.Model = resultItemModel;
                if (recipeData.AreResourcesSufficient)
                {
                    bindings.InsufficientResourcesIndicator.SetActive(false);
                }
                else
                {
                    // The missing-resources warning is hidden while the recipe is already crafting
                    // or queued, even if resources are short.
                    bindings.InsufficientResourcesIndicator.SetActive(recipeData.IsInProgress == false && recipeData.IsInQueue == false);
                }

                bindings.InsufficientMasteryIndicator.SetActive(recipeData.IsMasterySufficient == false);
                // Controls are enabled only when both resources and mastery suffice; otherwise
                // they are dimmed to ControlsNotInteractableAlpha and the stepper is fixed to 1.
                if (recipeData.AreResourcesSufficient && recipeData.IsMasterySufficient)
                {
                    bindings.ControlsInteractivityCanvasGroup.interactable = true;
                    bindings.ControlsInteractivityCanvasGroup.alpha = 1;
                    // The stepper is set without notification, so none of the handlers added in
                    // Start fire here; the result amount and times are updated explicitly below
                    // instead.
                    bindings.AmountStepper.SetValuesWithoutNotify(1, canCraftAmount, 1, 1);
                }
                else
                {
                    bindings.ControlsInteractivityCanvasGroup.interactable = false;
                    bindings.ControlsInteractivityCanvasGroup.alpha = bindings.ControlsNotInteractableAlpha;
                    bindings.AmountStepper.SetValuesWithoutNotify(1, 1, 1, 1);
                }

                UpdateResultAmount();
                // Old resource rows are destroyed and both lists emptied before new rows are
                // built, so the stepper handler never reaches rows from a previous recipe.
                resourceItemGameObjects.ForEach(GameObject.Destroy);
                resourceItemGameObjects.Clear();
                resourceItemCompounds.Clear();
                foreach (RequirementData requirement in requirements)
                {
                    IItemModel resourceItemModel = itemModels.Find(model => model.ArticuleId == requirement.ArticuleId);
                    if (resourceItemModel == null)
                    {
                        // Every requirement must have a fetched model; a missing one throws inside
                        // the fetch callback after the UI was already unblocked.
                        throw new Exception(string.Format("Cannot find Resource item model with Articule id '{0}', sorry.", requirement.ArticuleId));
                    }

                    GameObject resourceItemGameObject = GameObject.Instantiate(bindings.ResourceItemPrefab, bindings.ResourcesContainer.transform);
                    resourceItemGameObjects.Add(resourceItemGameObject);
                    CraftResourceCompound resourceItemCompound = resourceItemGameObject.GetComponent<CraftResourceCompound>();
                    resourceItemCompound.Run();
                    // Each row receives the stepper's GetCurrentValue method rather than a number,
                    // so it reads the live count when the stepper handler calls UpdateAmounts.
                    resourceItemCompound.Setup(resourceItemModel, requirement, bindings.AmountStepper.GetCurrentValue);
                    resourceItemCompounds.Add(resourceItemCompound);
                }

                // In progress or queued recipes show the pieces-left line and server times; only
                // an in-progress recipe gets the ticking timer, so a queued one shows fixed times.
                if (recipeData.IsInProgress == true || recipeData.IsInQueue == true)
                {
                    bindings.PiecesLeftField.gameObject.SetActive(true);
                    UpdateInProgressTime();
                    if (recipeData.IsInProgress == true)
                    {
                        // The enumerator is stored before starting so OnEnable can resume the same
                        // one later.
                        inProgressTimesUpdateCoroutine = InProgressTimesUpdateCoroutine();
                        StartCoroutine(inProgressTimesUpdateCoroutine);
                    }
                }
                else
                {
                    bindings.PiecesLeftField.gameObject.SetActive(false);
                    UpdateNotInProgressTimes();
                }
            });
        }

        private void UpdateInProgressTime()
        {
            // Negative remaining times are clamped to zero before formatting.
            long timeLeftForAll = Math.Max(recipeData.TimeLeftForAll, 0);
            long timeLeftForOne = Math.Max(recipeData.TimeLeftForOne, 0);
            // The timer redraws these fields every tick from the values in recipeData.
            bindings.PiecesLeftField.text = piecesLeftFormat.Replace("%COUNT%", recipeData.CountCraft.ToString());
            bindings.CurrentTimeField.text = currentTimeTextFormat.Replace("%ttl_one%", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(timeLeftForOne)));
            bindings.TotalTimeField.text = timeLeftForAllFormat.Replace("%ttl_all%", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(timeLeftForAll)));
        }

        private void UpdateResultAmount()
        {
            // The result shows ResultAmount per craft times the stepper count, e.g. 2 per craft
            // with a count of 4 shows 8.
            resultItemModel.Amount = recipeData.ResultAmount * bindings.AmountStepper.GetCurrentValue();
        }

        private void UpdateNotInProgressTimes()
        {
            // Before crafting starts, one piece takes Cooldown seconds and the total is Cooldown
            // times the stepper count, e.g. 30 seconds times 4 gives 120 seconds.
            bindings.CurrentTimeField.text = currentTimeTextFormat.Replace("%ttl_one%", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(recipeData.Cooldown)));
            bindings.TotalTimeField.text = timeLeftForAllFormat.Replace("%ttl_all%", localizationService.LocalizeTimeSpanAbbreviated(TimeSpan.FromSeconds(recipeData.Cooldown * bindings.AmountStepper.GetCurrentValue())));
        }

        private IEnumerator InProgressTimesUpdateCoroutine()
        {
            // Loops until stopped by StopAllCoroutines in ShowRecipe, OnEnable or OnDestroy, or by
            // the object being disabled.
            for (;;)
            {
                UpdateInProgressTime();
                yield return wait;
            }
        }

        private void OnEnable()
        {
            // StopAllCoroutines first keeps a second copy from starting; the stored enumerator
            // then resumes where it stopped.
            StopAllCoroutines();
            if (inProgressTimesUpdateCoroutine != null)
            {
                StartCoroutine(inProgressTimesUpdateCoroutine);
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Releases a UI block that a pending fetch may still hold, and marks the panel
            // destroyed so late callbacks return without touching it.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
            StopAllCoroutines();
            isDestroyed = true;
        }
    }

    /// <summary>
    /// One requirement parsed from the recipe's Req string: which item, how many are needed per
    /// craft and how many the player has.
    /// </summary>
    internal class RequirementData
    {
        internal long ArticuleId { get; set; }
        internal int NeededAmount { get; set; }
        internal int HaveAmount { get; set; }
    }
}
