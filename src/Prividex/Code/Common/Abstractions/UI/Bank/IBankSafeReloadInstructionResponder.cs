/*
 * Implementers react when instructed to reload the bank safe.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankSafeReloadInstructionResponder
    {
        void RespondToBankSafeReloadInstruction();
    }
}
