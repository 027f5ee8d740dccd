/*
 * Instant notification field change: a notification type, two user ids, an int value and an order
 * number.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas
{
    public class InstantNotificationData : AbstractFieldChange
    {
        public BattleProtocol.InstantNotificationTypes Type { get; set; }
        public int UserOneId { get; set; }
        public int UserTwoId { get; set; }
        public int Value { get; set; }
        public int Order { get; set; }
    }
}
