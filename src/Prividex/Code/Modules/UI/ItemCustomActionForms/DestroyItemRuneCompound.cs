/*
 * Runs the rune-removal form. It opens the UI hidden, loads the items whose rune can be destroyed,
 * fills a dropdown with them, and shows the selected item's rune both as a label and as a rune
 * item view. A dictionary maps each dropdown model back to its full data, so the rune data can be
 * reached on selection. Commit sends the selected item's id appended to the action's link. Load
 * results that arrive after the form was closed or replaced are ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.UI.Dropdown;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class DestroyItemRuneCompound : AbstractFormCompound, IDestroyItemRune
    {
        /// <summary>
        /// Rebuilt on each successful load; RefreshItem looks up the selected model here, so
        /// selections must be models added by the callback.
        /// </summary>
        private Dictionary<IItemModel, IFullItemData> itemModelToItemData;

        private void Start()
        {
            XmlLoader = Convergence.Ask<IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show(IItemActionData actionData)
        {
            Instance = UiManager.OpenArbitraryUi(Uis.DestroyRune);
            // Kept in a local so the callback and the error handler can check that Instance is
            // still this opening.
            var form = Instance;

            DestroyItemRuneBindings bindings = Instance.GetComponent<DestroyItemRuneBindings>();
            
            bindings.UiRoot.SetActive(false);

            void RefreshItem(ItemAndTextDropdownItemData itemModelSlotData)
            {
                // The label comes from the selected model's Rune, and the item view from a new
                // model built from the stored rune data.
                IItemRuneModel runeModel = itemModelSlotData.ItemModel.Rune;

                bindings.RuneName.text = runeModel.LabelText;

                IItemModel itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel();

                itemModel.PopulateFromRuneData(itemModelToItemData[itemModelSlotData.ItemModel].RuneData);
                
                bindings.Item.Model = itemModel;
            }
            
            bindings.ItemAndTextDropdown.OnValueChange += RefreshItem;

            void Callback(IInventoryFullDataRoot supplementaryData)
            {
                // The data load may finish after the form has already been closed or replaced, so
                // a stale result is dropped here.
                if (Instance == null || Instance != form)
                {
                    return;
                }

                // Still current, but possibly already closed through the UI manager.
                if (!UiManager.IsUiInstanceOpen(Instance))
                {
                    return;
                }

                List<IFullItemData> itemDatas = supplementaryData.GetItemDatas();

                // Nothing to remove: show the localized notice and close the form.
                if (!itemDatas.Any())
                {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.remove_not_rune_text"));
                    UiManager.CloseUiInstance(Instance);
                    return;
                }

                itemModelToItemData = new Dictionary<IItemModel, IFullItemData>();
                List<ItemAndTextDropdownItemData> itemModelSlotDatas = new List<ItemAndTextDropdownItemData>();

                foreach (IFullItemData itemData in itemDatas)
                {
                    IItemModel itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(itemData);
                    // Titles are converted from HTML to TextMeshPro tags for the dropdown text.
                    itemModelSlotDatas.Add(new ItemAndTextDropdownItemData()
                    {
                        ItemModel = itemModel,
                        Text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title),
                    });
                    itemModelToItemData.Add(itemModel, itemData);
                }

                bindings.ItemAndTextDropdown.DataProvider.SetItemsData(itemModelSlotDatas);
                // The first item is preselected, and RefreshItem is then called directly to fill
                // the rune display for it.
                bindings.ItemAndTextDropdown.SetSelected(itemModelSlotDatas.First());

                bindings.UiRoot.SetActive(true);

                RefreshItem(bindings.ItemAndTextDropdown.GetSelected());
            }

            // Errors are shown and logged; the form closes only if it is still the current one.
            void CallbackOnError(string error)
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);

                CloseFormIfCurrent(form);
            }

            InventoryDataTransceiver.LoadItemsForRuneDestruction(Callback , CallbackOnError);
            
            bindings.CommitButton.onClick.AddListener(() =>
            {
                ItemAndTextDropdownItemData selected = bindings.ItemAndTextDropdown.GetSelected();
                
                // Sends the action link, prefixed by the host URL, with the selected item's id as
                // a parameter.
                Commit($"{Paths.GetMainHostUrl()}{actionData.Link}&param[item_id]={selected.ItemModel.Id.ToString()}");
            });
        }
    }
}
