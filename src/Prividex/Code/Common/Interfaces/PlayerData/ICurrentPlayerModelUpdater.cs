/*
 * Single-method contract asking for the current player's model to be updated.
 */
namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface ICurrentPlayerModelUpdater
    {
        void UpdateCurrentPlayerModel();
    }
}
