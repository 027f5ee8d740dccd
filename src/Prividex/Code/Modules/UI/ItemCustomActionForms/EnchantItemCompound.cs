/*
 * Opens the enchant form hidden and requests items that fit the given base slot, with the same
 * load-then-reveal flow as disenchanting but a single query. A successful load lists each item in
 * the dropdown with the first one selected. If no items come back, a notice is shown and the form
 * closes. Committing sends the action link plus the selected item's id.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms {
    using System;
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
    using UnityEngine;

    internal class EnchantItemCompound : AbstractFormCompound, IEnchantItem {
        private void Start() {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData, int baseSlotId) {
            Instance = UiManager.OpenArbitraryUi(Uis.EnchantItem);
            var form = Instance;
            // Captured by the callbacks; it is assigned in the success callback, which is also its
            // only reader.
            System.Collections.Generic.List<IFullItemData> itemDatas = null;

            var bindings = Instance.GetComponent<EnchantItemBindings>();
            bindings.UiRoot.SetActive(false);
            // Reads the dropdown at click time; with item Id 7 the URL ends in
            // "&param[item_id]=7".
            bindings.CommitButton.onClick.AddListener(() => {
                var selected = bindings.ItemAndTextDropdown.GetSelected();
                Commit(Paths.GetMainHostUrl() + actionData.Link + "&param[item_id]=" + selected.ItemModel.Id);
            });

            // baseSlotId is passed through unchanged, and the transceiver decides which items
            // match it.
            InventoryDataTransceiver.LoadItemsForEnchanting(baseSlotId, OnCompleteInventoryDataRequest, OnInventoryDataTransceivingError);


            void OnCompleteInventoryDataRequest(IInventoryFullDataRoot fullData) {
                // Ignores late replies for an instance that has since been closed or replaced.
                if(Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance)) { return; }

                itemDatas = fullData.GetItemDatas();
                // An empty list closes the form here, so the First() call below always has an
                // entry.
                if(!itemDatas.Any()) {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.itemimpr_not_item"));
                    UiManager.CloseUiInstance(Instance);

                    return;
                }

                var dropdownItemsData = new System.Collections.Generic.List<ItemAndTextDropdownItemData>();

                foreach(var itemData in itemDatas) {
                    // Builds a new model per item from its data, and the dropdown label is the
                    // title with its HTML tags turned into TextMeshPro tags.
                    var itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(itemData);

                    dropdownItemsData.Add(new ItemAndTextDropdownItemData {
                        ItemModel = itemModel,
                        Text      = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                    });
                }

                bindings.ItemAndTextDropdown.DataProvider.SetItemsData(dropdownItemsData);
                bindings.ItemAndTextDropdown.SetSelected(dropdownItemsData.First());
                // The reveal comes last, so the form shows an already populated and preselected
                // dropdown.
                bindings.UiRoot.SetActive(true);
            }
            // The hidden form is closed after an error.
            void OnInventoryDataTransceivingError(string error) {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);
                CloseFormIfCurrent(form);
            }
        }
    }
}
