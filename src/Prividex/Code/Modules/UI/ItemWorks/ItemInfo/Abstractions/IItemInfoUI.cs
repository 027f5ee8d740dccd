/*
 * Contract for opening an item info UI, either from a bare item model or from a context with
 * earlier UI contexts, and for closing it.
 */
using System.Collections.Generic;
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.UiContext.Abstractions;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions
{
    public interface IItemInfoUI
    {
        void Launch(IItemModel itemModel);
        void Launch(ItemInfoContext context, List<IAbstractUiContext> previousUiContexts);
        void Close();
    }
}
