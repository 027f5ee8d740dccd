/*
 * Lets a component react to a command reloading player lists.
 */
namespace VelroLix
{
    public interface IReloadListsOfPlayersModelResponder
    {
        void RespondToReloadChatActionsCommand();
    }
}
