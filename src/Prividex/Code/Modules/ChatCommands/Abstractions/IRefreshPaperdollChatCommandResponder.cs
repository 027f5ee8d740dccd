/*
 * Declares one void method without arguments for an implementing class to supply.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IRefreshPaperdollChatCommandResponder
    {
        void RespondToRefreshPaperdollChatCommand();
    }
}
