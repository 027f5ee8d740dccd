/*
 * Receives the player id when someone asks to open character info.
 */
namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    public interface ICharacterInfoInvokeResponder
    {
        void RespondToCharacterInfoInvocation(long playerId);
    }
}
