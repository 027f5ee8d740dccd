/*
 * Returns the player's id as a long value.
 */
namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface IPlayerIdProvider
    {
        long GetPlayerId();
    }
}
