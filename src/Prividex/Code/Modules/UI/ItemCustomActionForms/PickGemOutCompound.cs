/*
 * Shows a form for removing a gem from an item. It opens the PickGemOut UI, loads eligible items
 * from the inventory service, and fills an item dropdown whose selection drives a second dropdown
 * listing that item's gems. itemModelToItemData links each item row to its full data, so the gem
 * list can be rebuilt whenever the selection changes. The commit URL is built from both selections
 * at click time, and Show relies on services that Start resolves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Prividex.Code.Abstractions.XmlLoader;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemCustomActionForms;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    internal class PickGemOutCompound : AbstractFormCompound, IPickGemOut
    {
        /// <summary>
        /// Keys are the model objects placed in the item dropdown rows; the map is rebuilt on each
        /// successful load and read by DisplayGems.
        /// </summary>
        [NotNull]
	    private Dictionary<IItemModel, IFullItemData> itemModelToItemData;
        
        /// <summary>
        /// Must run before Show, since Show and its callbacks use every service resolved here.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();
        }

        public void Show([NotNull] IItemActionData actionData)
        {
            Instance = UiManager.OpenArbitraryUi(Uis.PickGemOut);
            // Captured so the async callbacks can tell whether a later Show has replaced Instance.
            var form = Instance;
            IItemModelsFactory itemModelsFactory = Convergence.Ask<IItemModelsFactory>();
            PickGemOutBindings bindings = Instance.GetComponent<PickGemOutBindings>();
            // Hidden until the load callback has filled the dropdowns.
            bindings.UiRoot.SetActive(false);
            bindings.ItemDropdown.ClearAllItems();
            bindings.ItemDropdown.OnValueChange += _ => DisplayGems();
            // For host H, link L, item id 42 and gem slot 3, the URL is
            // HL&param[item_id]=42&param[slotNumber]=3.
            bindings.CommitButton.onClick.AddListener(() => Commit(
                $"{Paths.GetMainHostUrl()}{actionData.Link}&param[item_id]={bindings.ItemDropdown.GetSelected().ItemModel.Id}&param[slotNumber]={bindings.GemDropdown.GetSelected().ItemModel.SlotNumber}"));

            void DisplayGems()
            {
                bindings.GemDropdown.ClearAllItems();
                // The selected row's ItemModel is the same object used as a key in the load
                // callback, so this lookup finds its full data.
                IFullItemData baseItemData = itemModelToItemData[bindings.ItemDropdown.GetSelected().ItemModel];
                List<ItemAndTextDropdownItemData> gemItemDatas = new List<ItemAndTextDropdownItemData>();
                foreach (IItemEncrustationData gemFullData in baseItemData.GetEncrustationDatas())
                {
                    // Encrustation entries with IncArtId 0 get no gem row.
                    if (gemFullData.IncArtId != 0)
                    {
                        IItemModel gemModel = itemModelsFactory.ProduceEmptyModel();
                        gemModel.PopulateFromEncrustationData(gemFullData);
                        gemItemDatas.Add(new ItemAndTextDropdownItemData
                        {
                            ItemModel = gemModel,
                            Text = HtmlToTextMeshProTagsConverter.Convert(gemModel.Title)
                        });
                    }
                }
                bindings.GemDropdown.DataProvider.SetItemsData(gemItemDatas);
                bindings.GemDropdown.SetSelected(gemItemDatas.First());
                }
            
            InventoryDataTransceiver.LoadItemsForPickingGemOut(data =>
            {
                // Drops a response that arrives after the form was closed or after a later Show
                // opened another instance.
                if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                {
                    return;
                }
                List<IFullItemData> itemDatas = data.GetItemDatas();
                // With no eligible items, the form closes with a localized notice instead of
                // showing empty dropdowns.
                if (!itemDatas.Any())
                {
                    MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.remove_not_gem_text"));
                    UiManager.CloseUiInstance(Instance);
                    return;
                }
                itemModelToItemData = new Dictionary<IItemModel, IFullItemData>();
                List<ItemAndTextDropdownItemData> dropdownDatas = new List<ItemAndTextDropdownItemData>();
                foreach (IFullItemData itemFullData in itemDatas)
                {
                    IItemModel itemModel = itemModelsFactory.ProduceEmptyModel().PopulateFromFullData(itemFullData);
                    dropdownDatas.Add(new ItemAndTextDropdownItemData
                    {
                        ItemModel = itemModel,
                        Text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title)
                    });
                    
                    itemModelToItemData.Add(itemModel, itemFullData);
                }
                
                bindings.ItemDropdown.DataProvider.SetItemsData(dropdownDatas);
                bindings.ItemDropdown.SetSelected(dropdownDatas.First());
                bindings.UiRoot.SetActive(true);
                
                // Called directly so the gem dropdown matches the first item as soon as the form
                // appears.
                DisplayGems();
            }, error =>
            {
                Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                Debug.LogError(error);

                // Passes the form captured at open time rather than Instance, which a later Show
                // may have changed.
                CloseFormIfCurrent(form);
            });
        }
    }
}
