/*
 * Shows a fixed set of loot items whose articule ids are entered in the Inspector as one
 * comma-separated string. Start parses the ids, seeds a dictionary with a null slot for each, and
 * requests all their models in one call. HandleModels fills the slots and produces a pooled item
 * under the container for every filled slot. It logs each id left empty and each model received
 * without being requested.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.MainConvergenceShortcut;
using UnityEngine;

namespace Prividex.Code.Modules.UI.ColosseumEtc.Instance
{
  internal class ColosseumEtcLootItems : MonoBehaviour
  {
    [SerializeField]
    private GameObject container;
    [SerializeField]
    private string articuleIdsCommaSeparated;
    private Dictionary<long, IItemModel> articuleIdToItemModel;

    private void Start()
    {
      this.articuleIdToItemModel = new Dictionary<long, IItemModel>();
      // Each piece goes to long.Parse, so "101,102" gives two ids. An empty piece or a non-number
      // throws, and a repeated id throws on Add.
      string[] articuleIdStrings = this.articuleIdsCommaSeparated.Split(',');
      long[] articuleIds = new long[articuleIdStrings.Length];
      for (int index = 0; index < articuleIdStrings.Length; ++index)
      {
        articuleIds[index] = long.Parse(articuleIdStrings[index]);
        this.articuleIdToItemModel.Add(articuleIds[index], null);
      }
      MainConvergence.Ask<IItemsInfoProvider>().FetchItemModelsForItemArticuleIds(articuleIds, new Action<List<IItemModel>>(this.HandleModels), false);
    }

    private void HandleModels(List<IItemModel> itemsModels)
    {
      foreach (IItemModel itemModel in itemsModels)
      {
        if (this.articuleIdToItemModel.ContainsKey(itemModel.ArticuleId))
          this.articuleIdToItemModel[itemModel.ArticuleId] = itemModel;
        else
          Debug.LogError(string.Format("{0} received item model with articule id '{1}', but didn't request it. This is not fatal but is strange. The item won't be displayed as it is irrelevant.", nameof (ColosseumEtcLootItems), itemModel.ArticuleId));
      }
      IItemsFactory itemsFactory = MainConvergence.Ask<IItemsFactory>();
      
      // Items are produced in dictionary enumeration order, not in the order the response listed
      // them.
      foreach (KeyValuePair<long, IItemModel> keyValuePair in this.articuleIdToItemModel)
      {
        long key = keyValuePair.Key;
        IItemModel itemModel = keyValuePair.Value;
        if (itemModel != null)
          itemsFactory.ProduceRegularItemFromPool(itemModel, this.container.transform);
        else
          Debug.LogError(string.Format("{0} didn't receive requested item model with articule id '{1}'. This is not fatal, but the item won't be displayed, sorry.", nameof (ColosseumEtcLootItems), key));
      }
    }
  }
}
