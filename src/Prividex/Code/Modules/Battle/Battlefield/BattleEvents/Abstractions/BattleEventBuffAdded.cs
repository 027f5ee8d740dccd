/*
 * Battle event wrapping a BuffAddedData payload in a property that is set after construction.
 */
using Prividex.Code.Common.Data.Battle.EventDatas.FieldChangeDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventBuffAdded: AbstractBattleEvent
    {
        public BuffAddedData Data { get; set; }
    }
}
