/*
 * Callback contract for reacting to an instruction to reload the bank safe.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankSafeReloadInstructionResponder
    {
        void RespondToBankSafeReloadInstruction();
    }
}
