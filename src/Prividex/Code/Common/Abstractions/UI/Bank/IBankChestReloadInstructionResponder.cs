/*
 * Implementers react when instructed to reload the bank chest contents.
 */
namespace Prividex.Code.Common.Abstractions.UI.Bank
{
    public interface IBankChestReloadInstructionResponder
    {
        void RespondToBankChestReloadInstruction();
    }
}
