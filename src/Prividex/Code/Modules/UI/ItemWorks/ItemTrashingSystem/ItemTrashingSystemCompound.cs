/*
 * Opens a window that asks the player how many units of an item to discard, then sends a discard
 * or gift-drop request and reports the result to other components. Start resolves the services, so
 * Show relies on Start having run first. Show stores the item and the mode in fields, and the
 * commit button's handler reads them later to choose the request path and its parameters. The UI
 * is blocked through every IUIBlocker before each request and unblocked in both the response
 * callback and HandleError. A response whose root "error" attribute equals "0" notifies the
 * responders and, for items with a non-blank drop price suffix, refreshes the player model.
 */
using System;
using System.Collections.Generic;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemTrashingSystem;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemTrashingSystem
{
    public class ItemTrashingSystemCompound : ConvergedMonoBehaviour, IItemTrashingSystem
    {
        private IUiManager uiManager;
        private IItemModel itemModel;
        /// <summary>
        /// Set by Show and read by TrashConfirmHandler on click, so a click acts on the values from
        /// the latest Show call.
        /// </summary>
        private ItemTrashingModes mode;
        private XmlDataProvider xmlLoader;
        private IItemMainActionsPathsProvider primaryActionsPaths;
        private IRawLocalizationDataProvider localizationProvider;

        /// <summary>
        /// Looks the services up once; Show and the handlers use these fields without null checks.
        /// </summary>
        private void Start()
        {
            xmlLoader = Convergence.Ask<XmlDataProvider>();
            primaryActionsPaths = Convergence.Ask<IItemMainActionsPathsProvider>();
            uiManager = Convergence.Ask<IUiManager>();
            localizationProvider = Convergence.Ask<IRawLocalizationDataProvider>();
        }
        
        /// <summary>
        /// Keeps the result of CloneUnmodified as the working model, opens the trash window, fills
        /// its title and item view, and wires the commit button to TrashConfirmHandler.
        /// </summary>
        public void Show(IItemModel originalItemModel, ItemTrashingModes mode)
        {
            itemModel = originalItemModel.CloneUnmodified();
            this.mode = mode;

            var ui = uiManager.OpenArbitraryUi(Uis.TrashItemWindow);
            var bindings = ui.GetComponent<ItemTrashingWindowUiBindings>();

            // The localized template gets its %name% placeholder replaced by the item title and
            // its %suffix% placeholder by the drop price suffix.
            bindings.Title.text = localizationProvider.GetLocalizedString("backpack.drop_item_3").
                Replace("%name%", itemModel.Title).Replace("%suffix%", itemModel.DropPriceSuffix);
            bindings.Item.Model = itemModel;
            
            // Only stacks larger than one show the stepper. The lambda reads the stepper value
            // when the button is clicked, not when Show runs. A single item always trashes an
            // amount of 1.
            if (itemModel.Amount > 1)
            {
                bindings.StepperGroup.SetActive(true);
                bindings.Stepper.SetValues(1, itemModel.Amount, 1, 1);

                bindings.CommitButton.onClick.AddListener(() => TrashConfirmHandler(bindings.Stepper.GetCurrentValue()));
            }
            else
            {
                bindings.StepperGroup.SetActive(false);
                bindings.CommitButton.onClick.AddListener(() => TrashConfirmHandler(1));
            }
        }

        /// <summary>
        /// Builds form parameters for the current mode, blocks the UI, and fetches the matching
        /// action path. The callback checks the root "error" attribute of the response.
        /// </summary>
        private void TrashConfirmHandler(int amountToTrash)
        {
            var parameters = new Dictionary<string, string>();
            switch (mode)
            {
                case ItemTrashingModes.TrashItem:
                    parameters.Add("amount", amountToTrash.ToString());
                    parameters.Add("obj_id", itemModel.Id.ToString());
                    parameters.Add("acode", "drop");
                    parameters.Add("obj_type", itemModel.ObjType);
                    NotifyOfStartedAsync();
                    xmlLoader.FetchAsync(primaryActionsPaths.GetPathToActionFile(), parameters, xDocument =>
                        {
                            // A missing document, root or attribute yields null, which also
                            // differs from "0", so it is handled as a failure and that null is
                            // passed to the message display.
                            var errorNode = xDocument?.Root?.Attribute("error")?.Value;
                            if (errorNode != "0")
                            {
                                Convergence.Ask<IMessageDisplay>().ShowMessage(errorNode);
                            }
                            else
                            {
                                var responders = Convergence.AskAll<IItemTrashingResponder>();
                                foreach (var responder in responders)
                                {
                                    // Responders receive a negative delta: trashing 3 units passes
                                    // -3.
                                    responder.HandleItemTrashing(itemModel, -amountToTrash);
                                }

                                // The player model is refreshed only when the item carries a drop
                                // price suffix.
                                if (!string.IsNullOrWhiteSpace(itemModel.DropPriceSuffix))
                                {
                                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                }
                            }
                            // Runs after both branches, pairing with NotifyOfStartedAsync so the
                            // UI is unblocked after an error response too.
                            NotifyOfEndedAsync();
                        },
                        HandleError);
                    break;
                // Gift drops send only the gift id; the amountToTrash argument is not used in this
                // mode.
                case ItemTrashingModes.DropGift:
                    parameters.Add("gift_id", itemModel.Id.ToString());
                    NotifyOfStartedAsync();
                    xmlLoader.FetchAsync(primaryActionsPaths.GetPathToDropGift(), parameters, xDocument =>
                        {
                            var errorNode = xDocument?.Root?.Attribute("error")?.Value;
                            if (errorNode != "0")
                            {
                                Convergence.Ask<IMessageDisplay>().ShowMessage(errorNode);
                            }
                            else
                            {
                                var responders = Convergence.AskAll<IGiftDropResponder>();
                                foreach (var responder in responders)
                                {
                                    responder.RespondToGiftDropping(itemModel);
                                }
                                
                                if (!string.IsNullOrWhiteSpace(itemModel.DropPriceSuffix))
                                {
                                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                                }
                            }
                            NotifyOfEndedAsync();
                        },
                        HandleError);
                    break;
                // An unknown mode throws before any blocking, so the UI is never left blocked by
                // this path.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Fetch failures are only logged. No message is shown to the player and no responders are
        /// called, but the UI is unblocked.
        /// </summary>
        private void HandleError(string error)
        {
            Debug.LogError(typeof(ItemTrashingSystemCompound) + "got error while sending action. Error: " + error);
            NotifyOfEndedAsync();
        }

        /// <summary>
        /// Every registered IUIBlocker is told to block; NotifyOfEndedAsync must follow on every
        /// exit path of a request.
        /// </summary>
        private void NotifyOfStartedAsync()
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.BlockUI());
        }
        
        private void NotifyOfEndedAsync()
        {
            Convergence.AskAll<IUIBlocker>().ForEach(responder => responder.UnblockUI());
        }
    }
}
