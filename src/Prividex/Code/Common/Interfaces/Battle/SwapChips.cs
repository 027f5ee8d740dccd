/*
 * Signature of a handler that is told which two chip models took part in a swap.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public delegate void SwapChips(IChipModel fromChipModel, IChipModel toChipModel);
}
