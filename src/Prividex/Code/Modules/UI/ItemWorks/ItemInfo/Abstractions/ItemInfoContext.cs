/*
 * Display modes for item info, and the context value that carries the item model.
 */
using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;
using Prividex.Code.Modules.UI.UiContext.Abstractions;

namespace Prividex.Code.Modules.UI.ItemWorks.ItemInfo.Abstractions
{
    public enum ItemInfoModes
    {
        Hint,
        UI,
        FromInventory,
    }

    /// <summary>
    /// A struct, so each assignment copies it; implementing IAbstractUiContext lets it sit in lists
    /// of UI contexts.
    /// </summary>
    public struct ItemInfoContext : IAbstractUiContext
    {
        public IItemModel ItemModel { get; set; }
    }
}
