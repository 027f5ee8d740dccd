/*
 * Read-only title, description, per-kind mana points and a byte cooldown maximum and current
 * value; IOneBuffModel extends it.
 */
using System.Collections.Generic;
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleAbilobuffModel
    {
        string Title { get; }
        string Description { get; }
        Dictionary<ManaKinds, int> ManaPointsByKind { get; }
        byte CooldownMaximum { get; }
        byte CooldownCurrent { get; }
    }
}
