/*
 * Declares one parameterless void callback, so implementers report nothing back to the caller.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IBattleEndedChatCommandResponder
    {
        void RespondToBattleEndedChatCommand();
    }
}
