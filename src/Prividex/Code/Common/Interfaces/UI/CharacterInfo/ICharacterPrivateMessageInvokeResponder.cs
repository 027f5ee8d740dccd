/*
 * Callback contract for starting a private message to a player, identified by nickname.
 */
namespace Prividex.Code.Common.Interfaces.UI.CharacterInfo
{
    public interface ICharacterPrivateMessageInvokeResponder
    {
        void RespondToCharacterPrivateMessageInvocation(string playerNickname);
    }
}
