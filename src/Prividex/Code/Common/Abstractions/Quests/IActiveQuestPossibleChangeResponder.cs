/*
 * Implementers react when the active quest may have changed.
 */
namespace Prividex.Code.Common.Abstractions.Quests
{
    public interface IActiveQuestPossibleChangeResponder
    {
        void RespondToActiveQuestPossibleChange();
    }
}
