/*
 * Battle event describing a mana change for one user: a ManaKinds value, an integer change amount
 * and the user id, all settable.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventParticipantManaChangeKostyl: AbstractBattleEvent
    {
        public ManaKinds ManaKind { get; set; }
        public int  ChangeValue { get; set; }
        public int UserId { get; set; }
    }
}
