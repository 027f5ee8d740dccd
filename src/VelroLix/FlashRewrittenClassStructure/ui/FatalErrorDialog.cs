/*
 * Declares a fatal error dialog entry point taking text, a dialog type, an optional callback and a
 * report flag, and a type with three predefined values.
 */
namespace VelroLix.FlashRewrittenClassStructure.ui {
	public class FatalErrorDialog {
		public static void show(string errorText, FatalErrorDialogType type,
			System.Action callback = null, bool reportToServer = true) {
		}
	}

	/// <summary>
	/// The three values carry no data and are told apart only by reference, so compare them with ==
	/// against these fields.
	/// </summary>
	public class FatalErrorDialogType {
		public static readonly FatalErrorDialogType Restart = new FatalErrorDialogType();
		public static readonly FatalErrorDialogType Admin = new FatalErrorDialogType();
		public static readonly FatalErrorDialogType ConnectionFailure = new FatalErrorDialogType();
	}
}
