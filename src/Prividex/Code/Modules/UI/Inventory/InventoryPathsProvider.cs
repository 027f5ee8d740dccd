/*
 * Builds the request URLs the inventory UI uses to fetch backpack data, each one the main host URL
 * from IMainHostNameProvider followed by a fixed script path and query parameters. Start must run
 * before any getter, because it fills the variant-to-suffix table and resolves the host provider.
 * Until then both fields are null and every method throws. Most methods append a mode value naming
 * the wanted item set, plus optional ids, slots or unpack ids.
 */
using System.Collections.Generic;
using System.Linq;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory
{
    public class InventoryPathsProvider : ConvergedMonoBehaviour
    {
        /// <summary>
        /// Suffixes used by GetPathToPrimaryInventoryData, keyed by request variant; a variant
        /// missing from this table gets no building parameter at all.
        /// </summary>
        private Dictionary<InventoryRequestVariants, string> variantToPostfix;
        private IMainHostNameProvider mainPathsProvider;

        private void Start()
        {
            variantToPostfix = new Dictionary<InventoryRequestVariants, string>();
            variantToPostfix.Add(InventoryRequestVariants.Trade, "&building=trade");
            variantToPostfix.Add(InventoryRequestVariants.Mail, "&building=mail");
            variantToPostfix.Add(InventoryRequestVariants.Bank, "&building=bank");
            variantToPostfix.Add(InventoryRequestVariants.Clan, "&building=clan");
            variantToPostfix.Add(InventoryRequestVariants.Faction, "&building=csafe");
            variantToPostfix.Add(InventoryRequestVariants.Junkman, "&building=junkman");
            variantToPostfix.Add(InventoryRequestVariants.Auction, "&building=auction");
            variantToPostfix.Add(InventoryRequestVariants.Crystals, "&building=auction&crystal=1");
            variantToPostfix.Add(InventoryRequestVariants.EnlightingGem, "&building=incr_trade&only_drills=1");
            variantToPostfix.Add(InventoryRequestVariants.Krin, "&building=incr_trade");

            mainPathsProvider = Convergence.Ask<IMainHostNameProvider>();
        }

        /// <summary>
        /// For a variant not in the table, TryGetValue leaves postfix null, and concatenating null
        /// adds nothing, so the URL ends at mode=backpack_matrix; for Mail it ends with
        /// &amp;building=mail.
        /// </summary>
        public string GetPathToPrimaryInventoryData(InventoryRequestVariants requestItemsFor)
        {
            string postfix;
            variantToPostfix.TryGetValue(requestItemsFor, out postfix);
            return mainPathsProvider.GetMainHostUrl() + "xml/persxml.php?mode=backpack_matrix" + postfix;
        }

        /// <summary>
        /// There are three cases. The whole-inventory tab with at least one id gives
        /// bpxml?itemids=5,7 for ids [5, 7]. The whole-inventory tab with a null or empty list
        /// gives bare bpxml. Any other tab adds the mode from ItemTagsConverter and the joined ids;
        /// that branch passes itemIds straight to string.Join, so it needs a non-null list, and an
        /// empty list yields an empty itemids value.
        /// </summary>
        public string GetPathToFullInventoryData(ItemTags tabTag, List<long> itemIds)
        {
            return tabTag == ItemTags.FilterWholeInventory
                ? itemIds != null && itemIds.Any()
                    ? mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?itemids=" + string.Join(",", itemIds)
                    : mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml"
                : mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=" + ItemTagsConverter.TabTagToTabString(tabTag) + "&itemids=" + string.Join(",", itemIds);
        }

        /// <summary>
        /// The tab is sent as its converted string; the item order itself is not part of this URL.
        /// </summary>
        internal string GetPathToSorting(ItemTags tabTag)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=save_sort&sort_mode=" + ItemTagsConverter.TabTagToTabString(tabTag);
        }

        /// <summary>
        /// Only three action codes add an imprtype: itemimpr_r gives r, and itemimpr_v and
        /// itemimpr_v2 both give v. Any other code, null included, leaves the URL at
        /// mode=items_impr.
        /// </summary>
        public string GetPathToItemsForImproving(string actionCode)
        {
            var result = "";
            switch (actionCode)
            {
                case "itemimpr_r":
                    result += "&imprtype=r";
                    break;
                case "itemimpr_v2":
                case "itemimpr_v":
                    result += "&imprtype=v";
                    break;
            }

            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_impr" + result;
        }

        public string GetPathToArbitraryItems(IEnumerable<long> itemIds)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?itemids=" + string.Join(",", itemIds);
        }

        public string GetPathToItemsForRuneDestruction()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_uugrune";
        }

        public string GetPathToItemsForPickingRuneOut()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_rune_out";
        }

        public string GetPathToItemsForRuneApplication(int baseSlotId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_enchant&artslot=" + baseSlotId;
        }

        /// <summary>
        /// A slot id of zero counts as not set and its parameter is left out, so (3, 0) gives
        /// mode=items_pastegem&amp;artslot=3 and (0, 0) gives the bare mode.
        /// </summary>
        public string GetPathToItemsForEncrustation(int baseSlotId, int encrustationSlotId)
        {
            var result = mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_pastegem";
            result += baseSlotId != 0 ? "&artslot=" + baseSlotId : "";
            result += encrustationSlotId != 0 ? "&stoneslot=" + encrustationSlotId : "";
            return result;
        }

        public string GetPathToItemsForPickingGemOut()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_gemgetout";
        }

        public string GetPathToItemsForEnchanting(int baseSlotId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_sharpen&artslot=" + baseSlotId;
        }

        public string GetPathToItemsForDisenchanting()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_unsrpn";
        }

        public string GetPathToItemsForTakingOutEnchantment()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_sharpen_out";
        }

        /// <summary>
        /// unpackId is optional: null omits unpack_id, while an empty string still appends an empty
        /// unpack_id parameter.
        /// </summary>
        public string GetPathToItemsForKrineUsage(int itemLink, string unpackId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_random&itemlink=" + itemLink + (unpackId != null ? "&unpack_id=" + unpackId : "");
        }

        /// <summary>
        /// This method and the next build the same unpacking request and differ only in
        /// typerequest, 2 here and 1 there.
        /// </summary>
        public string GetPathToInvokingItemsForItemUnpacking(int itemLink, string unpackId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_unpack&itemlink=" + itemLink + "&typerequest=2" + (unpackId != null ? "&unpack_id=" + unpackId : "");
        }

        public string GetPathToTargetItemsForItemUnpacking(int itemLink, string unpackId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_unpack&itemlink=" + itemLink + "&typerequest=1" + (unpackId != null ? "&unpack_id=" + unpackId : "");
        }

        public string GetPathToItemsForSealApplicationOnPresetPlayer()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_pechat";
        }

        public string GetPathToItemsForSealApplication(long sealId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=itemid&itemid=" + sealId;
        }

        public string GetPathToItemsForGifting()
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=gifts";
        }

        /// <summary>
        /// Transfor1 and Transfor2 differ only in typerequest (1 or 2); the item id is sent as
        /// obj_id, and a null unpackId is left out.
        /// </summary>
        public string GetPathToItemsForTransfor1(long itemId, string unpackId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_transfor&obj_id=" + itemId + "&typerequest=1" + (unpackId != null ? "&unpack_id=" + unpackId : "");
        }

        public string GetPathToItemsForTransfor2(long itemId, string unpackId)
        {
            return mainPathsProvider.GetMainHostUrl() + "srv/user/bpxml?mode=items_transfor&obj_id=" + itemId + "&typerequest=2" + (unpackId != null ? "&unpack_id=" + unpackId : "");
        }
    }
}
