/*
 * Returns a player model through a single getter that takes no argument to pick which player.
 */
namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface IUncertainPlayerModelProvider
    {
        IPlayerModel GetPlayerModel();
    }
}
