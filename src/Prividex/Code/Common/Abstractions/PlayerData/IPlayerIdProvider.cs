/*
 * Returns a player id as a long.
 */
namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface IPlayerIdProvider
    {
        long GetPlayerId();
    }
}
