/*
 * A one-method contract for reacting to a chat command to reload promotional data.
 */
namespace ZenbeRix.PromoIcons.Scripts
{
    public interface IReloadPromotionalCommandResponder
    {
        void RespondToReloadPromotionalChatCommand();
    }
}
