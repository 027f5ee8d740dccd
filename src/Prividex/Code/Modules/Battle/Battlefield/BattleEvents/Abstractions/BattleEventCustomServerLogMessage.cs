/*
 * Battle event that hands a CustomServerLogMessageData instance to responders through its settable
 * MessageData property.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas.CustomServerMessage;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventCustomServerLogMessage: AbstractBattleEvent
    {
        public CustomServerLogMessageData MessageData { get; set; }
    }
}
