/*
 * Single method returning an item model; IItem extends this interface.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemModelProvider
    {
        IItemModel GetItemModel();
    }
}
