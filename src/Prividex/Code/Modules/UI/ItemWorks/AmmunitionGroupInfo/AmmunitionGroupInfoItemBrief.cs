using Prividex.Code.Common.Data.Item;

namespace Prividex.Code.Modules.UI.ItemWorks.AmmunitionGroupInfo
{
    /// <summary>
    /// Represents an item brief, extends the <see cref="IItemBrief"/> interface.
    /// </summary>
    internal struct AmmunitionGroupInfoItemBrief: IItemBrief
    {
        /// <summary>
        /// Gets the article ID of the item.
        /// </summary>
        public long ArticuleId { get; internal set; }
        
        /// <summary>
        /// Gets the color of the article.
        /// </summary>
        public string ArticuleColor { get; internal set; }
        
        /// <summary>
        /// Gets the text of the item.
        /// </summary>
        public string Text { get; internal set; }
    }
    
}
