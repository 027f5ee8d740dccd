/*
 * Describes one encrustation entry as received: slot and slot type, front and back image names,
 * per-platform foreground paths, stone expiry, an article id and text. Every member is read-only.
 */
namespace Prividex.Code.Common.Interfaces.UI.ItemWorks.Item {

	public interface IItemEncrustationData {

		string Timestamp { get; }
		int Slot { get; }
		string FrontImageName { get; }
		string FrontImageNameUnity { get; }
		string BackImageName { get; }
		string PathToForegroundWebGL { get; }
		string PathToForegroundDesktop { get; }
		string PathToForegroundAndroid { get; }
		string PathToForegroundIos { get; }
		int SlotType { get; }
		int StoneExpire { get; }
		long IncArtId { get; }
		string Text { get; }

	} // end of item encrusation data interface

} // end of namespace
