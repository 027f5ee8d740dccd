/*
 * Lets a component react to a chat command reloading promotional icons.
 */
namespace VelroLix.PromotionalIcons
{
    public interface IReloadPromotionalCommandResponder
    {
        void RespondToReloadPromotionalChatCommand();
    }
}
