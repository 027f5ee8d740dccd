/*
 * Read-only data for one badge price entry: identity by articule, title and description, several
 * price fields, a colour string, an amount, foreground and background file paths, per-platform
 * foreground paths and a tradeable flag.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IBadgeData
    {
        bool IsItemInstance { get; }
        string Timestamp { get; }
        string Description { get; }
        long ArticuleId { get; }
        long Articule { get; }
        string Title { get; }
        int BadgePrice { get; }
        /// <summary>
        /// BadgePrice and BadgePriceOrg are ints while the two sale fields are strings, so sale
        /// values must be parsed before any arithmetic.
        /// </summary>
        int BadgePriceOrg { get; }
        string BadgePriceSale { get; }
        string BadgePriceSaleAbs { get; }
        string BadgeColor { get; }
        int BadgeAmount { get; }
        string PathToForegroundFile { get; }
        string PathToBackgroundFile { get; }
        string PathToForegroundWebGL { get; }
        string PathToForegroundDesktop { get; }
        string PathToForegroundAndroid { get; }
        string PathToForegroundIos { get; }
        bool Tradeable { get; }
    }
}
