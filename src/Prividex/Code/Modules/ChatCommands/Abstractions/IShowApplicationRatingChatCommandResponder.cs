/*
 * One void method without parameters, returning nothing to whoever invokes it.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IShowApplicationRatingChatCommandResponder
    {
        void RespondToShowApplicationRatingChatCommand();
    }
}
