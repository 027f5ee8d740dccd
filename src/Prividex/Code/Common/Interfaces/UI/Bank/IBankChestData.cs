/*
 * Describes one bank chest: its long id, title, number of cells, owning clan id, and whether items
 * may be put into a clan chest.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankChestData
    {
        long Id { get; }
        
        string Title { get; }
        
        int CellsNumber { get; }
        
        long OwnerClanId { get; }

        bool PutIntoClanChestAllowed { get; }
    }
}
