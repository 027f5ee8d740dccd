/*
 * Implementers react when the current player model has changed.
 */
namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface ICurrentPlayerModelChangeResponder
    {
        void RespondToCurrentPlayerModelChange();
    }
}
