/*
 * Single parameterless void method that an implementing class must define.
 */
namespace Prividex.Code.Modules.ChatCommands.Abstractions
{
    public interface IReloadQuestWaypointsChatCommandResponder
    {
        void RespondToReloadQuestWaypointsChatCommand();
    }
}
