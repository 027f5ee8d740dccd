namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Wraps data fetched from the server about an item's rune.
	/// We should not be using instances of this type in the GUI directly,
	/// as this data has to be transformed first.
	/// </summary>
	public interface IItemRuneData {
		string Timestamp { get; }
		long ArticuleId { get; }
		string FrontImageName { get; }
		string BackImageName { get; }
		string FrontImageNameUnity { get; }
		string PathToForegroundWebGL { get; }
		string PathToForegroundDesktop { get; }
		string PathToForegroundAndroid { get; }
		string PathToForegroundIos { get; }
		string Color { get; }
		/// <summary>
		/// An int expiry that the rune model exposes as ExpiresIn.
		/// </summary>
		int RuneExpire { get; }
		string Text { get; }
	} // end of item rune data interface

} // end of namespace
