/*
 * Drives the drill selection panel. Start resolves the services, wires the drill button and
 * stepper, and reads the format templates from the fields' initial text, so it must run before
 * ShowItem. ShowItem fills the panel for one item, keeps only the drills whose colour matches that
 * item, limits the stepper, and starts a 0.25 s ticker that dims the controls and shows the rest
 * countdown while Relax is above zero. A drill click posts the item id with the first N matching
 * drill ids. The reply is shown as a message and OnDrill is raised.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.Smithy.Instance.DrillContent.SelectionSubContent
{
    internal class DrillSelectionSubContentCompound : ConvergedMonoBehaviour
    {
        [SerializeField] private DrillSelectionSubContentBindings bindings;
        private DrillPathsProvider paths;
        private IXmlLoader xmlLoader;
        private string itemTitleFormat;
        private string colorFormat;
        private string drillTimeFormat;
        private string relaxTimeFormat;
        /// <summary>
        /// Cached so each tick of the ticker reuses one instance.
        /// </summary>
        private WaitForSeconds wait;
        private List<Drill> relevantDrillsDatas;
        private string slotsFormat;
        /// <summary>
        /// Set in OnDestroy so that a reply arriving later only unblocks the UI and does nothing
        /// else.
        /// </summary>
        private bool isDestroyed;
        private DrillItemData selectedItemData;
        private IRawLocalizationDataProvider localization;
        private IMessageDisplay messageDisplay;

        /// <summary>
        /// Raised both on success ("0") and when the server returns any other error value.
        /// </summary>
        internal event Action OnDrill;
        private DrillDataRoot drillDataRoot;
        private ILocalizationService localizationService;

        private void Start()
        {
            localizationService = Convergence.Ask<ILocalizationService>();
            paths = Convergence.Ask<DrillPathsProvider>();
            xmlLoader = Convergence.Ask<IXmlLoader>();
            localization = Convergence.Ask<IRawLocalizationDataProvider>();
            messageDisplay = Convergence.Ask<IMessageDisplay>();

            bindings.InstructionsField.gameObject.SetActive(true);
            bindings.MainPart.SetActive(false);

            bindings.DrillButton.onClick.AddListener(HandleDrillButtonClick);

            // A stepper change recomputes the total drill time for the new amount.
            bindings.AmountStepper.OnValueChange += _ => UpdateDrillTime();

            // The templates are taken from the fields as laid out, before ShowItem overwrites
            // them. They hold the placeholders %title%, %color%, %slots% and %time%.
            itemTitleFormat = localizationService.LocalizeText(bindings.ItemTitleField.text);
            colorFormat = localizationService.LocalizeText(bindings.ColorField.text);
            slotsFormat = localizationService.LocalizeText(bindings.SlotsField.text);
            drillTimeFormat = localizationService.LocalizeText(bindings.DrillTimeField.text);
            relaxTimeFormat = localizationService.LocalizeText(bindings.RelaxTimeField.text);

            wait = new WaitForSeconds(0.25f);
        }

        internal void ShowItem(DrillItemData selectedItemData, IItemModel itemModelToDrill, IItemModel drillItemModel, DrillDataRoot drillDataRoot)
        {
            // Stops any earlier ticker, so only one runs after the new one starts below.
            StopAllCoroutines();
            this.selectedItemData = selectedItemData;
            this.drillDataRoot = drillDataRoot;
            // The local variable is reassigned, so the Amount set below goes to the returned model
            // and not to the argument.
            drillItemModel = drillItemModel.CloneUnmodified();
            var drills = drillDataRoot.Drills.List.ToList();
            bindings.InstructionsField.gameObject.SetActive(false);
            bindings.MainPart.SetActive(true);
            bindings.ItemToDrill.Model = itemModelToDrill;
            // ToHtmlStringRGB gives hex without '#'; for example, pure red becomes "FF0000".
            bindings.ItemTitleField.text = itemTitleFormat
                .Replace("%color%", ColorUtility.ToHtmlStringRGB(itemModelToDrill.Color))
                .Replace("%title%", itemModelToDrill.Title);
            bindings.ColorField.text = colorFormat.Replace("%color%", selectedItemData.ColorText);
            bindings.SlotsField.text = slotsFormat.Replace("%slots%", selectedItemData.SlotsCount.ToString());
            // Matching drills are kept in server order. That order decides which drills the first
            // N selection takes.
            relevantDrillsDatas = drills.Where(drill => drill.ColorText == selectedItemData.ColorText).ToList();
            if (relevantDrillsDatas.Any())
            {
                bindings.DrillItemGroup.SetActive(true);
                drillItemModel.Amount = relevantDrillsDatas.Count;
                bindings.DrillItem.Model = drillItemModel;
                bindings.NoDrillsIndicator.SetActive(false);
                bindings.DrillTimeField.gameObject.SetActive(true);
                // Sent without notification, so OnValueChange does not fire; UpdateDrillTime is
                // therefore called directly. The upper bound is the smaller of the matching drill
                // count and the slot count, so 5 drills and 2 slots give 2.
                bindings.AmountStepper.SetValuesWithoutNotify(decimal.One, Math.Min(relevantDrillsDatas.Count, selectedItemData.SlotsCount), decimal.One, decimal.One);
                UpdateDrillTime();
            }
            else
            {
                bindings.DrillItemGroup.SetActive(false);
                bindings.NoDrillsIndicator.SetActive(true);
                bindings.DrillTimeField.gameObject.SetActive(false);
                // With no matching drills the stepper is set to zero, so a click would send no
                // drill ids.
                bindings.AmountStepper.SetValuesWithoutNotify(decimal.Zero, decimal.Zero, decimal.Zero, decimal.One);
            }

            StartCoroutine(TickRelaxTime());

            UpdateControlsInteractivity();
            UpdateRelaxTime();
        }

        /// <summary>
        /// Re-reads drillDataRoot.Relax on every tick. It runs at least one tick after a start,
        /// even when Relax is already zero, and exits once Relax is zero or less.
        /// </summary>
        private IEnumerator TickRelaxTime()
        {
            while (true)
            {
                yield return wait;
                UpdateControlsInteractivity();
                UpdateRelaxTime();
                if (drillDataRoot.Relax <= 0)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Taps reach the controls only when the panel is not resting and there is at least one
        /// matching drill. For example, Relax 30 dims and blocks the controls even when drills
        /// match.
        /// </summary>
        private void UpdateControlsInteractivity()
        {
            bool isResting = drillDataRoot.Relax > 0;
            bool canDrill = relevantDrillsDatas.Any();
            bindings.ControlsInteractivityCanvasGroup.blocksRaycasts = !isResting && canDrill;
            bindings.ControlsInteractivityCanvasGroup.alpha =
                isResting || canDrill == false ? bindings.ControlsNotInteractableAlpha : 1f;
        }

        /// <summary>
        /// The countdown is shown only while Relax is above zero.
        /// </summary>
        private void UpdateRelaxTime()
        {
            if (drillDataRoot.Relax > 0)
            {
                bindings.RelaxTimeField.gameObject.SetActive(true);
                bindings.RelaxTimeField.text =
                    relaxTimeFormat.Replace("%time%", localizationService.LocalizeTimeSpanAbbreviated(drillDataRoot.Relax));
            }
            else
            {
                bindings.RelaxTimeField.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Stopping the ticker here keeps it from updating a hidden panel.
        /// </summary>
        internal void ShowInstructions()
        {
            StopAllCoroutines();
            bindings.InstructionsField.gameObject.SetActive(true);
            bindings.MainPart.SetActive(false);
        }

        /// <summary>
        /// Sums the drill times of the first N matching drills. With times 60, 120 and 300 and a
        /// stepper value of 2, the total is 180. A value of 0 gives 0.
        /// </summary>
        private void UpdateDrillTime()
        {
            int totalTime = relevantDrillsDatas
                .Take(bindings.AmountStepper.GetCurrentValue())
                .Sum(drill => drill.DrillTime);
            bindings.DrillTimeField.text = drillTimeFormat.Replace("%time%", localizationService.LocalizeTimeSpanAbbreviated(totalTime));
        }

        private void HandleDrillButtonClick()
        {
            // Every blocker is blocked here and unblocked in both the success and error callbacks.
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());

            string url = paths.DrillActionUrl;
            // Takes the same first N drills as UpdateDrillTime, so the request matches the time
            // shown.
            var drillsIds = relevantDrillsDatas.Take(bindings.AmountStepper.GetCurrentValue()).ToList();
            var parameters = new Dictionary<string, string> { { "item_id", selectedItemData.Id.ToString() } };
            for (var i = 0; i < drillsIds.Count; i++)
            {
                // Index-based keys are unique, so Dictionary.Add never sees a duplicate key here.
                parameters.Add($"drills[{i}]", drillsIds[i].Id);
            }

            xmlLoader.FetchAsync(url, parameters,
                xDocument =>
                {
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    // Unblocking comes before the destroyed check, so the blockers are released
                    // even when the panel is gone.
                    if (isDestroyed)
                    {
                        return;
                    }
                    // "0" means success. Any other non-null value is shown as the message text.
                    // Null, from a missing document, root or attribute, falls through to the
                    // throw.
                    var error = xDocument?.Root?.Attribute("error")?.Value;
                    if (error == "0")
                    {
                        // Falls back to the localized completion text when "msg" is missing or
                        // blank.
                        var messageText = xDocument.Root.Element("msg")?.Value;
                        messageDisplay.ShowMessage(string.IsNullOrWhiteSpace(messageText)
                            ? localization.GetLocalizedString("building.incrustation_complete")
                            : messageText);
                        OnDrill?.Invoke();
                    }
                    else if (error != null)
                    {
                        Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                        OnDrill?.Invoke();
                    }
                    else
                    {
                        throw new Exception($"Could not send drilling request for item id '{selectedItemData.Id.ToString()}', sorry. Server returned null response.");
                    }
                },
                error =>
                {
                    Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
                    throw new Exception($"Could not send drilling request for item id '{selectedItemData.Id.ToString()}', sorry. Error: {error}");
                });
        }

        /// <summary>
        /// Marks the panel destroyed, so a fetch callback that is still pending returns right after
        /// unblocking.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            StopAllCoroutines();
            isDestroyed = true;
        }

        /// <summary>
        /// Unity stops coroutines when the object is disabled, so the ticker restarts here. On
        /// first enable, before any ShowItem, selectedItemData is null and nothing starts.
        /// </summary>
        private void OnEnable()
        {
            if (selectedItemData != null)
            {
                StartCoroutine(TickRelaxTime());
            }
        }
    }
}
