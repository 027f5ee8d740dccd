/*
 * Bank chest record: id, title, cell count, owner clan id and a clan-chest put permission.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankChestData
    {
        long Id { get; }
        string Title { get;  }
        int CellsNumber { get; }
        long OwnerClanId { get; }
        bool PutIntoClanChestAllowed { get; }
    }
}
