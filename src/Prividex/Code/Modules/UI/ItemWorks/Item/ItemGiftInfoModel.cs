using Prividex.Code.Common.Abstractions.UI.ItemWorks.Item;

namespace Prividex.Code.Modules.UI.ItemWorks.Item
{
    /// <summary>
    /// A gift's sender, message and races; a race that is blank or not a number reads as 0.
    /// </summary>
    class ItemGiftInfoModel : IItemGiftInfoModel
    {
        public string Message { get; private set; }
        public string FromNick { get; private set; }
        public int FromRace { get; private set; }
        public int ToRace { get; private set; }

        public void SetData(IGiftData giftData)
        {
            Message = giftData.Message;
            FromNick = giftData.FromNick;
            int.TryParse(giftData.FromRace, out var fromRace);
            int.TryParse(giftData.ToRace, out var toRace);
            FromRace = fromRace;
            ToRace = toRace;
        }
    }
}
