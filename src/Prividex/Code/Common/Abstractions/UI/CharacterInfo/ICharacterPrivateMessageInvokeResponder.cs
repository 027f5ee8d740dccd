/*
 * Implementers react to a private message request, given the player's nickname.
 */
namespace Prividex.Code.Common.Abstractions.UI.CharacterInfo
{
    public interface ICharacterPrivateMessageInvokeResponder
    {
        void RespondToCharacterPrivateMessageInvocation(string playerNickname);
    }
}
