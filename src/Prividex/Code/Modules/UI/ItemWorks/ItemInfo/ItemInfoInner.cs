/*
 * Shows a detailed panel for one item model and lets the user move between related items with a
 * back history. Run stores the display mode and a list of earlier UI contexts. It then renders at
 * once or, if Start has not run yet, holds the model until Start has read the format templates
 * from the bound text fields. Each render clears the rows made by the previous one, clones the
 * model, fills either gift or item content, and requests missing socket and rune textures. Link
 * clicks push the current item onto the history and fetch the next model, while the back and
 * cooldown buttons relaunch another context. An expiry coroutine refreshes the countdown text once
 * per second while the object is active.
 */
using Prividex.Code.Common.Abstractions;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.Abstractions.UI.MessageDisplay;
using Prividex.Code.Abstractions.TexturesFactory;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.BugReporter.Abstractions;
using Prividex.Code.Modules.CopyToClipboardWorkaround.Abstractions;
using Prividex.Code.Modules.Localization.LocalizationService.Abstractions;
using Prividex.Code.Modules.MainConvergenceShortcut;
using Prividex.Code.Modules.UI.AbilobuffInfo.Abstractions;
using Prividex.Code.Modules.UI.ExternalImageDisplay.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo.Abstractions;
using Prividex.Code.Modules.UI.ItemWorks.Common;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.Management.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo
{
    /// <summary>
    /// Run is the only entry point from outside besides Clear and OnDone. The rest is driven by
    /// Unity callbacks and by the handlers wired to the bound buttons and links.
    /// </summary>
    internal class ItemInfoInner : Abstractions.AbstractItemInfoInner
    {
        /// <summary>
        /// Scene references for every text field, group, prefab and button this view writes to. All
        /// rendering goes through them.
        /// </summary>
        [SerializeField]
        private ItemInfoInnerBindings bindings;
        [SerializeField]
        private UnityEvent<AmmunitionGroupInfoContext> onCooldownButtonTrigger;
        /// <summary>
        /// Raised at the end of each render that was not skipped. Texture requests have been issued
        /// by then but may not have finished loading.
        /// </summary>
        internal event Action OnDone;

        private IItemModel itemModel;
        private ILocalizationService localizationService;
        /// <summary>
        /// Rows instantiated during a render: recipe, dismantler, socket, stat, forbidden-reason
        /// and ingredient entries. Clear destroys all of them so the next render starts empty.
        /// </summary>
        private List<GameObject> thingsToDestroyOnClear;
        private ItemInfoRuneView runeView;
        private bool isPerpared;
        /// <summary>
        /// Raw design-time text of the level min/max field, read in Start; %MIN% and %MAX% are
        /// filled per item. Unlike the templates below, it is not passed through the localization
        /// service.
        /// </summary>
        private string levelMinMaxFormat;
        /// <summary>
        /// These localized templates are copied from the bound fields' design-time text in Start.
        /// Renders fill placeholders in these copies, so each template survives after its field's
        /// text has been overwritten.
        /// </summary>
        private string kitFormat;
        private string bnschrsFormat;
        private string armbnschrsFormat;
        private string durabilityFormat;
        private string buyLimitFormat;
        private string boughtOfLimitFormat;
        private string productInfoFormat;
        /// <summary>
        /// Set near the end of Start. Run checks it because the services, rune view and templates
        /// are not ready before then.
        /// </summary>
        private bool isStarted;
        /// <summary>
        /// Model passed to Run before Start. Only the latest one is kept; Start renders it once and
        /// then drops the reference.
        /// </summary>
        private IItemModel pendingItemModel;
        /// <summary>
        /// History of earlier contexts, held by reference as passed to Run and handed on to the
        /// launcher. Forward navigation appends to it, and the back button removes the last entry.
        /// </summary>
        private List<IAbstractUiContext> previousUiContexts;
        /// <summary>
        /// Set in OnDestroy so that a render reached afterwards, for example from a fetch callback,
        /// is reported and skipped.
        /// </summary>
        private bool isDestroyed;
        /// <summary>
        /// Mode from the latest Run. Only FromInventory can show the actions button, and the mode
        /// is carried along when navigating to another item.
        /// </summary>
        private ItemInfoModes mode;
        private IUiContextLauncher contextsLauncher;
        /// <summary>
        /// A single one-second wait object, reused by every tick of the expiry coroutine.
        /// </summary>
        private WaitForSeconds updateExpiryWait;
        /// <summary>
        /// Handle of the running expiry coroutine, kept so it can be stopped before a restart and
        /// in Clear.
        /// </summary>
        private Coroutine updateExpiryCoroutine;

        /// <summary>
        /// Allocates the row list and the one-second wait before Start runs, since renders and
        /// Clear rely on both.
        /// </summary>
        private void Awake()
        {
            thingsToDestroyOnClear = new List<GameObject>();

            updateExpiryWait = new WaitForSeconds(1);
        }

        /// <summary>
        /// Resolves services, wires handlers, captures templates, then sets isStarted and renders
        /// any model Run deferred. The order matters because ProceedWithSetup uses the runeView,
        /// the services and the templates set here.
        /// </summary>
        private void Start()
        {
            contextsLauncher = MainConvergence.Ask<IUiContextLauncher>();

            localizationService = MainConvergence.Ask<ILocalizationService>();
            runeView = bindings.Rune.GetComponent<ItemInfoRuneView>();
            // A rune click navigates to the item with the rune's ArticuleId through the same
            // history push as the other links.
            runeView.OnTrigger += (IItemRuneModel runeModel) => HandleAnotherItemTriggeredById(runeModel.ArticuleId);

            bindings.BodyHtmlBuilder.OnArticuleLinkTrigger += HandleArticuleLinkTrigger;
            bindings.BodyHtmlBuilder.OnAvatarLinkTrigger += HandleAvatarLinkTrigger;
            bindings.BodyHtmlBuilder.OnAbilityLinkTrigger += HandleAbilityLinkTrigger;
            bindings.CopyButton.onClick.AddListener(HandleCopyButtonTrigger);
            bindings.BackButton.onClick.AddListener(HandleBackButtonTrigger);
            bindings.CooldownButton.onClick.AddListener(HandleCooldownButtonTrigger);

            // The templates must be read before any render overwrites the text of these fields.
            levelMinMaxFormat = bindings.ItemLevelMinMaxTextField.text;
            kitFormat = localizationService.LocalizeText(bindings.KitTextField.text);
            bnschrsFormat = localizationService.LocalizeText(bindings.BnschrsTextField.text);
            armbnschrsFormat = localizationService.LocalizeText(bindings.ArmbnschrsTextField.text);
            durabilityFormat = localizationService.LocalizeText(bindings.DurabilityTextField.text);
            buyLimitFormat = localizationService.LocalizeText(bindings.BuyLimitText.text);
            boughtOfLimitFormat = localizationService.LocalizeText(bindings.BoughtOfLimitText.text);
            productInfoFormat = localizationService.LocalizeText(bindings.ProductField.text);

            isStarted = true;

            if (pendingItemModel != null)
            {
                ProceedWithSetup(pendingItemModel);
                pendingItemModel = null;
            }
        }

        /// <summary>
        /// Mode and history are stored even when rendering is deferred, so the deferred render in
        /// Start uses them. A null history becomes a new empty list, which hides the back button.
        /// </summary>
        public override void Run(
            ItemInfoContext itemInfoContext,
            List<IAbstractUiContext> previousUiContexts,
            ItemInfoModes itemInfoMode)
        {
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics -1: {0}", itemInfoContext.ItemModel.ArticuleId));
            this.mode = itemInfoMode;
            this.previousUiContexts = previousUiContexts ?? new List<IAbstractUiContext>();

            if (!isStarted)
            {
                this.pendingItemModel = itemInfoContext.ItemModel;
                
                return;
            }

            ProceedWithSetup(itemInfoContext.ItemModel);
        }

        /// <summary>
        /// Closes every ItemInfo UI and pushes this item as a new ItemInfoContext so that back
        /// returns here. It then launches an AmmunitionGroupInfoContext keyed by CooldownData.Id
        /// with that history.
        /// </summary>
        private void HandleCooldownButtonTrigger()
        {
            MainConvergence.Ask<IUiManager>().CloseUiInstancesByType(Management.Abstractions.Uis.ItemInfo);

            var ammunitionGroupInfoContext = new AmmunitionGroupInfoContext
            {
                CooldownGroupId = itemModel.CooldownData.Id
            };

            previousUiContexts.Add(new ItemInfoContext { ItemModel = itemModel });
            contextsLauncher.Launch(ammunitionGroupInfoContext, previousUiContexts);
        }

        /// <summary>
        /// Only shows the localized hint. The copied text comes from CopyItemArticule, which
        /// ProceedWithSetup hands to the clipboard component on this same button.
        /// </summary>
        private void HandleCopyButtonTrigger()
        {
            MainConvergence
                .Ask<IMessageDisplay>()
                .ShowMessage(MainConvergence.Ask<IRawLocalizationDataProvider>().GetLocalizedString("hint.item_link_copied"));
        }

        /// <summary>
        /// Ability links from the body HTML open ability info directly and leave the history
        /// unchanged.
        /// </summary>
        private void HandleAbilityLinkTrigger(long abilityId)
        {
            MainConvergence.Ask<IAbilobuffInfo>().ShowAbilityInfo(abilityId);
        }

        /// <summary>
        /// Avatar links open the URL in the external image display and leave the history unchanged.
        /// </summary>
        private void HandleAvatarLinkTrigger(string url)
        {
            MainConvergence.Ask<IExternalImageDisplay>().ShowImage(url);
        }

        private void HandleArticuleLinkTrigger(long articuleId)
        {
            HandleAnotherItemTriggeredById(articuleId);
        }

        /// <summary>
        /// Shared path for every link to another item. It first appends the current item to the
        /// history, then asks the items provider for the model of articuleId. The callback passes
        /// the first returned model to Run with the same history list and mode, so back later
        /// returns to the item shown now. Each click adds one entry.
        /// </summary>
        private void HandleAnotherItemTriggeredById(long articuleId)
        {
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics -3: {0}, {1}", articuleId, itemModel?.ArticuleId));
            previousUiContexts.Add(new ItemInfoContext { ItemModel = itemModel });
            MainConvergence.Ask<IItemsInfoProvider>().FetchItemModelsForItemArticuleIds(new[] { articuleId }, (itemModels) =>
            {
                this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics -2: {0}", itemModels.First().ArticuleId));
                this.Run(
                    new ItemInfoContext { ItemModel = itemModels.First() },
                    previousUiContexts,
                    mode);
            }, false);
        }

        /// <summary>
        /// Closes all ItemInfo UIs, takes the newest history entry and removes it, then relaunches
        /// that entry with the shortened list. The back button root is shown only when the history
        /// had entries at the last render.
        /// </summary>
        private void HandleBackButtonTrigger()
        {
            MainConvergence.Ask<IUiManager>().CloseUiInstancesByType(Management.Abstractions.Uis.ItemInfo);

            IAbstractUiContext context = previousUiContexts.Last();

            previousUiContexts.RemoveAt(previousUiContexts.Count - 1);
            contextsLauncher.Launch(context, previousUiContexts);
        }

        /// <summary>
        /// Renders newItemModel. The steps run in this order: clear old rows, set back-button
        /// visibility, clone the model, wire copy, decide the actions button, fill shared content,
        /// fill gift or item content, request textures, restart the expiry timer and raise OnDone.
        /// </summary>
        private void ProceedWithSetup(IItemModel newItemModel)
        {
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics 0: {0}", newItemModel.ArticuleId));
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics 1: {0}", bindings != null));
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics 2: {0}", bindings.BackButtonRoot != null));
            this.Trace(LogType.Log, string.Format("ItemInfoInner diagnostics 3: {0}", previousUiContexts != null));
            // Once OnDestroy has run, the bindings may already be gone, so a late render sends a
            // silent bug report and returns without touching them.
            if (isDestroyed)
            {
                MainConvergence.Ask<IBugReporter>()?.SendSilentBugReport("ItemInfoInner super bug :)", "ItemInfoInner super bug :)", true);

                return;
            }

            // Destroys the previous item's rows and stops its expiry coroutine before any new rows
            // are added.
            Clear();

            // The back button is shown only when there is history to return to; a null list counts
            // as empty.
            bindings.BackButtonRoot.SetActive(previousUiContexts?.Any() ?? false);

            // All later rendering reads this clone. OverrideAmountText is blanked on the clone,
            // not on newItemModel.
            itemModel = newItemModel.CloneCurrentShallow();
            itemModel.OverrideAmountText = "";

            bindings.CopyButton.GetComponent<ICopyToClipboardButtonWorkaround>().Setup(CopyItemArticule);

            bool showActions = false;

            // The actions button is considered only for inventory views of items without the
            // Quest tag. Every other mode keeps it hidden.
            if (mode == ItemInfoModes.FromInventory && !itemModel.CheckTag(ItemTags.Quest))
            {
                // Each clause ORs in one reason to show actions. For example, an OwnerInventory
                // item with CanBeEquipped true shows the button even with no custom actions. An
                // OwnerPaperdoll item needs CanBeUnequipped, and CanDropGift alone is enough
                // whatever the tags.
                showActions |=
                    (itemModel.CheckTag(ItemTags.OwnerInventory) || itemModel.CheckTag(ItemTags.PublicItem)) &&
                    (itemModel.CustomActionsList.Any() || itemModel.Destruction);
                showActions |= (itemModel.CanBeTrashed && itemModel.CheckTag(ItemTags.OwnerInventory)) || itemModel.CanDropGift;
                showActions |= itemModel.CanBeEquipped && itemModel.CheckTag(ItemTags.OwnerInventory);
                showActions |= itemModel.CanBeUnequipped && itemModel.CheckTag(ItemTags.OwnerPaperdoll);
                showActions |= itemModel.CanBeTrashed && itemModel.CheckTag(ItemTags.IndefiniteItem);
                // Removing before adding leaves a single ShowItemActions listener across repeated
                // renders on the same instance.
                bindings.ActionsButton.onClick.RemoveListener(ShowItemActions);
                bindings.ActionsButton.onClick.AddListener(ShowItemActions);
            }
            // Outside inventory mode, or for Quest items, showActions stays false and the holder
            // is hidden.
            bindings.ActionsButtonHolder.SetActive(showActions);

            MakeCommonContent();

            // An item counts as a gift only when GiftInfo exists and FromNick is non-empty. Then
            // the gift contents are shown and the item contents hidden; otherwise it is the
            // reverse.
            bool isGift = itemModel.GiftInfo != null && !string.IsNullOrEmpty(newItemModel.GiftInfo.FromNick);
            foreach (var giftContent in bindings.ItemContents)
            {
                giftContent.SetActive(!isGift);
            }
            foreach (var itemContent in bindings.GiftContents)
            {
                itemContent.SetActive(isGift);
            }
            if (isGift)
            {
                MakeGiftInfoContent();
            }
            else
            {
                MakeItemInfoContent();
            }

            // Runs after the content is built. The texture callbacks write into the socket and
            // rune models, not into the UI directly.
            LoadSocketsAndRuneTextures();
            TryToRunExpiryUpdateCoroutine();

            OnDone?.Invoke();
        }

        /// <summary>
        /// Unity stops an object's coroutines when it is deactivated, so re-enabling restarts the
        /// expiry refresh for an expiring item. Before the first render itemModel is null and
        /// nothing starts.
        /// </summary>
        private void OnEnable()
        {
            TryToRunExpiryUpdateCoroutine();
        }

        /// <summary>
        /// Starts the refresh only for an active object whose model has the Expires tag. It stops
        /// any running instance first, so at most one loop writes the expiry text.
        /// </summary>
        private void TryToRunExpiryUpdateCoroutine()
        {
            if (gameObject.activeInHierarchy && itemModel != null && itemModel.CheckTag(ItemTags.Expires))
            {
                if (updateExpiryCoroutine != null)
                {
                    StopCoroutine(updateExpiryCoroutine);
                }

                updateExpiryCoroutine = StartCoroutine(PeriodicallyUpdateExpiry());
            }
        }

        /// <summary>
        /// Endless loop that refreshes the expiry text at once and then every second, until Clear,
        /// a restart or deactivation stops it.
        /// </summary>
        private IEnumerator PeriodicallyUpdateExpiry()
        {
            while (true)
            {
                UpdateExpiry();

                yield return updateExpiryWait;
            }
        }

        /// <summary>
        /// Refreshes both the item and the gift expiry fields from the same ExpirySeconds,
        /// whichever one is visible.
        /// </summary>
        private void UpdateExpiry()
        {
            UpdateItemExpiry();
            UpdateGiftExpiry();
        }

        /// <summary>
        /// Builds the copy text in the form &lt;art|articuleId|title|#RRGGBB|0|id|userId&gt;.
        /// ToHtmlStringRGB drops alpha and has no leading #, so the format adds it; a pure red
        /// Color gives #FF0000. The fourth slot is always written as 0.
        /// </summary>
        private string CopyItemArticule()
        {
            var javaCopyStringFormat = "<art|{0}|{1}|#{2}|{3}|{4}|{5}>";
            var htmlColorString = ColorUtility.ToHtmlStringRGB(itemModel.Color);
            var javaCopyString = string.Format(
                javaCopyStringFormat,
                itemModel.ArticuleId,
                itemModel.Title,
                htmlColorString,
                0,
                itemModel.Id,
                itemModel.UserId);

            return javaCopyString;
        }

        /// <summary>
        /// Passes the cloned model to the custom actions service for display.
        /// </summary>
        private void ShowItemActions()
        {
            IItemCustomActions itemCustomActions = MainConvergence.Ask<IItemCustomActions>();
            itemCustomActions.ShowCustomActionsForItem(itemModel);
        }

        /// <summary>
        /// Requests only textures that are still null and have a non-blank image name, so models
        /// that already carry textures are not fetched again. Back images resolve against the
        /// backgrounds directory and front images against the images directory, by plain string
        /// concatenation.
        /// </summary>
        private void LoadSocketsAndRuneTextures()
        {
            var texturesFactory = MainConvergence.Ask<ITexturesFactory>();
            var itemPathsProvider = MainConvergence.Ask<IItemPathsProvider>();
            foreach (var socketModel in itemModel.Sockets)
            {
                if (socketModel.BackTexture == null && !string.IsNullOrWhiteSpace(socketModel.BackImageName))
                {
                    texturesFactory.GetRemoteTextureAsync(itemPathsProvider.GetPathToBackgroundsDirectory() + socketModel.BackImageName, texture2D => socketModel.BackTexture = texture2D);
                }
                if (socketModel.FrontTexture == null && !string.IsNullOrWhiteSpace(socketModel.FrontImageName))
                {
                    texturesFactory.GetRemoteTextureAsync(itemPathsProvider.GetPathToImagesDirectory() + socketModel.FrontImageName, texture2D => socketModel.FrontTexture = texture2D);
                }
            }

            var runeModel = itemModel.Rune;
            if (runeModel != null)
            {
                if (runeModel.FrontTexture == null && !string.IsNullOrWhiteSpace(runeModel.FrontImageName))
                {
                    texturesFactory.GetRemoteTextureAsync(itemPathsProvider.GetPathToImagesDirectory() + runeModel.FrontImageName, texture2D => runeModel.FrontTexture = texture2D);
                }
                if (runeModel.BackTexture == null && !string.IsNullOrWhiteSpace(runeModel.BackImageName))
                {
                    texturesFactory.GetRemoteTextureAsync(itemPathsProvider.GetPathToBackgroundsDirectory() + runeModel.BackImageName, texture2D => runeModel.BackTexture = texture2D);
                }
            }
        }

        /// <summary>
        /// Stops the expiry loop and destroys every row from the last render, then empties the list
        /// so the same objects are not destroyed twice. ProceedWithSetup calls it first on every
        /// render.
        /// </summary>
        internal void Clear()
        {
            if (updateExpiryCoroutine != null)
            {
                StopCoroutine(updateExpiryCoroutine);
                updateExpiryCoroutine = null;
            }

            thingsToDestroyOnClear.ForEach(Destroy);
            thingsToDestroyOnClear.Clear();
        }

        /// <summary>
        /// Fills the parts shared by the gift and item layouts: the item component's model, the
        /// colored title, and clickable recipe and dismantler rows. The relevants group shows if
        /// either list is non-empty; a null list and an empty list both count as unavailable.
        /// </summary>
        private void MakeCommonContent()
        {
            bindings.ItemGameObject.GetComponent<IItem>().Model = itemModel;

            bindings.TitleTextField.text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title);
            bindings.TitleTextField.color = itemModel.Color;

            bool isRecipesAvailable = itemModel.Recipes != null && itemModel.Recipes.Any();
            bool isDismantlersAvailable = itemModel.Dismantlers != null && itemModel.Dismantlers.Any();
            bindings.RelevantsGroup.SetActive(isDismantlersAvailable || isRecipesAvailable);
            bindings.RecipesGroup.SetActive(isRecipesAvailable);
            bindings.DismantlersGroup.SetActive(isDismantlersAvailable);
            if (isRecipesAvailable)
            {
                foreach (var recipe in itemModel.Recipes)
                {
                    var newItemName = Instantiate(bindings.ClickableItemPrefab, bindings.RecipesItemsContainer.transform);
                    newItemName.Setup(recipe);
                    // Each foreach iteration gets its own recipe variable, so each row's handler
                    // navigates to its own ArticuleId.
                    newItemName.OnTrigger += () =>
                    {
                        HandleAnotherItemTriggeredById(recipe.ArticuleId);
                    };
                    // Registered for Clear so that rows do not pile up across renders.
                    thingsToDestroyOnClear.Add(newItemName.gameObject);
                }
            }
            if (isDismantlersAvailable)
            {
                foreach (var dismantler in itemModel.Dismantlers)
                {
                    var newItemName = Instantiate(bindings.ClickableItemPrefab, bindings.DismantlersItemsContainer.transform);
                    newItemName.Setup(dismantler);
                    newItemName.OnTrigger += () =>
                    {
                        // As with recipes, each dismantler row keeps its own dismantler in the
                        // handler.
                        HandleAnotherItemTriggeredById(dismantler.ArticuleId);
                    };
                    thingsToDestroyOnClear.Add(newItemName.gameObject);
                }
            }
        }

        /// <summary>
        /// Entries in GiftEntriesWithAlternatingBackgrounds are sorted by sibling index, and hidden
        /// entries are removed. An entry shows its background when its position in the remaining
        /// list is even.
        /// </summary>
        private void MakeGiftInfoContent()
        {
            var entriesSorted = bindings
                .GiftEntriesWithAlternatingBackgrounds
                .OrderBy(o => o.transform.GetSiblingIndex())
                .ToList();

            // Cost is shown if any currency is nonzero, and each currency prefers its Was value
            // when that is positive. For example, CostCoinsWas 150 with CostCoins 100 displays
            // 150, while CostCoinsWas 0 displays 100.
            if (itemModel.CostCoins != 0 || itemModel.CostPremiums != decimal.Zero || itemModel.CostTeeth != 0)
            {
                bindings.GiftMoneyView.UpdateFromValues(
                    itemModel.CostCoinsWas > 0 ? itemModel.CostCoinsWas : itemModel.CostCoins,
                    itemModel.CostPremiumsWas > decimal.Zero ? itemModel.CostPremiumsWas : itemModel.CostPremiums,
                    itemModel.CostTeethWas > 0 ? itemModel.CostTeethWas : itemModel.CostTeeth,
                    0);
                bindings.GiftMoneyViewRoot.SetActive(true);
                // FindIndex returns -1 for an entry not in the list, and -1 % 2 is -1 in C#, so
                // such an entry gets no background.
                bindings.GiftMoneyViewBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.GiftMoneyViewRoot) % 2 == 0);
            }
            else
            {
                bindings.GiftMoneyViewRoot.SetActive(false);
                entriesSorted.Remove(bindings.GiftMoneyViewRoot);
            }

            bindings.GiftExpiryTextGroup.SetActive(itemModel.CheckTag(ItemTags.Expires));
            if (bindings.GiftExpiryTextGroup.activeSelf)
            {
                bindings.GiftExpiryTextBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.GiftExpiryTextGroup) % 2 == 0);
                UpdateGiftExpiry();
            }
            else
            {
                entriesSorted.Remove(bindings.GiftExpiryTextGroup);
            }

            bindings.GiftBodyHtmlBuilder.Render(itemModel.BodyText);

            bindings.GiftInShopTextGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.InShopText));
            if (bindings.GiftInShopTextGroup.activeSelf)
            {
                bindings.GiftInShopTextField.text = itemModel.InShopText;
            }

            // When FromRace equals ToRace, the sender's nick goes in the ally field; otherwise it
            // goes in the enemy field, and the other field is hidden.
            if (itemModel.GiftInfo.FromRace == itemModel.GiftInfo.ToRace)
            {
                bindings.GiftFromEnemyField.gameObject.SetActive(false);
                bindings.GiftFromAllyField.gameObject.SetActive(true);
                bindings.GiftFromAllyField.text = itemModel.GiftInfo.FromNick;
            }
            else
            {
                bindings.GiftFromEnemyField.gameObject.SetActive(true);
                bindings.GiftFromAllyField.gameObject.SetActive(false);
                bindings.GiftFromEnemyField.text = itemModel.GiftInfo.FromNick;
            }

            bindings.GiftMessageField.text = itemModel.GiftInfo.Message;
        }

        /// <summary>
        /// Converts ExpirySeconds to a TimeSpan in the localization service's abbreviated form.
        /// Called on render and on every coroutine tick.
        /// </summary>
        private void UpdateGiftExpiry()
        {
            var timeSpan = TimeSpan.FromSeconds(itemModel.ExpirySeconds);
            bindings.GiftExpiryTextField.text = localizationService.LocalizeTimeSpanAbbreviated(timeSpan);
        }

        /// <summary>
        /// Each optional row is shown only when its data is present. Hidden rows are removed from
        /// entriesSorted before the background pass near the end, so the stripes count only the
        /// rows that remain in the list.
        /// </summary>
        private void MakeItemInfoContent()
        {
            var recipeInfo = itemModel.RecipeInfo;

            var entriesSorted = bindings
                .ItemEntriesWithAlternatingBackgrounds
                .OrderBy(o => o.transform.GetSiblingIndex())
                .ToList();

            bindings.PassingIndicator.SetActive(itemModel.Tradeable);
            bindings.NoPassingIndicator.SetActive(!itemModel.Tradeable);

            bindings.DurabilityGroup.SetActive(itemModel.DurabilityMaximum > 0);
            if (bindings.DurabilityGroup.activeSelf)
            {
                // Fills %current% and %total% in the localized template. The group is hidden when
                // DurabilityMaximum is 0 or less.
                bindings.DurabilityTextField.text = durabilityFormat
                    .Replace("%current%", itemModel.DurabilityCurrent.ToString())
                    .Replace("%total%", itemModel.DurabilityMaximum.ToString());
            }

            // Only the indicator whose index equals Race is active. Race 1 activates the second
            // indicator, and a Race outside the array's range activates none.
            for (int i = 0; i < bindings.RaceIndicators.Length; i++)
            {
                bindings.RaceIndicators[i].SetActive(i == itemModel.Race);
            }

            // A nonzero LevelMaximum shows the min/max text; LevelMinimum 5 with LevelMaximum 10
            // fills %MIN% with 5 and %MAX% with 10. Otherwise a nonzero LevelMinimum is shown
            // alone, and with both at zero neither level field is shown.
            if (itemModel.LevelMaximum != 0)
            {
                bindings.ItemLevelTextField.gameObject.SetActive(false);
                bindings.ItemLevelMinMaxTextField.text = levelMinMaxFormat
                    .Replace("%MIN%", itemModel.LevelMinimum.ToString())
                    .Replace("%MAX%", itemModel.LevelMaximum.ToString());
                bindings.ItemLevelMinMaxTextField.gameObject.SetActive(true);
            }
            else
            {
                bindings.ItemLevelMinMaxTextField.gameObject.SetActive(false);
                if (itemModel.LevelMinimum != 0)
                {
                    bindings.ItemLevelTextField.text = itemModel.LevelMinimum.ToString();
                    bindings.ItemLevelTextField.gameObject.SetActive(true);
                }
                else
                {
                    bindings.ItemLevelTextField.gameObject.SetActive(false);
                }
            }

            // The quantity row appears only for amounts of 1000 or more.
            bindings.QuantityGroup.SetActive(itemModel.Amount >= 1000);
            if (bindings.QuantityGroup.activeSelf)
            {
                bindings.QuantityTextField.text = itemModel.Amount.ToString();
            }
            else
            {
                entriesSorted.Remove(bindings.QuantityGroup);
            }

            if (itemModel.CostCoins != 0 || itemModel.CostPremiums != decimal.Zero || itemModel.CostTeeth != 0)
            {
                bindings.MoneyView.UpdateFromValues(
                    itemModel.CostCoinsWas > 0 ? itemModel.CostCoinsWas : itemModel.CostCoins,
                    itemModel.CostPremiumsWas > decimal.Zero ? itemModel.CostPremiumsWas : itemModel.CostPremiums,
                    itemModel.CostTeethWas > 0 ? itemModel.CostTeethWas : itemModel.CostTeeth,
                    0);
                bindings.MoneyViewRoot.SetActive(true);
            }
            else
            {
                bindings.MoneyViewRoot.SetActive(false);
                entriesSorted.Remove(bindings.MoneyViewRoot);
            }

            bindings.ItemTypeGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.ItemType));
            if (bindings.ItemTypeGroup.activeSelf)
            {
                bindings.ItemTypeTextField.text = itemModel.ItemType;
            }
            else
            {
                entriesSorted.Remove(bindings.ItemTypeGroup);
            }

            // Cooldown needs CooldownData with a non-blank title. Its title, value and description
            // are copied as they are.
            var isCooldownAvailable = itemModel.CooldownData != null
                && !string.IsNullOrWhiteSpace(itemModel.CooldownData.Title);

            bindings.CooldownGroup.SetActive(isCooldownAvailable);
            if (isCooldownAvailable)
            {
                bindings.CooldownTitleTextField.text = itemModel.CooldownData.Title;
                bindings.CooldownValueTextField.text = itemModel.CooldownData.Value;
                bindings.CooldownDescriptionTextField.text = itemModel.CooldownData.Description;
            }

            bindings.SlotTypeLineRoot.SetActive(!string.IsNullOrWhiteSpace(itemModel.BaseSlotType));
            if (bindings.SlotTypeLineRoot.activeSelf)
            {
                bindings.SlotTypeTextField.text = itemModel.BaseSlotType;
            }
            else
            {
                entriesSorted.Remove(bindings.SlotTypeLineRoot);
            }

            bindings.KitTextGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.KitText));
            if (bindings.KitTextGroup.activeSelf)
            {
                // Fills %1 and rebinds the button, clearing its listeners first so only the
                // current item's URL opens. The URL is the main host URL, then the info page path,
                // then KitId.
                bindings.KitTextField.text = kitFormat.Replace("%1", itemModel.KitText);
                bindings.KitButton.onClick.RemoveAllListeners();
                var url = MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "info/bsinfo.php?id=" + itemModel.KitId;
                bindings.KitButton.onClick.AddListener(() => Application.OpenURL(url));
            }
            else
            {
                entriesSorted.Remove(bindings.KitTextGroup);
            }

            bindings.BnschrsTextGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.BnschrsText));
            if (bindings.BnschrsTextGroup.activeSelf)
            {
                // Same scheme as the kit row, using BnschrsId and its own info page.
                bindings.BnschrsTextField.text = bnschrsFormat.Replace("%1", itemModel.BnschrsText);
                bindings.BnschrsButton.onClick.RemoveAllListeners();
                var url = MainConvergence.Ask<IMainHostNameProvider>().GetMainHostUrl() + "info/bonuschrsinfo.php?id=" + itemModel.BnschrsId;
                bindings.BnschrsButton.onClick.AddListener(() => Application.OpenURL(url));
            }
            else
            {
                entriesSorted.Remove(bindings.BnschrsTextGroup);
            }

            bindings.ArmbnschrsTextGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.ArmbnschrsText));
            if (bindings.ArmbnschrsTextGroup.activeSelf)
            {
                bindings.ArmbnschrsTextField.text = armbnschrsFormat.Replace("%1", itemModel.ArmbnschrsText);
            }
            else
            {
                entriesSorted.Remove(bindings.ArmbnschrsTextGroup);
            }

            // The expiry text is set once here and then refreshed by the coroutine that
            // ProceedWithSetup starts after content is built.
            bindings.ExpiryTextGroup.SetActive(itemModel.CheckTag(ItemTags.Expires));
            if (bindings.ExpiryTextGroup.activeSelf)
            {
                UpdateItemExpiry();
            }
            else
            {
                entriesSorted.Remove(bindings.ExpiryTextGroup);
            }

            // One socket row per socket; clicking a row navigates to that socket's IncArtId.
            if (itemModel.Sockets.Any())
            {
                bindings.SocketsGroup.SetActive(true);
                foreach (var socketModel in itemModel.Sockets)
                {
                    var instance = Instantiate(bindings.SocketPrefab, bindings.SocketsContainer.transform);
                    var instanceView = instance.GetComponent<ItemInfoSocketView>();
                    instanceView.SetModel(socketModel);
                    instanceView.OnTrigger += () => HandleAnotherItemTriggeredById(socketModel.IncArtId);

                    thingsToDestroyOnClear.Add(instance.gameObject);
                }
            }
            else
            {
                entriesSorted.Remove(bindings.SocketsGroup);
                bindings.SocketsGroup.SetActive(false);
            }

            // The rune view resolved in Start is reused, and only its model is replaced here.
            if (itemModel.Rune != null)
            {
                bindings.RuneRoot.SetActive(true);
                runeView.SetModel(itemModel.Rune);
            }
            else
            {
                bindings.RuneRoot.SetActive(false);
                entriesSorted.Remove(bindings.RuneRoot);
            }

            // Stripe pass: with entries A, B, C and D and B removed, A is index 0 and gets a
            // background, C is index 1 and gets none, and D is index 2 and gets one. Removed
            // entries yield -1 and get no background.
            bindings.QuantityGroupBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.QuantityGroup) % 2 == 0);
            bindings.MoneyViewBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.MoneyViewRoot) % 2 == 0);
            bindings.ItemTypeBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.ItemTypeGroup) % 2 == 0);
            bindings.CooldownBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.CooldownGroup) % 2 == 0);
            bindings.SlotTypeLineBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.SlotTypeLineRoot) % 2 == 0);
            bindings.KitTextBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.KitTextGroup) % 2 == 0);
            bindings.ExpiryTextBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.ExpiryTextGroup) % 2 == 0);
            // Unity's object truth test skips this when the binding is unassigned or destroyed.
            if (bindings.RuneRootBackground)
            {
                bindings.RuneRootBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.RuneRoot) % 2 == 0);
            }
            bindings.SocketsGroupBackground.SetActive(entriesSorted.FindIndex(o => o == bindings.SocketsGroup) % 2 == 0);

            // Requirement stats start hidden on each render. They are shown only for recipe items
            // that have a StatsList.
            bindings.RequirementStatsRoot.SetActive(false);
            if (itemModel.StatsList != null)
            {
                GameObject statsContainer;

                if (itemModel.IsRecipe)
                {
                    bindings.RequirementStatsRoot.SetActive(true);
                    bindings.StatsRoot.SetActive(false);
                    statsContainer = bindings.RequirementStatsContainer;
                }
                else
                {
                    statsContainer = bindings.StatsContainer;
                    var hasStats = itemModel.StatsList.Count > 0;
                    bindings.StatsRoot.SetActive(hasStats);
                    if (hasStats)
                    {
                        // The ammunition header depends on TypeId 6 and is set only when there are
                        // stats.
                        bindings.AmmunitionHeader.SetActive(itemModel.TypeId == 6);
                    }
                }

                // Stat row stripes continue after the entries left in entriesSorted. With 3
                // entries left, the first stat row gets index 3 and no background, and the second
                // gets index 4 and a background.
                var indexForWhiteBackground = entriesSorted.Count;
                foreach (var statData in itemModel.StatsList)
                {
                    var instance = Instantiate(bindings.StatBarPrefab, statsContainer.transform);
                    var instanceView = instance.GetComponent<ItemInfoStatView>();
                    instanceView.SetBackgroundVisibility((indexForWhiteBackground++ % 2) == 0);
                    instanceView.SetTexts(statData.Title, statData.Value);
                    instanceView.SetImprovement(statData.ImprovementPicturesListing, statData.ImprovementValue);
                    instanceView.SetAbilityId(statData.AbilityId);
                    // Only stats with a nonzero AbilityId get a click handler that opens ability
                    // info.
                    if (statData.AbilityId != 0)
                    {
                        instanceView.OnTrigger += () => MainConvergence.Ask<IAbilobuffInfo>().ShowAbilityInfo(statData.AbilityId);
                    }

                    thingsToDestroyOnClear.Add(instance);
                }
            }

            // Properties appear only for models without GiftInfo and with non-blank text. HTML
            // tags are converted for TextMeshPro.
            bindings.PropertiesGroupRoot.SetActive(itemModel.GiftInfo == null && !string.IsNullOrWhiteSpace(itemModel.PropertiesText));
            if (bindings.PropertiesGroupRoot.activeSelf)
            {
                bindings.PropertiesTextField.text = HtmlToTextMeshProTagsConverter.Convert(itemModel.PropertiesText);
            }

            bindings.BodyTextGroupRoot.SetActive(!string.IsNullOrWhiteSpace(itemModel.BodyText));
            if (bindings.BodyTextGroupRoot.activeSelf)
            {
                bindings.BodyHtmlBuilder.Render(itemModel.BodyText);
            }

            bindings.InShopTextGroup.SetActive(!string.IsNullOrWhiteSpace(itemModel.InShopText));
            if (bindings.InShopTextGroup.activeSelf)
            {
                bindings.InShopTextField.text = itemModel.InShopText;
            }

            if (itemModel.ForbiddenReasonsList.Any())
            {
                bindings.ForbiddenReasonsGroup.SetActive(true);
                foreach (var reasonText in itemModel.ForbiddenReasonsList)
                {
                    // Passing false keeps each reason row's local layout relative to the group it
                    // is parented under.
                    var reasonTextInstance = Instantiate(bindings.ForbiddenReasonPrefab, bindings.ForbiddenReasonsGroup.transform, false);
                    reasonTextInstance.SetText(reasonText);
                    thingsToDestroyOnClear.Add(reasonTextInstance.gameObject);
                }
            }
            else
            {
                bindings.ForbiddenReasonsGroup.SetActive(false);
            }

            // The per-purchase limit shows only for values above 1. The overall limit below shows
            // for any positive value; 3 bought of 10 fills %CURRENT% with 3 and %TOTAL% with 10.
            if (itemModel.OnePurchaseAmountLimit > 1)
            {
                bindings.BuyLimitGroup.SetActive(true);
                bindings.BuyLimitText.text = buyLimitFormat.Replace("%VAL%", itemModel.OnePurchaseAmountLimit.ToString());
            }
            else
            {
                bindings.BuyLimitGroup.SetActive(false);
            }

            if (itemModel.AllPurchasesAmountLimit > 0)
            {
                bindings.BoughtOfLimitGroup.SetActive(true);
                bindings.BoughtOfLimitText.text = boughtOfLimitFormat
                    .Replace("%CURRENT%", itemModel.PurchasedAmountTowardsLimit.ToString())
                    .Replace("%TOTAL%", itemModel.AllPurchasesAmountLimit.ToString());
            }
            else
            {
                bindings.BoughtOfLimitGroup.SetActive(false);
            }

            // The recipe block requires a non-null ProdTitle. The product line fills %COLOR%,
            // %TITLE% and %VAL%, and its button navigates to the product. Ingredient rows stripe
            // by their own index, with a background on the first.
            if (recipeInfo.ProdTitle != null)
            {
                bindings.RecipeInfoRoot.SetActive(true);
                bindings.ProductField.text = productInfoFormat
                    .Replace("%COLOR%", recipeInfo.ProdColor)
                    .Replace("%TITLE%", recipeInfo.ProdTitle)
                    .Replace("%VAL%", recipeInfo.ProdCnt);
                bindings.ProductButton.onClick.RemoveAllListeners();
                bindings.ProductButton.onClick.AddListener(() =>
                {
                    HandleAnotherItemTriggeredById(recipeInfo.ProdArticuleId);
                });
                for (int i = 0; i < itemModel.RecipeInfo.IngredientsList.Count; i++)
                {
                    var ingredientData = itemModel.RecipeInfo.IngredientsList[i];
                    var newInstance = Instantiate(bindings.IngredientPrefab, bindings.IngredientsContainer.transform);
                    newInstance.SetBackgroundVisibility((i%2) == 0);
                    newInstance.Setup(ingredientData.Color, ingredientData.Text, ingredientData.Cnt);
                    // ingredientData is declared inside the loop body, so each handler keeps its
                    // own ingredient even though i is shared across iterations.
                    newInstance.OnTrigger += () =>
                    {
                        HandleAnotherItemTriggeredById(ingredientData.ArticuleId);
                    };
                    thingsToDestroyOnClear.Add(newInstance.gameObject);
                }
            }
            else
            {
                bindings.RecipeInfoRoot.SetActive(false);
            }
        }

        /// <summary>
        /// Same conversion as UpdateGiftExpiry, but it writes the item layout's expiry field.
        /// </summary>
        private void UpdateItemExpiry()
        {
            var timeSpan = TimeSpan.FromSeconds(itemModel.ExpirySeconds);
            bindings.ExpiryTextField.text = localizationService.LocalizeTimeSpanAbbreviated(timeSpan);
        }

        /// <summary>
        /// Marks the instance so that a render reached after destruction is reported instead of
        /// run.
        /// </summary>
        private void OnDestroy()
        {
            isDestroyed = true;

            this.Trace(LogType.Log, "ItemInfoInner diagnostics: Destroy!");
        }
    }
}
