namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemGiftInfoModel {

		/// <summary>
		/// Copies gift data into the model, turning race strings into ints.
		/// </summary>
		void SetData( IGiftData giftData );

		string Message { get; }
		string FromNick { get; }
		int FromRace { get; }
		int ToRace { get; }

	} // end of item gift info model interface

} // end of namespace
