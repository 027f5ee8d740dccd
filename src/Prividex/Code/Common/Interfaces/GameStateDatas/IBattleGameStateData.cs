/*
 * Read-only data for entering a battle. It holds the server host with its WebSocket protocol and
 * port and a binary socket port, the user, auth and game ids, race, field width and height,
 * content and spells links, icon paths for spells and consumables, and a chip set id.
 */
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Common.Interfaces.GameStateDatas
{
    public interface IBattleGameStateData
    {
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

        string ContentLink { get; }

        string SpellsInfoLink { get; }

        string SpellsIconsPath { get; }

        string ConsumablesIconsPath { get; }

        bool AprilJoke { get; }

        string ChipSetId { get; }
    }
}
