/*
 * Battle log record of an instant notification involving two users. It holds the
 * InstantNotificationTypes kind, each user's id, nickname and byte level, a single IsMe flag for
 * the pair, and one integer Value.
 */
using static Prividex.Code.Common.Data.Battle.BattleProtocol;

namespace Prividex.Code.Modules.Battle.BattleLog.Events
{
    internal class BattleLogEventNotification : AbstractBattleLogEvent
    {
        internal InstantNotificationTypes NotificationType { get; set; }
        internal int UserOneId { get; set; }
        internal int UserTwoId { get; set; }
        internal bool IsMe { get; set; }
        internal string NicknameOne { get; set; }
        internal string NicknameTwo { get; set; }
        internal byte LevelOne { get; set; }
        internal byte LevelTwo { get; set; }
        internal int Value { get; set; }
    }
}
