/*
 * Fetches item models through callbacks instead of return values: by articule ids, with an
 * optional flag to treat the cache as dirty, or as inventory models by item ids.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public interface IItemsInfoProvider
    {
        void FetchItemModelsForItemArticuleIds(long[] articuleIds, Action<List<IItemModel>> handler,
                                               bool cacheDirty = false);
        void FetchInventoryItemModelsForItemIds(long[] itemIds, Action<List<IItemModel>> handler);
    }
}
