/*
 * Contract with a single argument-free void method for implementers to provide.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IReloadLocationsModuleChatCommandResponder
    {
        void RespondToReloadLocationModuleChatCommand();
    }
}
