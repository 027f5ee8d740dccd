/*
 * Read-only rune data: articule id, front and back image names with a Unity variant of the front
 * name, per-platform foreground paths, a colour string, RuneExpire and a text.
 * IItemModel.PopulateFromRuneData takes this shape.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemRuneData
    {
        bool IsItemInstance { get; }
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
        int RuneExpire { get; }
        string Text { get; }
    }
}
