/*
 * Callback contract for reacting to an instruction to reload the bank chest.
 */
namespace Prividex.Code.Common.Interfaces.UI.Bank
{
    public interface IBankChestReloadInstructionResponder
    {
        void RespondToBankChestReloadInstruction();
    }
}
