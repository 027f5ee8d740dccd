/*
 * Declares one void, parameterless method; any outcome stays inside the implementing type.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IReloadLocationsObjectsChatCommandResponder
    {
        void RespondToReloadLocationsObjectChatCommand();
    }
}
