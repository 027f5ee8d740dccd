/*
 * Read-only settings a battle needs: content and icon paths, the host with its web-socket protocol
 * and ports plus a binary socket port, user, auth and game ids, race, and field width and height.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Abstractions.GameStateDatas
{
    public interface IBattleGameStateData
    {
        string ContentLink { get; }
        string SpellsIconsPath { get; }
        string ConsumablesIconsPath { get; }
        bool AprilJoke { get; }
        string ChipSetId { get; }
        string Host { get; }
        int UserId { get; }
        uint AuthId { get; }
        int GameId { get; }
        Races Race { get; }
        string WebSocketProtocol { get; }
        int WebSocketPort { get; }
        int BinarySocketPort { get; }
        int FieldWidth { get; }
        int FieldHeight { get; }

    }
}
