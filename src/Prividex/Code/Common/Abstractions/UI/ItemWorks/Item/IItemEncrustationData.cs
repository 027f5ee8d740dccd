/*
 * Read-only data for one encrustation: its slot and slot type, stone expiry, an IncArtId, a text,
 * front and back image names with a Unity variant of the front name, and per-platform foreground
 * paths. IItemModel.PopulateFromEncrustationData takes this shape.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemEncrustationData
    {
        bool IsItemInstance { get; }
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
    }
}
