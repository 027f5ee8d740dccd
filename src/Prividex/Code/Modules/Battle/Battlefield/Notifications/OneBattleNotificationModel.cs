/*
 * Data for one notice: Type may come from either notification enum, and Value is the number shown,
 * which Notify may change.
 */
using System;
using Prividex.Code.Common.EnumsAndConstants.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.Notifications
{
    internal class OneBattleNotificationModel : ScriptableObject
    {
        internal Enum Type { get; set; }
        internal int Value { get; set; }
        internal BattleParticipantTypes Invoker { get; set; }
        internal BattleParticipantTypes Target { get; set; }
    }
}
