namespace Prividex.Code.Common.Interfaces.UI.YesNoWindow {

	/// <summary>
	/// Consumers of the yes/no window should use this interface to interact with it.
	/// </summary>
	public interface IYesNoWindow {
		
		void Show(
			string bodyMessage,
			string yesButtonLabel,
			string noButtonLabel,
			System.Action yesHandler,
			System.Action noHandler = null
		);

		void Show(
			string titleMessage,
			string bodyMessage,
			string yesButtonLabel,
			string noButtonLabel,
			System.Action yesHandler,
			System.Action noHandler = null
		);
		/// <summary>
		/// The yes button opens yesUrl in urlOpenTarget and takes no handler; only no has a
		/// callback.
		/// </summary>
		void Show(
			string bodyMessage,
			string yesButtonLabel,
			string noButtonLabel,
			string yesUrl,
			string urlOpenTarget,
			System.Action noHandler
		);

	} // end of yes no window interface

} // end of namespace
