/*
 * Supplies path strings for player data: one for the current player, one per arbitrary player id,
 * and directories for nameplate avatars, clans and ranks.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.PlayerData
{
    public interface IPlayerDataPathsProvider
    {
        string GetPathToCurrentPlayerData();

        string GetPathToArbitraryPlayerData(long playerId);

        string GetPathToNameplateAvatarsDirectory();

        string GetPathToNameplateClansDirectory();

        string GetPathToNameplateRanksDirectory();
    }
}
