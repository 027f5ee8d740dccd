/*
 * AbstractBattleFloatsEvent carrying a notification type, an IsMe flag and an integer Value
 * alongside the base order, processor and separator.
 */
namespace Prividex.Code.Modules.Battle.Battlefield.Floats.Events
{
    using static Prividex.Code.Common.Data.Battle.BattleProtocol;


    internal class BattleFloatsEventNotification : AbstractBattleFloatsEvent
    {
        internal InstantNotificationTypes NotificationType { get; set; }
        internal bool                     IsMe             { get; set; }

        /// <summary>
        /// For health changes
        /// </summary>
        internal int Value { get; set; }
    }
}
