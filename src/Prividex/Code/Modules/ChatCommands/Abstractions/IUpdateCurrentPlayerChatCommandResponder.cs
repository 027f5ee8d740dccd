/*
 * Contract holding one parameterless void method for implementers to fill in.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IUpdateCurrentPlayerChatCommandResponder
    {
        void RespondToUpdateCurrentPlayerChatCommand();
    }
}
