/*
 * Signature of a handler that is told which two chip models took part in a failed swap.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void FailSwapChips(IChipModel fromChipModel, IChipModel toChipModel);
}
