/*
 * Builds paths to current player data, to an arbitrary player's data by id, and to the nameplate
 * avatar, clan and rank directories.
 */
namespace Prividex.Code.Common.Abstractions.PlayerData
{
    public interface IPlayerDataPathsProvider
    {
        string GetPathToCurrentPlayerData();
        string GetPathToArbitraryPlayerData( long playerId );
        string GetPathToNameplateAvatarsDirectory();
        string GetPathToNameplateClansDirectory();
        string GetPathToNameplateRanksDirectory();
    }
}
