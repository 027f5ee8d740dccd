/*
 * Callback instructed to show the results of a battle turn.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IShowBattleTurnResultsInstructionResponder
    {
        void RespondToShowBattleTurnResultsInstruction();
    }
}
