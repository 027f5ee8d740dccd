/*
 * Battle event whose new opponent id is fixed in the constructor and exposed read-only, unlike the
 * events here that use settable properties.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventOpponentChange: AbstractBattleEvent
    {
        private readonly int newOpponentId;

        public int NewOpponentId => newOpponentId;

        public BattleEventOpponentChange(int newOpponentId)
        {
            this.newOpponentId = newOpponentId;
        }
    }
}
