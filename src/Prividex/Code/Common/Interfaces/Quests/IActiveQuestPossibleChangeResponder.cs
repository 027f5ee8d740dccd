/*
 * Callback contract for reacting when the active quest may have changed; nothing is passed in.
 */
namespace Prividex.Code.Common.Interfaces.Quests
{
    public interface IActiveQuestPossibleChangeResponder
    {
        void RespondToActiveQuestPossibleChange();
    }
}
