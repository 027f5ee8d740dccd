/*
 * Holds the battle module's settings behind IBattleGameStateData: content and spell-info links,
 * icon paths, an April-joke flag, the server host and ports, user, auth and game ids, race, field
 * size and chip set id. Its setters are internal, so only code in the same assembly fills them.
 */
using Prividex.Code.Common.Interfaces.GameStateDatas;
using Prividex.Code.Common.EnumsAndConstants;

namespace Prividex.Code.Modules.Battle {
	internal class BattleGameStateData : IBattleGameStateData {
		public string ContentLink { get; internal set; }
		public string SpellsInfoLink { get; internal set; }

		public string SpellsIconsPath { get; internal set; }
		public string ConsumablesIconsPath { get; internal set; }

		public bool AprilJoke { get; internal set; }

		public string Host { get; internal set; }
		public int UserId { get; internal set; }
		public uint AuthId { get; internal set; }
		public int GameId { get; internal set; }

		public Races Race { get; internal set; }

		public string WebSocketProtocol { get; internal set; }
		public int WebSocketPort { get; internal set; }
		public int BinarySocketPort { get; internal set; }

		public int FieldWidth { get; internal set; }
		public int FieldHeight { get; internal set; }

		public string ChipSetId { get; internal set; }
	}
}
