/*
 * Gift info model filled by SetData from IGiftData; the races, which arrive as strings, are
 * exposed here as ints.
 */
namespace Prividex.Code.Common.Abstractions.UI.ItemWorks.Item
{
    public interface IItemGiftInfoModel
    {
        void SetData(IGiftData giftData);
        string Message { get; }
        string FromNick { get; }
        int FromRace { get; }
        int ToRace { get; }
    }
}
