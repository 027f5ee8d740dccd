/*
 * Opens the gift form in one of two modes and sends the gift request when the commit button is
 * pressed. In the chat mode, a context-menu action fixes the recipient's nickname and the items
 * that can be gifted are loaded into a dropdown. In the direct mode, the item is passed in and the
 * user types the nickname. Both modes build the same request: the host URL, the item's "giftme"
 * action link and the item id, with the nickname, an optional sanitized note and newClient=1.
 * Start must run before either mode, because both read the services it resolves.
 */
namespace Prividex.Code.Modules.UI.ItemCustomActionForms
{
    using System.Collections.Generic;
    using System.Linq;
    using VelroLix;
    using VelroLix.Chat;
    using UnityEngine;
    using Common.Interfaces;
    using Common.Interfaces.UI;
    using Prividex.Code.Modules.UI.Inventory.Abstractions;
    using Common.Abstractions.UI.ItemCustomActionForms;
    using Common.Abstractions.UI.ItemWorks;
    using Common.Abstractions.UI.ItemWorks.Item;
    using Common.Interfaces.UI.MessageDisplay;
    using Common.UI.Dropdowns.ItemAndText;
    using Common.Utils;
    using Management.Abstractions;
    using UnityEngine.UI;
    using UnityEngine.Events;

    /// <summary>
    /// The public Show serves IGiftAnItem; the chat mode is reached only through the context-menu
    /// subscription made in Start.
    /// </summary>
    internal class GiftAnItemCompound : AbstractFormCompound, IGiftAnItem
    {
        [SerializeField]
        private ChatContextMenuActionReactiveStatelessValue chatContextMenuActions;

        /// <summary>
        /// Shown around the gifting-items request: LoadBegin is called before it starts, and
        /// LoadEnd is called in both the success and the error callback.
        /// </summary>
        private IGlobalPreloader preloader;

        /// <summary>
        /// Resolves the shared base-class services that both Show paths use, so a form opened
        /// before Start would find them unset.
        /// </summary>
        private void Start()
        {
            XmlLoader = Convergence.Ask<Abstractions.XmlLoader.IXmlLoader>();
            Paths = Convergence.Ask<IMainHostNameProvider>();
            InventoryDataTransceiver = Convergence.Ask<IInventoryDataTransceiver>();
            MessageDisplay = Convergence.Ask<IMessageDisplay>();
            Localizations = Convergence.Ask<IRawLocalizationDataProvider>();
            UiManager = Convergence.Ask<IUiManager>();

            // Every emitted action reaches the handler, which drops all types except GiftAnItem.
            chatContextMenuActions.OnNext += HandleChatContextMenuActionTrigger;

            preloader = Convergence.Ask<IGlobalPreloader>();
        }

        private void HandleChatContextMenuActionTrigger(ContextMenuAction action)
        {
            if (action.Type == ContextMenuActionType.GiftAnItem)
            {
                ShowFromChat(action);
            }
        }

        private void ShowFromChat(ContextMenuAction action)
        {
            string recepientNickname = action.Target.Nick;
            Instance = UiManager.OpenArbitraryUi(Management.Abstractions.Uis.GiftAnItem);
            // Captures this particular instance so the async callbacks can tell whether a later
            // open has replaced Instance.
            var form = Instance;

            GiftAnItemBindings bindings = Instance.GetComponent<GiftAnItemBindings>();
            bindings.NicknameInput.text = recepientNickname;
            // The recipient comes from the chat target, so the field is locked against edits.
            bindings.NicknameInput.interactable = false;
            bindings.CommitButton.onClick.AddListener(
                () =>
                {
                    // The dropdown is filled by the load callback, so this reads whichever loaded
                    // item is selected when the button is pressed.
                    IItemModel selectedItemModel = bindings.ItemAndTextDropdown.GetSelected().ItemModel;
                    string nickname = bindings.NicknameInput.text;
                    string notes = bindings.NotesInput.text;
                    string giftLink = selectedItemModel.CustomActionsList.Find(actionData => actionData.Acode == "giftme").Link;

                    // The note is added only when it has non-whitespace text: notes "  " gives
                    // just param[nick] and newClient.
                    Dictionary<string, string> parameters = new() { { "param[nick]", nickname } };

                    if (!string.IsNullOrWhiteSpace(notes))
                    {
                        parameters.Add("param[note]", InputSanitization.Sanitize(notes));
                    }

                    parameters.Add("newClient", "1");

                    // The three strings are joined with no separator, so the link must end exactly
                    // where the item id belongs.
                    Commit(Paths.GetMainHostUrl() + giftLink + selectedItemModel.Id, parameters);
                });

            // The root stays hidden until the item list arrives, while the selection group is
            // switched on for the dropdown.
            bindings.UiRoot.SetActive(false);
            bindings.GiftSelectionGroup.SetActive(true);

            preloader.LoadBegin();
            InventoryDataTransceiver
                .LoadItemsForGifting(
                    supplementaryData =>
                    {
                        // LoadEnd comes before the stale check, so the preloader is balanced even
                        // when the result is then dropped.
                        preloader.LoadEnd();

                        // Drops the result if the form is gone, was replaced by a newer open, or
                        // was closed while loading.
                        if (Instance == null || Instance != form || !UiManager.IsUiInstanceOpen(Instance))
                        {
                            return;
                        }

                        bindings.UiRoot.SetActive(true);

                        List<IFullItemData>
                            itemDatas = supplementaryData.GetItemDatas();

                        // With nothing to gift, the user sees a localized message and the form is
                        // closed instead of showing an empty dropdown.
                        if (!itemDatas.Any())
                        {
                            MessageDisplay.ShowMessage(Localizations.GetLocalizedString("formManager.no_items_for_gifting"));
                            UiManager.CloseUiInstance(Instance);

                            return;
                        }

                        List<ItemAndTextDropdownItemData>
                            data = new();

                        // Orders the items by ascending Sort; LINQ OrderBy is stable, so items
                        // with equal Sort keep the order they were received in.
                        itemDatas = itemDatas.OrderBy(data => data.Sort).ToList();

                        foreach (IFullItemData fullItemData in itemDatas)
                        {
                            // Each entry gets a fresh model from the factory, and its HTML title
                            // is converted to TextMesh Pro tags for the dropdown text.
                            Common.Abstractions.UI.ItemWorks.Item.IItemModel
                                itemModel = Convergence.Ask<IItemModelsFactory>().ProduceEmptyModel().PopulateFromFullData(fullItemData);
                            data.Add(new ItemAndTextDropdownItemData { ItemModel = itemModel, Text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title) });
                        }

                        bindings.ItemAndTextDropdown.DataProvider.SetItemsData(data);
                        // The list was checked as non-empty above, so First is the lowest-Sort
                        // item and becomes the default selection.
                        bindings.ItemAndTextDropdown.SetSelected(data.First());
                    },
                    error =>
                    {
                        preloader.LoadEnd();

                        Convergence.Ask<IMessageDisplay>().ShowMessage(error);
                        Debug.LogError(error);

                        // Uses the captured form, so a failure on an older request does not close
                        // a newer form.
                        CloseFormIfCurrent(form);
                    });
        }

        /// <summary>
        /// When itemModel is non-null it is the item gifted; only when it is null does the commit
        /// read the dropdown selection.
        /// </summary>
        public void Show(IItemModel itemModel)
        {
            Instance = UiManager.OpenArbitraryUi(Management.Abstractions.Uis.GiftAnItem);
            GiftAnItemBindings bindings = Instance.GetComponent<GiftAnItemBindings>();

            // Clears the nickname and the dropdown and makes the field editable, so values from an
            // earlier chat-mode open do not carry over.
            bindings.NicknameInput.text = null;
            bindings.NicknameInput.interactable = true;
            bindings.ItemAndTextDropdown.ClearAllItems();

            bindings.CommitButton.onClick.AddListener(
                () =>
                {
                    IItemModel itemToGift = itemModel ?? bindings.ItemAndTextDropdown.GetSelected().ItemModel;
                    string nickname = bindings.NicknameInput.text;
                    string notes = bindings.NotesInput.text;
                    string giftLink = itemToGift.CustomActionsList.Find(actionData => actionData.Acode == "giftme").Link;

                    Dictionary<string, string> parameters = new() { { "param[nick]", nickname } };

                    if (!string.IsNullOrWhiteSpace(notes))
                    {
                        parameters.Add("param[note]", InputSanitization.Sanitize(notes));
                    }

                    parameters.Add("newClient", "1");

                    Commit(Paths.GetMainHostUrl() + giftLink + itemToGift.Id, parameters);
                });

            // The item is already known, so nothing is loaded: the root shows at once and the
            // selection group stays hidden.
            bindings.UiRoot.SetActive(true);
            bindings.GiftSelectionGroup.SetActive(false);
        }
    }
}
