/*
 * Battle event exposing InstantNotificationData as a public field rather than a property, unlike
 * the other notification events.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventTurnChangeKostyl: AbstractBattleEvent
    {
        public InstantNotificationData NotificationData;
    }
}
