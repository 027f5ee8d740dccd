/*
 * One parameterless void method; callers get no return value or status from it.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IReloadFrameChatCommandResponder
    {
        void RespondToReloadFrameChatCommand();
    }
}
