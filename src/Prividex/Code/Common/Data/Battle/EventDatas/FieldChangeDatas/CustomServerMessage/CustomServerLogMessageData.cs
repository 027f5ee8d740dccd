/*
 * Custom server log message holding a user id, type, overtime effect id, articule id and manual
 * target, all as ints.
 */
namespace Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage
{
    public class CustomServerLogMessageData : AbstractCustomServerMessageData
    {
        public int UserId { get; set; }
        public int Type { get; set; }
        public int OvertimeEffectId { get; set; }
        public int ArticuleId { get; set; }
        public int ManualTarget { get; set; }
    }
}
