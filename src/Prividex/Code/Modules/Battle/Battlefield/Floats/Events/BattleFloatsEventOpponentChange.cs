/*
 * Declares no members beyond the base event; its type is the whole message.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Floats.Events
{
    internal class BattleFloatsEventOpponentChange : AbstractBattleFloatsEvent
    {
    }
}
