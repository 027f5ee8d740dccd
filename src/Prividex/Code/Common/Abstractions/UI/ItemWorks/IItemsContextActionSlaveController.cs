/*
 * Lets a controller receive a predicate of type ItemContextActionCheck, which returns true or
 * false for each item model it is asked about.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks
{
    public delegate bool ItemContextActionCheck(Item.IItemModel itemModel);

    public interface IItemsContextActionSlaveController
    {
        void SetItemsContextActionCheckFunction(ItemContextActionCheck checkFunction);
    }
}
