/*
 * Describes a store product: its store-specific id, its price and two amounts, all as strings,
 * plus a best-value flag.
 */
namespace Prividex.Code.Modules.Purchasing.Abstractions
{
    public interface IPurchasingProduct
    {
        string StoreSpecificId { get; }
        string Price { get; }
        string CrystalsAmount { get; }
        string NameCoinsAmount { get; }
        bool IsBestValue { get; }
    }
}
