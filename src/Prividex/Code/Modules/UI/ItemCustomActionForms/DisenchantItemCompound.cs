/*
 * Opens the disenchant form hidden, picks its message and its item query from the action code, and
 * loads candidate items from the inventory service through two local callbacks. On success each
 * item becomes a dropdown entry, the first is selected and the form is revealed. An empty result
 * shows a notice and closes the form instead. The commit button sends the action link with the
 * chosen item's id appended.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using com.rensavik.Unity.UI.Dropdown;
    using Common.Interfaces;
    using Prividex.Code.Modules.UI.Inventory.Abstractions;
    using Common.Abstractions.UI.ItemCustomActionForms;
    using Common.Abstractions.UI.ItemWorks;
    using Common.Abstractions.UI.ItemWorks.Item;
    using Common.Interfaces.UI.MessageDisplay;
    using Common.UI.Dropdowns.ItemAndText;
    using Common.Utils;
    using Management.Abstractions;
    using TMPro;
    using UnityEngine;

    internal class DisenchantItemCompound : AbstractFormCompound, IDisenchantItem {
        /// <summary>
        /// Show reads UiManager, Paths and the other services assigned here.
        /// </summary>
        private void Start() {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData) {
            Instance = UiManager.OpenArbitraryUi(Uis.DisenchantItem);
            // Instance is a shared field that a later Show overwrites, so the callbacks compare
            // against this local copy to recognise their own form.
            var form = Instance;

            var bindings = Instance.GetComponent<DisenchantItemBindings>();
            // The root stays inactive until the item list arrives, so the form appears only once
            // the dropdown has data.
            bindings.UiRoot.SetActive(false);
            bindings.CommitButton.onClick.AddListener(() => {
                var selected = bindings.ItemAndTextDropdown.GetSelected();
                // The selection is read at click time: with item Id 42 the URL becomes host + link
                // + "&param[item_id]=42". The "&" separator assumes the link already holds a query
                // string.
                Commit(Paths.GetMainHostUrl() + actionData.Link + "&param[item_id]=" + selected.ItemModel.Id);
            });

            // Only these two codes start a load, and they differ in message key and in which
            // inventory query is used. Any other code throws ArgumentOutOfRangeException out of
            // Show after the form has been opened.
            switch (actionData.Acode) {
                case "unsrpn":
                    bindings.MessageField.text = Convergence.Ask<IRawLocalizationDataProvider>()
                                                            .GetLocalizedString("formManager.remove_spell_text");
                    InventoryDataTransceiver.LoadItemsForDisenchanting(OnCompleteInventoryDataRequest, OnInventoryDataTransceivingError);

                    break;

                case "sharpen_out":
                    bindings.MessageField.text = Convergence.Ask<IRawLocalizationDataProvider>()
                                                            .GetLocalizedString("formManager.remove_spell_text_2");
                    InventoryDataTransceiver.LoadItemsForTakingOutEnchantment(OnCompleteInventoryDataRequest, OnInventoryDataTransceivingError);

                    break;

                default: throw new ArgumentOutOfRangeException();
            }


            void OnCompleteInventoryDataRequest(IInventoryFullDataRoot fullData) {
                // The reply can arrive after the form was closed or replaced; touching a closed
                // instance's bindings is skipped.
                if(Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance)) { return; }

                var itemDatas = fullData.GetItemDatas();
                if(!itemDatas.Any()) {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.remove_not_spell_text"));
                    UiManager.CloseUiInstance(Instance);

                    return;
                }

                var dropdownItemsData = new List<ItemAndTextDropdownItemData>();

                foreach(var itemData in itemDatas) {
                    // Each entry gets a fresh model filled from its item data, and its HTML title
                    // is converted to TextMeshPro tags for the label.
                    var itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(itemData);

                    dropdownItemsData.Add(new ItemAndTextDropdownItemData {
                        ItemModel = itemModel,
                        Text      = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                    });
                }

                bindings.ItemAndTextDropdown.DataProvider.SetItemsData(dropdownItemsData);
                // First() cannot fail here because an empty list has already returned above.
                bindings.ItemAndTextDropdown.SetSelected(dropdownItemsData.First());
                bindings.UiRoot.SetActive(true);
            }
            // On error the message and log report it, and the hidden form is closed.
            void OnInventoryDataTransceivingError(string error) {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);
                CloseFormIfCurrent(form);
            }
        }
    }
}
