/*
 * Runs the seal-application form. It opens the UI, loads the player's seals from the inventory
 * transceiver, lets the user pick a seal and a seal count, and, when sending to another player, an
 * amount of money. It then commits the choice as a URL request. The form is opened either from an
 * item or from a chat context-menu action carrying a target player, and both paths meet in
 * InnerShow. InnerShow keeps its working state (chosen seal, money cap, after-tax value) in locals
 * shared by its nested functions and stepper handlers. The UI stays hidden until the asynchronous
 * load returns, and results for a form that was closed or replaced in the meantime are dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.UI.Dropdown;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using VelroLix;
using VelroLix.Chat;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class ApplySealCompound : AbstractFormCompound, IApplySeal
    {
        /// <summary>
        /// Stream of chat context-menu actions; Start subscribes to it so that a StampApply action
        /// opens this form for the action's target player.
        /// </summary>
        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue chatContextMenuActions;
        
        private IItemsFactory itemsFactory;
        private IItemModelsFactory itemModelsFactory;
        /// <summary>
        /// Fetched once in Start; InnerShow compares its PlayerId with the target id to decide
        /// which tab gets locked.
        /// </summary>
        private IPlayerModel currentPlayerModel;

        /// <summary>
        /// Seal chosen in the open form. InnerShow resets it on each opening, and it is set
        /// directly when only one seal is loaded, or from the selected toggle otherwise. The money
        /// cap, seal count and commit steps all read it.
        /// </summary>
        private IItem activeSeal;

        /// <summary>
        /// Resolves the shared services through Convergence.Ask and wires the chat subscription;
        /// InnerShow relies on UiManager and the other services being set here first.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
            itemsFactory = Convergence.Ask<IItemsFactory>();
            itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
            currentPlayerModel = Convergence.Ask<ICurrentPlayerModelProvider>().GetPlayerModel();

            chatContextMenuActions.OnNext += HandleChatContextMenuActionTrigger;
        }

        private void HandleChatContextMenuActionTrigger(ContextMenuAction action)
        {
            // Other action types are ignored; for StampApply the clicked player's id and nick
            // drive the tab setup and the data load.
            if (action.Type == ContextMenuActionType.StampApply)
            {
                Show(action.Target.Id, action.Target.Nick);
            }
        }

        public void Show(IItemModel itemModel)
        {
            // Id 0 and a null nickname mark the item path: both tabs stay usable and seals are
            // loaded for this item's id.
            InnerShow(itemModel, 0, null);
        }

        public void Show(long targetPlayerId, string targetPlayerNickname)
        {
            InnerShow(null, targetPlayerId, targetPlayerNickname);
        }

        private void InnerShow(IItemModel itemModel, long targetPlayerId, string targetPlayerNickname)
        {
            // The opened instance is also kept in form, so the async callbacks can tell whether
            // Instance still refers to this same opening.
            Instance = UiManager.OpenArbitraryUi(Uis.ApplySeal);
            var form = Instance;

            activeSeal = null;
            long maximumMoney = 0;
            long afterTax = 0;
            
            ApplySealBindings bindings = Instance.GetComponent<ApplySealBindings>();

            // Original tab alphas are read before the branches below dim a tab, so the branches
            // can restore them on whichever tab stays enabled.
            float selfTabAlpha = bindings.SelfToggleCanvasGroup.alpha;
            float themTabAlpha = bindings.ThemToggleCanvasGroup.alpha;
            
            // Hidden until the seal list arrives; the load callback shows it again.
            bindings.UiRoot.SetActive(false);

            void ApplyMaximumMoney()
            {
                // Sets all three steppers to the cap: gold may go up to the cap's gold part,
                // silver and copper keep a 0 to 99 range. The without-notify setters keep this
                // from re-entering ClampMoney.
                MoneyAndCoinsInterconverter.ConvertMoneyToCoins(maximumMoney, out int gold, out int silver, out int copper);
                bindings.GoldStepper.SetValuesWithoutNotify(0, gold, gold, 1);
                bindings.SilverStepper.SetValuesWithoutNotify(0, 99, silver, 1);
                bindings.CopperStepper.SetValuesWithoutNotify(0, 99, copper, 1);
                
                RefreshTax();
            }
            
            bindings.MaximumMoneyButton.onClick.AddListener(ApplyMaximumMoney);

            // The money and target-name section shows only while the "them" tab is on; CommitSeal
            // later reads this visibility to choose the recipient and whether money is sent.
            void UpdateItemForm()
            {
                bindings.TheirRoot.SetActive(bindings.ThemToggle.isOn);
            }

            bindings.ThemToggle.onValueChanged.AddListener(isOn =>
            {
                UpdateItemForm();
            });
            
            void SetupSealsAmount()
            {
                // The cap is three times the seal cost per seal taken, e.g. cost 40 with 2 seals
                // gives 240; the long cast makes the product long arithmetic.
                maximumMoney = (long)activeSeal.Model.CostCoins * bindings.SealsStepper.GetCurrentValue() * 3;
            }

            void ResetMoney()
            {
                // Zeroes the money input after a seal or count change, while taking the gold limit
                // from the new cap.
                MoneyAndCoinsInterconverter.ConvertMoneyToCoins(maximumMoney, out int gold, out int silver, out int copper);
                bindings.GoldStepper.SetValuesWithoutNotify(0, gold, 0, 1);
                bindings.SilverStepper.SetValuesWithoutNotify(0, 99, 0, 1);
                bindings.CopperStepper.SetValuesWithoutNotify(0, 99, 0, 1);

                RefreshTax();
            }

            void ClampMoney()
            {
                long coins = MoneyAndCoinsInterconverter.ConvertCoinsToMoney(
                    bindings.GoldStepper.GetCurrentValue(),
                    bindings.SilverStepper.GetCurrentValue(),
                    bindings.CopperStepper.GetCurrentValue());
                
                // An entry above the cap snaps all three steppers to the cap rather than trimming
                // only the one that changed.
                if (coins > maximumMoney)
                {
                    ApplyMaximumMoney();
                }
            }

            void RefreshTax()
            {
                long coins = MoneyAndCoinsInterconverter.ConvertCoinsToMoney(
                    bindings.GoldStepper.GetCurrentValue(),
                    bindings.SilverStepper.GetCurrentValue(),
                    bindings.CopperStepper.GetCurrentValue());
                
                // Deducts 10% and rounds halves away from zero: 125 gives 125 - 12.5 = 112.5,
                // which is shown and sent as 113.
                afterTax = (long) System.Math.Round(coins - (coins * 0.1), MidpointRounding.AwayFromZero);
                
                bindings.MoneyBar.UpdateFromValues(afterTax, 0, 0, 0);
            }

            // Handlers run in subscription order, so the cap is recomputed before ResetMoney uses
            // it for the gold limit.
            bindings.SealsStepper.OnValueChange += value => SetupSealsAmount();
            bindings.SealsStepper.OnValueChange += value => ResetMoney();
            
            // Clamping is subscribed before RefreshTax, so the tax is computed from the already
            // clamped amount.
            bindings.GoldStepper.OnValueChange += value => ClampMoney();
            bindings.SilverStepper.OnValueChange += value => ClampMoney();
            bindings.CopperStepper.OnValueChange += value => ClampMoney();
            
            bindings.GoldStepper.OnValueChange += value => RefreshTax();
            bindings.SilverStepper.OnValueChange += value => RefreshTax();
            bindings.CopperStepper.OnValueChange += value => RefreshTax();

            // Item path: self is preselected and both tabs and the name input stay editable.
            if (targetPlayerId == 0)
            {
                bindings.SelfToggle.isOn = true;
                bindings.SelfToggle.interactable = true;
                bindings.SelfToggleCanvasGroup.interactable = true;
                bindings.SelfToggleCanvasGroup.alpha = selfTabAlpha;
                bindings.ThemToggle.isOn = false;
                bindings.ThemToggle.interactable = true;
                bindings.ThemToggleCanvasGroup.interactable = true;
                bindings.ThemToggleCanvasGroup.alpha = themTabAlpha;
                bindings.TargetPlayerNameInput.interactable = true;
            }
            else if (targetPlayerId == currentPlayerModel.PlayerId)
            {
                // Targeting oneself: the "them" tab is locked and dimmed to
                // NotInteractableToggleAlpha, and the name is fixed to the player's own nickname.
                bindings.SelfToggle.isOn = true;
                bindings.SelfToggle.interactable = true;
                bindings.SelfToggleCanvasGroup.interactable = true;
                bindings.SelfToggleCanvasGroup.alpha = selfTabAlpha;
                bindings.ThemToggle.isOn = false;
                bindings.ThemToggle.interactable = false;
                bindings.ThemToggleCanvasGroup.interactable = false;
                bindings.ThemToggleCanvasGroup.alpha = bindings.NotInteractableToggleAlpha;
                bindings.TargetPlayerNameInput.text = currentPlayerModel.Nickname;
                bindings.TargetPlayerNameInput.interactable = false;
            }
            else
            {
                // Another player from chat: only the "them" tab is allowed, with the name fixed to
                // that player's nickname.
                bindings.SelfToggle.isOn = false;
                bindings.SelfToggle.interactable = false;
                bindings.SelfToggleCanvasGroup.interactable = false;
                bindings.SelfToggleCanvasGroup.alpha = bindings.NotInteractableToggleAlpha;
                bindings.ThemToggle.isOn = true;
                bindings.ThemToggle.interactable = true;
                bindings.ThemToggleCanvasGroup.interactable = true;
                bindings.ThemToggleCanvasGroup.alpha = themTabAlpha;
                bindings.TargetPlayerNameInput.text = targetPlayerNickname;
                bindings.TargetPlayerNameInput.interactable = false;
            }
            
            // Called explicitly because assigning isOn raises onValueChanged only when the value
            // actually changes, which would leave TheirRoot out of step.
            UpdateItemForm();

           Action<IInventoryFullDataRoot> callback = (supplementaryData) =>
            {
                // The load finishes asynchronously, so the form may have been closed or replaced
                // in the meantime; in that case the result is ignored.
                if (Instance == null || Instance != form)
                {
                    return;
                }

                // Still the same opening, but the UI manager may already have closed it.
                if (!UiManager.IsUiInstanceOpen(Instance))
                {
                    return;
                }

                bindings.UiRoot.SetActive(true);
                
                List<IFullItemData> itemDatas = supplementaryData.GetItemDatas();

                // No seals: show the localized notice and close instead of showing an empty list.
                if (!itemDatas.Any())
                {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.no_stamps"));
                    UiManager.CloseUiInstance(Instance);
                    return;
                }

                foreach (IFullItemData itemData in itemDatas)
                {
                    // Each entry gets a fresh model and a pooled item view parented under
                    // SealsContainer.
                    IItemModel itemModel = itemModelsFactory.ProduceEmptyModel();

                    itemModel.PopulateFromFullData(itemData);
                    
                    IItem item = itemsFactory.ProduceRegularItemFromPool(bindings.SealsContainer.transform);

                    item.Model = itemModel;

                    // With several seals, each item joins the toggle group and selecting it
                    // updates the chosen seal; a lone seal becomes active without any toggling.
                    if (itemDatas.Count > 1)
                    {
                        item.Toggling.ToggleGroup = bindings.SealsToggleGroup;
                        item.Toggling.OnValueChange += () =>
                        {
                            if (item.Toggling.ToggleSelected)
                            {
                                UpdateSealName();
                            }
                        };
                    }
                    else
                    {
                        activeSeal = item;
                    }
                }
                
                // Unity's EnsureValidState turns a toggle on when none is and switching off is
                // disallowed, giving UpdateSealName a selection to read; with a single seal,
                // activeSeal is already set.
                bindings.SealsToggleGroup.EnsureValidState();
                UpdateSealName();
            };
            
            // A nickname marks the chat path, loaded for the preset player; the item path loads by
            // the item's id, so itemModel must be non-null there. On error the message is shown
            // and logged, and the form closes only if it is still current.
            if (targetPlayerNickname != null)
            {
                InventoryDataTransceiver.LoadItemsForSealApplicationOnPresetPlayer(callback , (error) => { MessageDisplay.ShowMessage(error); Debug.LogError(error); CloseFormIfCurrent(form); });
            }
            else
            {
                InventoryDataTransceiver.LoadItemsForSealApplication(itemModel.Id, callback , (error) => { MessageDisplay.ShowMessage(error); Debug.LogError(error); CloseFormIfCurrent(form); });
            }

            void UpdateSealName()
            {
                // The first active toggle's parent IItem becomes the seal; if no toggle is active,
                // activeSeal keeps its earlier value.
                List<Toggle> activeToggles = bindings.SealsToggleGroup.ActiveToggles().ToList();
                
                if (activeToggles.Any())
                {
                    Toggle activeToggle = activeToggles.First();
                    IItem item = activeToggle.GetComponentInParent<IItem>();
                    activeSeal = item;
                }

                if (activeSeal == null)
                {
                    Debug.LogError("No active seals found. This is not fatal but not good. Please check.");
                    return;
                }
                
                bindings.SelectedSealTitle.text = activeSeal.Model.Title;

                // Count ranges from 1 to the seal's Amount and starts at 1. It is set without
                // notify, so the cap and then the money reset are run explicitly, in that order.
                bindings.SealsStepper.SetValuesWithoutNotify(1, activeSeal.Model.Amount, 1, 1);
                
                SetupSealsAmount();
                ResetMoney();
            }

            void CommitSeal()
            {
                // The visible "them" section decides the recipient: the typed name if it is shown,
                // otherwise the player's own nickname.
                string targetNickname = bindings.TheirRoot.activeSelf ? bindings.TargetPlayerNameInput.text : currentPlayerModel.Nickname;
                // The request link comes from the seal's custom action whose Acode is "pechatinv".
                string customActionCode = activeSeal.Model.CustomActionsList
                    .Find(actionData => actionData.Acode == "pechatinv").Link;
                long money = 0;

                // Money is sent only to another player and stays 0 for oneself, while afterTax is
                // still sent as RefreshTax last left it.
                if (bindings.TheirRoot.activeSelf)
                {
                    money = MoneyAndCoinsInterconverter.ConvertCoinsToMoney(
                        bindings.GoldStepper.GetCurrentValue(),
                        bindings.SilverStepper.GetCurrentValue(),
                        bindings.CopperStepper.GetCurrentValue());
                }

                // Request URL: the host and the action link, then the escaped nickname, seal id,
                // count, money and after-tax value as query parameters.
                Commit($"{Paths.GetMainHostUrl()}{customActionCode}&param[nick]={Uri.EscapeDataString(targetNickname)}&param[i]={activeSeal.Model.Id.ToString()}&acnt={bindings.SealsStepper.GetCurrentValue().ToString()}&param[money]={money.ToString()}&param[tax]={afterTax.ToString()}");
            }

            bindings.CommitButton.onClick.AddListener(() => CommitSeal());
        }
    }
}
