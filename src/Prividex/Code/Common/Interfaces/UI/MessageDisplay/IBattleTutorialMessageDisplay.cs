namespace Prividex.Code.Common.Interfaces.UI.MessageDisplay {

	public interface IBattleTutorialMessageDisplay {

		/// <summary>
		/// The callback runs when the message is closed.
		/// </summary>
		void ShowBattleTutorialMessage( string message, string buttonLabel, System.Action callbackOnClose);
		
	} // end of interface

} // end of namespace
