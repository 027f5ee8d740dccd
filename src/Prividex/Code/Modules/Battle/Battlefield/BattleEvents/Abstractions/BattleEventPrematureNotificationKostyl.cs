/*
 * Battle event carrying InstantNotificationData; as a separate type from BattleEventNotification,
 * it lets responders tell the two apart.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventPrematureNotificationKostyl: AbstractBattleEvent
    {
        public InstantNotificationData NotificationData { get; set; }
    }
}
