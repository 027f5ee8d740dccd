/*
 * Reacts to an instruction to show the results of a battle turn.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IShowBattleTurnResultsInstructionResponder {
        void RespondToShowBattleTurnResultsInstruction();
    }
}
