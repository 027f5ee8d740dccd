/*
 * Hands paperdoll item models to the given handler instead of returning them, so callers continue
 * inside the handler.
 */
using System;
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Common.Abstractions.UI.Paperdoll
{
    public interface IPaperdollItemModelsProvider
    {
        void GetItemModelsAsync(Action<List<IItemModel>> handler);
    }
}
