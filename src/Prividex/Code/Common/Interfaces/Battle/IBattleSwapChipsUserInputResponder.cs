/*
 * Reacts to the user swapping two cells, each given as a byte x and y.
 */
namespace Prividex.Code.Common.Interfaces.Battle {
    public interface IBattleSwapChipsUserInputResponder {
        void RespondToSwapChipsUserInput(byte cellOneX, byte cellOneY, byte cellTwoX, byte cellTwoY);
    }
}
