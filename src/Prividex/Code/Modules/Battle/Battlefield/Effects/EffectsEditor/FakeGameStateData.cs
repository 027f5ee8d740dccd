/*
 * Answers every IBattleGameStateData query with fixed values: links and Host are null, ids and
 * ports are 0, race is Human and the field is 6 by 6. The getter-only auto-properties are never
 * assigned, so they stay null or false.
 */
using Prividex.Code.Common.EnumsAndConstants;
using Prividex.Code.Common.Interfaces.GameStateDatas;

namespace Prividex.Code.Modules.Battle.Battlefield.Effects.EffectsEditor
{
    internal class FakeGameStateData: IBattleGameStateData
    {
        public string ContentLink => null;

        public string SpellsInfoLink => null;

        public string SpellsIconsPath { get; }

        public string ConsumablesIconsPath { get; }

        public bool AprilJoke { get; }

        public string ChipSetId { get; }

        public string Host => null;
        public int UserId => 0;
        public uint AuthId => 0;
        public int GameId => 0;
        public Races Race => Races.Human;
        public string WebSocketProtocol => "";
        public int BinarySocketPort => 0;
        public int WebSocketPort => 0;
        public int FieldWidth => 6;
        public int FieldHeight => 6;
    }
}
