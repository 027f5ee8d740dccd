/*
 * Gives access to the IGameModel and inherits the application-start readiness contracts
 * IMustReadyOnApplicationStart and IReady.
 */
namespace Prividex.Code.Common.Interfaces.GameModel
{
    public interface IGameModelProvider : IMustReadyOnApplicationStart, IReady
    {
        IGameModel GetGameModel();
    }
}
