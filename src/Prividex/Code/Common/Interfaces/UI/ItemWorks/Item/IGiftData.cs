namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IGiftData {

		string Message { get; }
		string FromNick { get; }
		/// <summary>
		/// Races are strings here but ints in IItemGiftInfoModel, so SetData has to convert them.
		/// </summary>
		string FromRace { get; }
		string ToRace { get; }

	} // end of gift data interface

} // end of namespace
