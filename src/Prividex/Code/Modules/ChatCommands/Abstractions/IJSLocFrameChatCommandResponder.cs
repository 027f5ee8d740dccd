/*
 * Contract with one parameterless void method; any result stays inside the implementer.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IJsLocFrameChatCommandResponder
    {
        void RespondToJsLocFrameChatCommand();
    }
}
