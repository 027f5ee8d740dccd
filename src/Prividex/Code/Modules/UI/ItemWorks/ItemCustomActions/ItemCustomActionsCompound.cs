/*
 * Shows a pop-up menu of actions for one inventory item, placed next to the mouse cursor.
 * InnerShow opens the menu surface and adds one button per custom action, or a single placeholder
 * button when the item has none but is flagged for destruction. ProcessCommonButtons then sets up
 * trash, put-on/take-off and cancel buttons, and the menu closes at once if nothing visible was
 * enabled. A click either opens a dedicated form picked by the action code, opens a multi-use
 * dialog, or sends the action link to the server. Equip, unequip and link requests show the global
 * preloader until the reply or error arrives, then notify responders. itemModel, bindings,
 * areAnyButtonsPresent and originalPosition are set again on each show.
 */
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.PlayerData;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemTrashingSystem;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemCustomActions
{
    public class ItemCustomActionsCompound : ConvergedMonoBehaviour, IItemCustomActions
    {
        /// <summary>
        /// Placeholder action that carries only a title. ShowForm is false, ManyActions is 0 and
        /// Link is null, so every click branch is skipped and clicking its button only closes the
        /// menu.
        /// </summary>
        private class FakeItemActionData : IItemActionData
        {
            public string Title { get; set; }
            public bool ShowForm => false;
            public string Link => null;
            public int ManyActions => 0;
            public string Acode => null;
            public string UnpackId => null;
            public int Multiplier => 0;
        }

        private IUiManager uiManager;

        private IMainHostNameProvider paths;
        private XmlDataProvider xmlLoader;
        private IRawLocalizationDataProvider localizations;
        private IItemModel itemModel;
        private ItemCustomActionsBindings bindings;
        /// <summary>
        /// Reset at the start of each show and set to true by every button that is made visible;
        /// decides at the end of InnerShow whether to position the menu or close it.
        /// </summary>
        private bool areAnyButtonsPresent;
        /// <summary>
        /// Cursor position captured when the menu opens; Position reads it, including when it runs
        /// later from OnScaleDone.
        /// </summary>
        private Vector3 originalPosition;

        /// <summary>
        /// Services are resolved here once, so a show call made before Start would find uiManager
        /// still null.
        /// </summary>
        private void Start()
        {
            uiManager = Convergence.Ask<IUiManager>();
            paths = Convergence.Ask<IMainHostNameProvider>();
            xmlLoader = Convergence.Ask<XmlDataProvider>();
            localizations = Convergence.Ask<IRawLocalizationDataProvider>();
        }

        public void ShowCustomActionsForItem(IItemModel itemModel)
        {
            InnerShow(itemModel);
        }

        /// <summary>
        /// Order matters: custom buttons first, then common buttons, and only then the
        /// areAnyButtonsPresent check, because both steps can set the flag.
        /// </summary>
        private void InnerShow(IItemModel itemModel)
        {
            areAnyButtonsPresent = false;
            this.itemModel = itemModel;
            // Taken before the surface opens, so the menu is anchored to where the player clicked.
            originalPosition = Input.mousePosition;
            GameObject surface = uiManager.OpenArbitraryUi(Uis.ItemCustomActions);
            bindings = surface.GetComponent<ItemCustomActionsBindings>();
            // Lets the menu be placed again after its scale change finishes, because the size
            // measured right away may not be final yet.
            bindings.OnScaleDone += Position;
            if (itemModel.CustomActionsList.Any())
            {
                areAnyButtonsPresent = true;
                for(int i=0;i<itemModel.CustomActionsList.Count;i++)
                {
                    IItemActionData actionData = itemModel.CustomActionsList[i];
                    // Alternates the prefabs by index: 0 light, 1 dark, 2 light, and so on.
                    MakeCustomButton(actionData, i%2==0);
                }
            }
            else if (itemModel.Destruction)
            {
                areAnyButtonsPresent = true;
                // Items with no custom actions that are marked for destruction get one button with
                // a localized message in place of the actions.
                MakeCustomButton(new FakeItemActionData()
                {
                    Title = localizations.GetLocalizedString("backpack.not_appropriate_items")
                }, true);
            }
            else
            {
                // No custom or placeholder buttons, so the whole custom area is hidden.
                bindings.CustomButtonsRoot.SetActive(false);
            }
            ProcessCommonButtons();
            if (areAnyButtonsPresent)
            {
                Position();
            }
            else
            {
                // No button of any kind was enabled, so the empty menu is closed right after
                // opening.
                Close();
            }
        }

        /// <summary>
        /// Keeps the menu on screen by moving it right or up when the cursor is closer to the left
        /// or bottom edge than the menu's scaled size.
        /// </summary>
        private void Position()
        {
            RectTransform rt = bindings.RectTransform;
            // Rebuilds the layout first so rect.width and rect.height include the buttons added in
            // this show.
            LayoutRebuilder.ForceRebuildLayoutImmediate(rt);
            Vector3 scale = rt.lossyScale;
            Vector3 pos = originalPosition;
            // Example with scale 1: cursor x 100 and width 300 give offsets.x −200; cursor y 50
            // and height 200 give offsets.y 150. Only the x part is truncated to an integer.
            Vector2 offsets = new Vector2((int) (pos.x - (rt.rect.width * scale.x)), -(pos.y - (rt.rect.height * scale.y)));
            if (offsets.x < 0)
            {
                // Continuing the example, pos.x becomes 300, which moves the menu right by the
                // missing 200.
                pos.x -= offsets.x;
            }
            if (offsets.y > 0)
            {
                // Continuing the example, pos.y becomes 200, which moves the menu up by the
                // missing 150.
                pos.y += offsets.y;
            }
            rt.anchoredPosition = pos;
        }

        /// <summary>
        /// Creates one button under the custom container, with the prefab picked by isLight, and
        /// labels it with the action title.
        /// </summary>
        private void MakeCustomButton(IItemActionData actionData, bool isLight)
        {
            ItemCustomActionButtonBindings customButtonBindings = Instantiate(isLight ? bindings.LightButtonPrefab : bindings.DarkButtonPrefab,
                bindings.CustomButtonsContainer.transform);
            customButtonBindings.LabelField.text = actionData.Title;
            // The listener captures actionData and reads itemModel when it runs, so it acts on the
            // item that is current at click time.
            customButtonBindings.OnClick.AddListener(() =>
            {
                // A form opens only when ShowForm is set and Acode is not blank. Any code not
                // listed below falls to the default case and is sent as a plain link request.
                if (actionData.ShowForm && !string.IsNullOrWhiteSpace(actionData.Acode))
                {
                    switch (actionData.Acode)
                    {
                        case "enchant":
                        {
                            Convergence.Ask<IApplyRuneToItem>().Show(actionData, itemModel.BaseSlotId);
                            // Every form case also closes the ActionsUiSystem instances, so only
                            // the new form stays open.
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "rune_out":
                        {
                            Convergence.Ask<IPickRuneOut>().Show(actionData);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "uugrune":
                        {
                            Convergence.Ask<IDestroyItemRune>().Show(actionData);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "pastegem":
                        {
                            Convergence.Ask<IEncrustItem>().Show(actionData, itemModel.BaseSlotId, itemModel.EncrustationSlotId);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "gemgetout":
                        {
                            Convergence.Ask<IPickGemOut>().Show(actionData);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "sharpen":
                        {
                            Convergence.Ask<IEnchantItem>().Show(actionData, itemModel.BaseSlotId);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        // These two codes open the same disenchant form.
                        case "unsrpn":
                        case "sharpen_out":
                        {
                            Convergence.Ask<IDisenchantItem>().Show(actionData);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        // All five improvement codes share one form, which gets the whole item
                        // model.
                        case "itemimpr":
                        case "itemimpr_2":
                        case "itemimpr_r":
                        case "itemimpr_v":
                        case "itemimpr_v2":
                        {
                            Convergence.Ask<IImproveItem>().Show(actionData, itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "random":
                        {
                            Convergence.Ask<IUseKrine>().Show(actionData, itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "unpack":
                        {
                            Convergence.Ask<IUnpackItem>().Show(actionData, itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "pechatinv":
                        {
                            Convergence.Ask<IApplySeal>().Show(itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "giftme":
                        {
                            Convergence.Ask<IGiftAnItem>().Show(itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "transfor":
                        {
                            Convergence.Ask<ITransfor>().Show(actionData, itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        case "murder":
                        {
                            Convergence.Ask<IMurder>().Show(actionData, itemModel);
                            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                            break;
                        }
                        default:
                        {
                            // An unknown form code is treated like a plain link action.
                            SendAction(actionData);
                            break;
                        }
                    }
                }
                else if (actionData.ManyActions > 1)
                {
                    Convergence.Ask<ItemCustomActionMultiInvokerCompound>().ShowInvokerForItemAction(itemModel, actionData);
                }
                else if (!string.IsNullOrWhiteSpace(actionData.Link))
                {
                    // A single-use action that has a link is sent directly. With no link, nothing
                    // is sent and the click only closes the menu.
                    SendAction(actionData);
                }
                // Runs after every branch, so the menu always closes on click, even when a form or
                // dialog has just opened.
                Close();
            });
        }

        private void ProcessCommonButtons()
        {
            // Trash shows for trashable items in the owner's inventory, or for any item with
            // CanDropGift set.
            bool trashButtonExists = (itemModel.CanBeTrashed && itemModel.CheckTag(ItemTags.OwnerInventory)) || itemModel.CanDropGift;
            bindings.TrashButtonHolder.SetActive(trashButtonExists);
            if (trashButtonExists)
            {
                areAnyButtonsPresent = true;
                bindings.TrashButton.onClick.AddListener(HandleTrashButtonTrigger);
            }
            // Only sets areAnyButtonsPresent. No button's visibility depends on this value.
            bool putOrTakeOffButtonExists =
                (itemModel.CheckTag(ItemTags.OwnerInventory) || itemModel.CheckTag(ItemTags.Item_collection)) && (itemModel.CustomActionsList.Any() ||
                                                                                                                  itemModel.Destruction);
            if (putOrTakeOffButtonExists)
            {
                areAnyButtonsPresent = true;
            }
            bool putOnButtonExists = itemModel.CanBeEquipped && itemModel.CheckTag(ItemTags.OwnerInventory);
            bool takeOffButtonExists = itemModel.CanBeUnequipped && itemModel.CheckTag(ItemTags.OwnerPaperdoll);
            // Put on takes priority. When both apply, only put on is wired, because both share one
            // context button, label and holder.
            if (putOnButtonExists)
            {
                areAnyButtonsPresent = true;
                bindings.ContextButtonHolder.SetActive(true);
                bindings.ContextButton.onClick.AddListener(HandlePutOnButtonTrigger);
                bindings.ContextButtonLabel.text = localizations.GetLocalizedString("buttons.put_on");
            }
            else if (takeOffButtonExists)
            {
                areAnyButtonsPresent = true;
                bindings.ContextButtonHolder.SetActive(true);
                bindings.ContextButton.onClick.AddListener(HandleTakeOffButtonTrigger);
                bindings.ContextButtonLabel.text = localizations.GetLocalizedString("buttons.take_off");
            }
            else
            {
                bindings.ContextButtonHolder.SetActive(false);
            }
            // Cancel only closes this menu and leaves the ActionsUiSystem instances open.
            bindings.CancelButton.onClick.AddListener(Close);
        }
        
        /// <summary>
        /// Sends an equip request for one unit of the item and, on success, tells every equip
        /// responder, refreshes the player model and closes both menus.
        /// </summary>
        private void HandlePutOnButtonTrigger()
        {
            IItemMainActionsPathsProvider pathsProvider = Convergence.Ask<IItemMainActionsPathsProvider>();
            ICurrentPlayerModelUpdater currentPlayerModelUpdater = Convergence.Ask<ICurrentPlayerModelUpdater>();
            // The hash is MD5 of the joined string MD5("dress") + MD5(id) + obj_type + MD5(sid).
            // obj_type goes in without hashing, and the same fields are also sent as plain
            // parameters.
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "sid", itemModel.Sid },
                { "amount", 1.ToString() },
                { "obj_id", itemModel.Id.ToString() },
                { "acode", "dress" },
                { "obj_type", itemModel.ObjType },
                { "hash", MD5.FromString(MD5.FromString("dress") + MD5.FromString(itemModel.Id.ToString()) + itemModel.ObjType + MD5.FromString(itemModel.Sid))}
            };
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            xmlLoader.FetchAsync(pathsProvider.GetPathToActionFile(), parameters, xDocument =>
            {
                string errorCode = xDocument?.Root?.Attribute("error")?.Value;
                // Only the exact value "0" counts as success. A missing reply or attribute gives
                // null, which takes the message branch.
                if (errorCode != "0")
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorCode);
                }
                else
                {
                    List<IItemEquipResponder> responders = Convergence.AskAll<IItemEquipResponder>();
                    foreach (IItemEquipResponder responder in responders)
                    {
                        responder.HandleItemEquip(itemModel, 1);
                    }
                    currentPlayerModelUpdater.UpdateCurrentPlayerModel();
                    Close();
                    uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                }
                // Runs for both outcomes and ends the LoadBegin above. Transport failures end it
                // in HandleError.
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
            }, HandleError);
        }

        /// <summary>
        /// Same flow as put on, with acode "undress" and unequip responders. slot_num is sent as a
        /// parameter but is not part of the hash.
        /// </summary>
        private void HandleTakeOffButtonTrigger()
        {
            IItemMainActionsPathsProvider pathsProvider = Convergence.Ask<IItemMainActionsPathsProvider>();
            ICurrentPlayerModelUpdater currentPlayerModelUpdater = Convergence.Ask<ICurrentPlayerModelUpdater>();
            Dictionary<string, string> parameters = new Dictionary<string, string>()
            {
                { "sid", itemModel.Sid },
                { "amount", 1.ToString() },
                { "obj_id", itemModel.Id.ToString() },
                { "acode", "undress" },
                { "obj_type", itemModel.ObjType },
                { "slot_num", itemModel.SlotNumber.ToString() },
                { "hash", MD5.FromString(MD5.FromString("undress") + MD5.FromString(itemModel.Id.ToString()) + itemModel.ObjType + MD5.FromString(itemModel.Sid))}
            };
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            xmlLoader.FetchAsync(pathsProvider.GetPathToActionFile(), parameters, xDocument =>
            {
                string errorCode = xDocument?.Root?.Attribute("error")?.Value;
                if (errorCode != "0")
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorCode);
                }
                else
                {
                    List<IItemUnequipResponder> responders = Convergence.AskAll<IItemUnequipResponder>();
                    foreach(IItemUnequipResponder responder in responders)
                    {
                        responder.HandleItemUnequip(itemModel, 1);
                    }
                    currentPlayerModelUpdater.UpdateCurrentPlayerModel();
                    Close();
                    uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
                }
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
            }, HandleError);
        }

        /// <summary>
        /// Both menus close before the trashing dialog opens. DropGift mode is used whenever
        /// CanDropGift is set, else TrashItem.
        /// </summary>
        private void HandleTrashButtonTrigger()
        {
            Close();
            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
            Convergence.Ask<IItemTrashingSystem>().Show(itemModel, itemModel.CanDropGift ? ItemTrashingModes.DropGift : ItemTrashingModes.TrashItem);
        }

        /// <summary>
        /// Closes only the item action menu. Callers that must also close the ActionsUiSystem do it
        /// themselves.
        /// </summary>
        private void Close()
        {
            uiManager.CloseUiInstancesByType(Uis.ItemCustomActions);
        }

        /// <summary>
        /// Closes the ActionsUiSystem before the request is sent. The URL is the main host URL
        /// joined with the action's relative link.
        /// </summary>
        private void SendAction(IItemActionData actionData)
        {
            uiManager.CloseUiInstancesByType(Uis.ActionsUiSystem);
            Convergence.Ask<IGlobalPreloader>().LoadBegin();
            string link = actionData.Link;
            xmlLoader.FetchAsync(paths.GetMainHostUrl() + link, xDocument =>
            {
                Convergence.Ask<IGlobalPreloader>().LoadEnd();
                string errorCode = xDocument.Root?.Attribute("error")?.Value;
                // Unlike equip and unequip, a missing or blank error attribute counts as success
                // here, as does "0".
                if (string.IsNullOrWhiteSpace(errorCode) || errorCode == "0")
                {
                    Convergence.Ask<ICurrentPlayerModelUpdater>().UpdateCurrentPlayerModel();
                    // On success, the player model is refreshed and every success responder gets
                    // both the item and the action.
                    Convergence.AskAll<IItemCustomActionSuccessResponder>().ForEach(responder => responder.RespondToItemCustomActionSuccess(itemModel, actionData));
                }
                else
                {
                    Convergence.Ask<IMessageDisplay>().ShowMessage(errorCode);
                }
                // Inventory reload responders run after both success and server error, so the item
                // list is rebuilt either way.
                Convergence.AskAll<IInventoryReloadResponder>().ForEach(responder => responder.Reload());
            }, HandleError, false);
        }

        /// <summary>
        /// Shared failure callback for all three request types. It ends the preloader, shows a
        /// localized connection error and logs the raw error text.
        /// </summary>
        private void HandleError(string error)
        {
            Convergence.Ask<IGlobalPreloader>().LoadEnd(); 
            Convergence.Ask<IMessageDisplay>().ShowMessage(Convergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("common.ConnectionError"));
            Debug.LogError(typeof(ItemCustomActionsCompound) + "got error while sending action. Error: " + error);
        }
    }
}
