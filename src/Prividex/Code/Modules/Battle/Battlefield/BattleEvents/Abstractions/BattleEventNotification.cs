/*
 * Battle event wrapping an InstantNotificationData payload; the premature-notification and
 * turn-change events carry the same data type.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventNotification: AbstractBattleEvent
    {
        public InstantNotificationData NotificationData { get; set; }
    }
}
