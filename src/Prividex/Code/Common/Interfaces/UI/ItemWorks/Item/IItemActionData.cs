namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemActionData {

		string Title { get; }
		bool ShowForm { get; }
		string Link { get; }
		/// <summary>
		/// ManyActions and Multiplier are ints whose exact meaning is set by the server data.
		/// </summary>
		int ManyActions { get; }
		string Acode { get; }
		string UnpackId { get; }
		int Multiplier { get; }

	} // end of item action data interface

} // end of namespace
