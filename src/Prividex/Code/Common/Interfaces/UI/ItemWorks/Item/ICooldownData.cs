namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	/// <summary>
	/// Wraps data fetched from the server about item's cooldown.
	/// We should not be using instances of this type in the GUI directly,
	/// as this data has to be transformed first.
	/// </summary>
	public interface ICooldownData {

		/// <summary>
		/// All three fields are strings, so the cooldown value must be parsed before any
		/// arithmetic.
		/// </summary>
		string Title { get; }
		string Value { get; }
		string Description { get; }

	} // end of cooldown data interface

} // end of namespace
