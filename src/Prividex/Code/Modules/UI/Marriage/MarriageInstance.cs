/*
 * Runs the marriage form. Setup hides the form, caches its services and requests the list of
 * eligible items, and the dropdown is filled and the form shown only when that list arrives
 * non-empty. Commit builds a query from the two nicknames, the wish and the selected item id,
 * sends it through the same XmlDataProvider and shows the server's error or text. An empty list, a
 * connection failure and a successful commit each close all Marriage UI instances through
 * IUiManager. Each request is bracketed by blocker.LoadBegin and LoadEnd, and isDestroyed lets
 * late success callbacks stop once the form is gone.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Interfaces.UI;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Interfaces.UI.MessageDisplay;
using Prividex.Code.Common.UI.Dropdowns.ItemAndText;
using Prividex.Code.Common.Utils;
using Prividex.Code.Common.Xml;
using Prividex.Code.Modules.UI.Management.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Marriage
{
    internal class MarriageInstance : ConvergedMonoBehaviour
    {
        [SerializeField] private MarriageBindings bindings;
        
        private IGlobalPreloader blocker;
        private string nickname;
        private string host;
        private XmlDataProvider xmlProvider;
        /// <summary>
        /// Set in OnDestroy. Success callbacks check it only after calling LoadEnd, so the
        /// preloader is still released when the form no longer exists.
        /// </summary>
        private bool isDestroyed;
        
        /// <summary>
        /// Call this once, right after the instance is opened. host must be assigned before
        /// LoadItems runs, because LoadItems builds its URL from host immediately.
        /// </summary>
        internal void Setup(string targetNick)
        {
            // The form stays hidden until the item list loads. An empty list or a failure closes
            // it without it ever appearing.
            bindings.VisualRoot.SetActive(false);
            this.nickname = targetNick;
            bindings.CommitButton.onClick.AddListener(HandleCommitButtonClick);
            blocker = Convergence.Ask<IGlobalPreloader>();
            host = Convergence.Ask<IMainHostNameProvider>().GetMainHostUrl();
            xmlProvider = Convergence.Ask<XmlDataProvider>();
            LoadItems();
            StartCoroutine(SetupCoroutine());
        }
        
        private IEnumerator SetupCoroutine()
        {
            // The label is written on the next frame rather than inside Setup. The nickname is
            // stored at once, in the field that Setup sets.
            yield return null;
            bindings.Nickname1Field.text = nickname;
        }
        
        private void LoadItems()
        {
            // No separator is added between host and the path, so any slash between them must come
            // from host.
            string url = host + "srv/user/bpxml?mode=items_married";
            blocker.LoadBegin();
            
            xmlProvider.FetchAsync(
                url,
                xDocument =>
                {
                    // LoadEnd comes before the destroyed check, so every LoadBegin is matched even
                    // after the form is destroyed.
                    blocker.LoadEnd();
                    if (isDestroyed) return;
                    
                    var xmlSerializer = new XmlSerializer(typeof(ItemsDatasWithRootRootTag));
                    ItemsDatasWithRootRootTag parsedData =
                        (ItemsDatasWithRootRootTag)xmlSerializer.Deserialize(xDocument.CreateReader());
                    var itemDatas = parsedData.GetItemDatas();

                    // With no eligible items, the localized message is shown and the form closes
                    // before it is ever made visible.
                    if (!itemDatas.Any())
                    {
                        var dataProvider = Convergence.Ask<IRawLocalizationDataProvider>();
                        string message = dataProvider.GetLocalizedString("formManager.no_rings");
                        Convergence.Ask<IMessageDisplay>().ShowMessage(message);
                        Convergence.Ask<IUiManager>().CloseUiInstancesByType(
                            Management.Abstractions.Uis.Marriage
                        );
                        return;
                    }
                    
                    var modelsFactory = Convergence.Ask<IItemModelsFactory>();
                    
                    var itemAndTextDropdownItemDatas = new System.Collections.Generic.List<ItemAndTextDropdownItemData>();
                    
                    foreach (IFullItemData itemData in itemDatas)
                    {
                        // Each item gets a fresh empty model populated from its full data. Its
                        // dropdown text is the model title with HTML tags converted for TextMesh
                        // Pro.
                        var modelEmpty = modelsFactory.ProduceEmptyModel();
                        IItemModel model = modelEmpty.PopulateFromFullData(itemData);
                        
                        var dropDownItemData = new ItemAndTextDropdownItemData
                        {
                            ItemModel = model,
                            Text = HtmlToTextMeshProTagsConverter.Convert(model.Title)
                        };

                        itemAndTextDropdownItemDatas.Add(dropDownItemData);
                    }
                    
                    bindings.ItemAndTextDropdown.DataProvider.SetItemsData(itemAndTextDropdownItemDatas);
                    // The first item is preselected. First() would throw on an empty list, which
                    // is why the empty case returns earlier.
                    bindings.ItemAndTextDropdown.SetSelected(itemAndTextDropdownItemDatas.First());
                    
                    bindings.VisualRoot.SetActive(true);
                },
                _ =>
                {
                    // A connection failure releases the preloader, shows the connection error and
                    // closes the form.
                    blocker.LoadEnd();
                    Convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                    Convergence.Ask<IUiManager>().CloseUiInstancesByType(Management.Abstractions.Uis.Marriage);
                },
                false
            );
        }

        private void HandleCommitButtonClick()
        {
            string nick1 = bindings.Nickname1Field.text;
            string nick2 = bindings.Nickname2InputField.text;
            ItemAndTextDropdownItemData selected = bindings.ItemAndTextDropdown.GetSelected();
            long itemId = selected.ItemModel.Id;
            // Each text value is URI-escaped, with null treated as empty; for example, the
            // nickname "A B" becomes "A%20B". The item id is a long and is inserted unescaped.
            string urlParams =
                $"action.php?param[nick]={Uri.EscapeDataString(nick1 ?? string.Empty)}&param[name]={Uri.EscapeDataString(nick2 ?? string.Empty)}&param[wish]={Uri.EscapeDataString(bindings.WishField.text ?? string.Empty)}&param[item_id]={itemId}&acode=married&xml=1";
            string url = this.host + urlParams;
            blocker.LoadBegin();

            xmlProvider.FetchAsync(
                url,
                xDocument =>
                {
                    blocker.LoadEnd();
                    if (isDestroyed) return;
                    
                    string rootError = xDocument.Root?.Attribute("error")?.Value;
                    var messageDisplay = Convergence.Ask<IMessageDisplay>();
                    
                    // An error attribute that is non-blank and not "0" is shown as-is, and the
                    // form stays open for another attempt. A value of "0", or no error attribute,
                    // counts as success.
                    if (!string.IsNullOrWhiteSpace(rootError) && rootError != "0")
                    {
                        messageDisplay.ShowMessage(rootError);
                    }
                    else
                    {
                        // On success, the optional text element is shown if it is non-blank, and
                        // then all Marriage UIs close.
                        string textValue = xDocument.Root?.Element("text")?.Value;

                        if (!string.IsNullOrWhiteSpace(textValue))
                        {
                            messageDisplay.ShowMessage(textValue);
                        }
                        
                        Convergence.Ask<IUiManager>().CloseUiInstancesByType(Management.Abstractions.Uis.Marriage);
                    }
                },
                errorMessage =>
                {
                    // This failure path matches the one in LoadItems: release the preloader,
                    // report a connection error, close the form.
                    blocker.LoadEnd();
                    Convergence.Ask<IMessageDisplay>().ShowConnectionErrorMessage();
                    Convergence.Ask<IUiManager>().CloseUiInstancesByType(Management.Abstractions.Uis.Marriage);
                },
                false
            );
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Pending fetches can still call back after this point. Their success handlers return
            // early once this flag is true.
            isDestroyed = true;
        }
    }
}
