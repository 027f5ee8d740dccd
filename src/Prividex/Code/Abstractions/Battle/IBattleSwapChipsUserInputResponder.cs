/*
 * Receives a user swap between two cells given as byte coordinates.
 */
namespace Prividex.Code.Abstractions.Battle
{
    public interface IBattleSwapChipsUserInputResponder
    {
        void RespondToSwapChipsUserInput(byte cellOneX, byte cellOneY, byte cellTwoX, byte cellTwoY);
    }
}
