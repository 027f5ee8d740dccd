/*
 * A one-method contract for reacting to a command to reload raid groups.
 */
namespace ZenbeRix.Common.PublicAccess
{
    public interface IReloadRaidGroupsResponder
    {
        void RespondToReloadRaidGroupsCommand();
    }
}
