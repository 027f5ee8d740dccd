/*
 * Reduced form of BattleLogEventNotification. It has the same notification kind, both user ids,
 * IsMe flag and Value, but carries no nicknames or levels.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventPrematureNotificationKostyl : AbstractBattleLogEvent
    { 
        internal InstantNotificationTypes NotificationType { get; set; }
        internal int UserOneId { get; set; }
        internal int UserTwoId { get; set; }
        internal bool IsMe { get; set; }
        internal int Value { get; set; }
    }
}
