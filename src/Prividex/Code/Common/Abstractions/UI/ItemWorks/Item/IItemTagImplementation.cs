/*
 * Ties an implementation to one ItemTags value through a read-only ItemTag.
 */
using Prividex.Code.Common.EnumsAndConstants.Item;

namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemTagImplementation
    {
        ItemTags ItemTag { get; }
    }
}
