/*
 * Fills an item-info panel from an item model with its title and colour, an optional actions
 * button, an expiry countdown and an HTML body, or only the title for gift content. Run can arrive
 * before Unity calls Start. In that case the model waits in pendingItemModel and is applied in
 * Start, after the body's link handlers are subscribed. ProceedWithSetup stores a shallow clone,
 * builds the content, and starts a one-second expiry refresh when the item expires. It then raises
 * OnDone, which the positioning script uses to resize the window. Clear stops that refresh, and
 * the manager calls it when a hint is hidden.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ZenbeRix.Common.Scripts.HTMLGameObjectBuilder;
using ZenbeRix.Common.Universal;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Utils;
using Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions;
using Prividex.Code.Modules.UI.UiContext.Abstractions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ZenbeRix.TempEffects.Scripts
{
    public class TempEffectItemInfoInner : MonoBehaviour
    {
        /// <summary>
        /// Raised at the end of each setup, after all content is built. It is not raised when setup
        /// is skipped because the component was destroyed.
        /// </summary>
        internal event Action OnDone;
        [SerializeField] private TempEffectItemInfoInnerBindings bindings;
        private IItemModel itemModel;
        private bool isStarted;
        private IItemModel pendingItemModel;
        private bool isDestroyed;
        private ItemInfoModes mode;
        private Coroutine updateExpiryCoroutine;
        /// <summary>
        /// One instance is reused on every loop of the expiry coroutine, so each pass waits one
        /// second without allocating a new wait object.
        /// </summary>
        private WaitForSeconds updateExpiryWait = new WaitForSeconds(1);


        /// <summary>
        /// Setting isStarted only after subscribing keeps a setup from running before the link
        /// handlers exist. The pending model is applied once and then dropped.
        /// </summary>
        private void Start()
        {
            bindings.BodyHtmlBuilder.OnAvatarLinkTrigger += HandleAvatarLinkTrigger;
            bindings.BodyHtmlBuilder.OnAbilityLinkTrigger += HandleAbilityLinkTrigger;

            isStarted = true;
            if (pendingItemModel != null)
            {
                ProceedWithSetup(pendingItemModel);
                pendingItemModel = null;
            }
        }

        /// <summary>
        /// The mode is stored before the started check because ProceedWithSetup reads it, including
        /// when it runs later from Start. A second Run before Start replaces the pending model, so
        /// only the latest one is shown.
        /// </summary>
        public void Run(ItemInfoContext itemInfoContext, List<IAbstractUiContext> n, ItemInfoModes itemInfoMode)
        {
            this.Trace(LogType.Log, $"ItemInfoInner diagnostics -1: {itemInfoContext.ItemModel.ArticuleId}");
            mode = itemInfoMode;

            if (isStarted)
            {
                ProceedWithSetup(itemInfoContext.ItemModel);
            }
            else
            {
                pendingItemModel = itemInfoContext.ItemModel;
            }
        }

        private void HandleAbilityLinkTrigger(long abilityId)
        {
            Shortcuts.AbilobuffInfo.ShowAbilityInfo(abilityId);
        }

        private void HandleActionsButtonClick()
        {
            Shortcuts.ItemCustomActions.ShowCustomActionsForItem(itemModel);
        }

        private void HandleAvatarLinkTrigger(string url)
        {
            Shortcuts.ExternalImageDisplay.ShowImage(url);
        }

        private void ProceedWithSetup(IItemModel newItemModel)
        {
            this.Trace(LogType.Log, $"ItemInfoInner diagnostics 0: {newItemModel.ArticuleId}");

            this.Trace(LogType.Log, $"ItemInfoInner diagnostics 1: {bindings != null}");

            // If a destroyed component still receives a setup, such as one left pending, it sends
            // a silent bug report and returns before touching any bindings.
            if (isDestroyed)
            {
                Shortcuts.BugReporter?.SendSilentBugReport("ItemInfoInner super bug :)", "ItemInfoInner super bug :)",
                    true);
                return;
            }

            // Stopping the old expiry coroutine first means a panel reused for another item never
            // keeps refreshing the previous one.
            Clear();
            itemModel = newItemModel.CloneCurrentShallow();
            itemModel.OverrideAmountText = "";

            var needActionsButton = false;
            // The button can only appear in UI mode for items tagged MayShowActions. In Hint mode
            // the flag stays false and the holder below is hidden.
            if (this.mode == ItemInfoModes.UI && itemModel.CheckTag(ItemTags.MayShowActions))
            {
                needActionsButton |= (itemModel.CheckTag(ItemTags.OwnerInventory) || itemModel.CheckTag(ItemTags.PublicItem)) &&
                                     (itemModel.CustomActionsList.Any() || itemModel.Destruction);
                // && binds tighter than ||, so CanDropGift alone turns the button on, without any
                // inventory tag.
                needActionsButton |= itemModel.CanBeTrashed && itemModel.CheckTag(ItemTags.OwnerInventory) ||
                                     itemModel.CanDropGift;
                needActionsButton |= itemModel.CanBeEquipped && itemModel.CheckTag(ItemTags.OwnerInventory);
                needActionsButton |= itemModel.CanBeUnequipped && itemModel.CheckTag(ItemTags.OwnerPaperdoll);
                needActionsButton |= itemModel.CanBeTrashed && itemModel.CheckTag(ItemTags.IndefiniteItem);

                // A single listener is kept across setups. It reads the itemModel field, so it
                // acts on the current item when clicked.
                bindings.ActionsButton.onClick.RemoveListener(HandleActionsButtonClick);
                bindings.ActionsButton.onClick.AddListener(HandleActionsButtonClick);
            }

            bindings.ActionsButtonHolder.SetActive(needActionsButton);


            MakeCommonContent();

            // When the gift has a sender nick, every item-content object is hidden and the expiry
            // and body sections are not built, so only the title shows.
            var isGiftContent = itemModel.GiftInfo != null && !string.IsNullOrEmpty(newItemModel.GiftInfo.FromNick);
            foreach (var itemContent in bindings.ItemContents)
            {
                itemContent.SetActive(!isGiftContent);
            }

            if (!isGiftContent)
            {
                MakeItemInfoContent();
            }


            //Update displayed item Expiry
            TryToRunExpiryUpdateCoroutine();
            OnDone?.Invoke();
        }

        private void OnEnable()
        {
            TryToRunExpiryUpdateCoroutine();
        }

        /// <summary>
        /// Unity cannot start a coroutine on an inactive object, so when the panel is hidden this
        /// waits for OnEnable. Any running loop is stopped first, so only one refresh loop exists.
        /// </summary>
        private void TryToRunExpiryUpdateCoroutine()
        {
            if (gameObject.activeInHierarchy && itemModel != null &&
                itemModel.CheckTag(ItemTags.Expires))
            {
                if (updateExpiryCoroutine != null)
                {
                    StopCoroutine(updateExpiryCoroutine);
                }

                updateExpiryCoroutine = StartCoroutine(PeriodicallyUpdateExpiry());
            }
        }

        /// <summary>
        /// Loops forever. It ends only when Clear or a restart stops it, or when Unity stops
        /// coroutines because the object was deactivated.
        /// </summary>
        private IEnumerator PeriodicallyUpdateExpiry()
        {
            while (true)
            {
                UpdateExpiry();

                yield return updateExpiryWait;
            }
        }

        private void UpdateExpiry()
        {
            UpdateItemExpiry();
        }

        internal void Clear()
        {
            if (updateExpiryCoroutine != null)
            {
                StopCoroutine(updateExpiryCoroutine);
                updateExpiryCoroutine = null;
            }
        }

        private void MakeCommonContent()
        {
            bindings.TitleTextField.text = HtmlToTextMeshProTagsConverter.Convert(itemModel.Title);
            bindings.TitleTextField.color = itemModel.Color;
        }

        private void MakeItemInfoContent()
        {
            // Sorted by sibling index so the alternation follows the order the entries appear in
            // the layout. ToList makes a new list, so the Remove below leaves the serialized list
            // untouched.
            var sortedEntries = bindings.ItemEntriesWithAlternatingBackgrounds
                .OrderBy(o => o.transform.GetSiblingIndex()).ToList();
            bindings.ExpiryTextGroup.SetActive(itemModel.CheckTag(ItemTags.Expires));
            if (bindings.ExpiryTextGroup.activeSelf)
            {
                UpdateItemExpiry();
            }
            else
            {
                sortedEntries.Remove(bindings.ExpiryTextGroup);
            }

            // The background shows at even positions. For example, with the expiry group at sorted
            // index 2, 2 % 2 == 0 and it shows; at index 1 it is hidden. After removal FindIndex
            // gives -1, and -1 % 2 is -1, so it is hidden too.
            bindings.ExpiryTextBackground.SetActive(
                sortedEntries.FindIndex(o => o == bindings.ExpiryTextGroup) % 2 == 0);

            // A body that is empty or whitespace-only hides the group and skips rendering.
            bindings.BodyTextGroupRoot.SetActive(!string.IsNullOrWhiteSpace(itemModel.BodyText));
            if (bindings.BodyTextGroupRoot.activeSelf)
            {
                bindings.BodyHtmlBuilder.Render(itemModel.BodyText);
            }
        }

        private void UpdateItemExpiry()
        {
            // The seconds become a TimeSpan for abbreviated localisation. The text changes only
            // when ExpirySeconds returns a new value on the next one-second pass.
            var timeSpan = TimeSpan.FromSeconds(itemModel.ExpirySeconds);
            bindings.ExpiryTextField.text = Shortcuts.LocalizationService.LocalizeTimeSpanAbbreviated(timeSpan);
        }

        private void OnDestroy()
        {
            // Checked at the start of ProceedWithSetup, so a setup reaching this component after
            // destruction is reported instead of run.
            isDestroyed = true;
            this.Trace(LogType.Log, "ItemInfoInner diagnostics: Destroy!");
        }
    }
}
