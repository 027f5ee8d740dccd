/*
 * Requests an update of the current player model, with no return value.
 */
namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface ICurrentPlayerModelUpdater
    {
        void UpdateCurrentPlayerModel();
    }
}
