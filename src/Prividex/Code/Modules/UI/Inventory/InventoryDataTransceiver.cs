/*
 * Fetches inventory XML through the XmlDataProvider obtained from Convergence, deserializes it
 * with XmlSerializer into InventoryPrimaryDataRoot or InventoryFullDataRoot, and hands the result
 * to the caller's handler; SaveSorting posts an item order instead. Each full-data loader only
 * picks a URL from InventoryPathsProvider and then goes through the shared private Load, so
 * parsing and error wording live in one place. The paths field is filled in Start, so every method
 * reading it needs Start to have run first. Every fetch passes cache: false.
 */
using System;
using System.Xml.Linq;
using System.Xml.Serialization;
using com.rensavik.Unity.Converged;
using Prividex.Code.Common.Data.Item;
using Prividex.Code.Modules.UI.Inventory.Abstractions;
using Prividex.Code.Common.EnumsAndConstants.Item;
using Prividex.Code.Common.Xml;
using System.Collections.Generic;
using System.Linq;
using Prividex.Code.Common.Interfaces.UI;
using UnityEngine;

namespace Prividex.Code.Modules.UI.Inventory {
internal class InventoryDataTransceiver : ConvergedMonoBehaviour, IInventoryDataTransceiver {

    /// <summary>
    /// Null until Start assigns it, so SaveSorting and the full-data loaders must not be called
    /// earlier.
    /// </summary>
    private InventoryPathsProvider paths;

    private void Start() {
        paths = Convergence.Ask<InventoryPathsProvider>();
    }

    /// <summary>
    /// Adapter for callers that want the IInventoryPrimaryData interface: the lambda's explicit
    /// InventoryPrimaryDataRoot parameter selects the concrete overload below, whose root is then
    /// passed on as the interface.
    /// </summary>
    public void LoadPrimaryDataAsync(InventoryRequestVariants requestItemsFor, Action<IInventoryPrimaryData> handler, Action<string> errorHandler) {
        LoadPrimaryDataAsync(requestItemsFor, (InventoryPrimaryDataRoot root) => {
            handler(root);
        }, errorHandler);
    }

    /// <summary>
    /// Looks the paths provider up on each call instead of using the paths field, so this overload
    /// does not depend on Start having run.
    /// </summary>
    public void LoadPrimaryDataAsync(InventoryRequestVariants requestItemsFor, Action<InventoryPrimaryDataRoot> handler, Action<string> errorHandler) {
        var url = Convergence.Ask<InventoryPathsProvider>().GetPathToPrimaryInventoryData(requestItemsFor);
        Convergence.Ask<XmlDataProvider>().FetchAsync(url, delegate(XDocument xDocument) {
            // A new serializer is built each time a document arrives, and the XDocument is read
            // through CreateReader, so the root type's XML mapping decides what is read.
            var serializer = new XmlSerializer(typeof(InventoryPrimaryDataRoot));
            var root = (InventoryPrimaryDataRoot)serializer.Deserialize(xDocument.CreateReader());
            handler(root);
        }, delegate(string error) {
            // The URL goes only to the log; errorHandler, which may be null, receives the
            // provider's raw error text, whereas Load below folds the URL into the message it
            // passes on.
            Debug.LogError($"XML document '{url}' failed to load, sorry.");
            errorHandler?.Invoke(error);
        }, cache: false);
    }

    internal void SaveSorting(ItemTags tabTag, IEnumerable<long> itemIds, Action callback) {
        var url = paths.GetPathToSorting(tabTag);
        // Ids are sent comma-joined as the single 'sort' argument, e.g. ids 5, 12 and 7 give
        // sort="5,12,7"; an empty sequence gives an empty string.
        var arguments = new Dictionary<string, string> { { "sort", string.Join(",", itemIds) } };
        // The response is ignored and null is passed as the error callback, so callback, which may
        // itself be null, is invoked only from the success delegate.
        Convergence.Ask<XmlDataProvider>().FetchAsync(url, arguments, _ => { callback?.Invoke(); }, null);
    }

    public void LoadFullDataAsync(ItemTags tabTag, List<long> itemIds, Action<InventoryFullDataRoot> handler, Action<string> errorHandler) {
        var path = paths.GetPathToFullInventoryData(tabTag, itemIds);
        Load(path, handler, errorHandler);
    }

    /// <summary>
    /// This and the loaders below take Action&lt;IInventoryFullDataRoot&gt;; handing it to Load,
    /// which expects Action&lt;InventoryFullDataRoot&gt;, compiles through delegate contravariance
    /// because InventoryFullDataRoot implements that interface.
    /// </summary>
    public void LoadArbitraryItems(IEnumerable<long> ids, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToArbitraryItems(ids), handler, errorHandler);
    }

    public void LoadItemsForRuneApplication(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForRuneApplication(baseSlotId), handler, errorHandler);
    }

    public void LoadItemsForPickingRuneOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForPickingRuneOut(), handler, errorHandler);
    }

    public void LoadItemsForRuneDestruction(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForRuneDestruction(), handler, errorHandler);
    }

    public void LoadItemsForEncrustation(int baseSlotId, int encrustationSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForEncrustation(baseSlotId, encrustationSlotId), handler, errorHandler);
    }

    public void LoadItemsForPickingGemOut(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForPickingGemOut(), handler, errorHandler);
    }

    public void LoadItemsForEnchanting(int baseSlotId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForEnchanting(baseSlotId), handler, errorHandler);
    }

    public void LoadItemsForDisenchanting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForDisenchanting(), handler, errorHandler);
    }

    public void LoadItemsForTakingOutEnchantment(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForTakingOutEnchantment(), handler, errorHandler);
    }

    public void LoadItemsForImproving(string actionCode, long articuleId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForImproving(actionCode), handler, errorHandler);
    }

    public void LoadItemsForKrineUsage(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForKrineUsage(itemLink, unpackId), handler, errorHandler);
    }

    public void LoadInvokingItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToInvokingItemsForItemUnpacking(itemLink, unpackId), handler, errorHandler);
    }

    public void LoadTargetItemsForItemUnpacking(int itemLink, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToTargetItemsForItemUnpacking(itemLink, unpackId), handler, errorHandler);
    }

    public void LoadItemsForSealApplicationOnPresetPlayer(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForSealApplicationOnPresetPlayer(), handler, errorHandler);
    }

    public void LoadItemsForSealApplication(long sealId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForSealApplication(sealId), handler, errorHandler);
    }

    public void LoadItemsForGifting(Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForGifting(), handler, errorHandler);
    }

    public void LoadTransforItems1(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForTransfor1(itemId, unpackId), handler, errorHandler);
    }

    public void LoadTransforItems2(long itemId, string unpackId, Action<IInventoryFullDataRoot> handler, Action<string> errorHandler) {
        Load(paths.GetPathToItemsForTransfor2(itemId, unpackId), handler, errorHandler);
    }

    /// <summary>
    /// Shared by all full-data loaders: fetches url uncached, deserializes the document as
    /// InventoryFullDataRoot and calls handler; on failure errorHandler, if set, gets one message
    /// holding both the URL and the provider's error, and nothing is logged here.
    /// </summary>
    private void Load(string url, Action<InventoryFullDataRoot> handler, Action<string> errorHandler) {
        Convergence.Ask<XmlDataProvider>().FetchAsync(url, delegate(XDocument xDocument) {
            var serializer = new XmlSerializer(typeof(InventoryFullDataRoot));
            var root = (InventoryFullDataRoot)serializer.Deserialize(xDocument.CreateReader());
            handler(root);
        }, delegate(string error) {
            errorHandler?.Invoke($"XML document '{url}' failed to load, sorry. Error: {error}");
        }, cache: false);
    }

}
}
