namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {
	/// <summary>
	/// Wraps data fetched from the server about a badge.
	/// We should not be using instances of this type in the GUI directly,
	/// as this data has to be transformed first.
	/// </summary>
	public interface IBadgeData {

		/// <summary>
		/// Timestamp is kept as a string exactly as received and is not parsed here.
		/// </summary>
		string Timestamp { get; }
		string Description { get; }
		long ArticuleId { get; }
		long Articule { get; }
		string Title { get; }
		int BadgePrice { get; }
		/// <summary>
		/// Org and the two Sale strings sit beside BadgePrice, which suggests an old price and sale
		/// figures for display.
		/// </summary>
		int BadgePriceOrg { get; }
		string BadgePriceSale { get; }
		string BadgePriceSaleAbs { get; }
		string BadgeColor { get; }
		int BadgeAmount { get; }
		string PathToForegroundFile { get; }
		string PathToBackgroundFile { get; }
		/// <summary>
		/// One foreground path per platform; the consumer picks the one for the running build.
		/// </summary>
		string PathToForegroundWebGL { get; }
		string PathToForegroundDesktop { get; }
		string PathToForegroundAndroid { get; }
		string PathToForegroundIos { get; }
		bool Tradeable { get; }

	} // end of badge data interface

} // end of namespace
