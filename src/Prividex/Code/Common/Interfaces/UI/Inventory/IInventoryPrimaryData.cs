/*
 * Primary inventory data, carrying only the item count.
 */
namespace Prividex.Code.Common.Interfaces.UI.Inventory
{
    public interface IInventoryPrimaryData
    {
        int ItemsCount { get; }
    }
}
