/*
 * Battle event that bundles a battlefield model, the all-participants model and a Unity
 * GameObject, so one dispatch gives responders all three; each property starts null until
 * assigned.
 */
using Prividex.Code.Common.Interfaces.Battle;
using UnityEngine;

namespace Prividex.Code.Modules.Battle.Battlefield.BattleEvents.Abstractions
{
    public class BattleEventNewBattlefield: AbstractBattleEvent
    {
        public IBattlefieldModel BattlefieldModel { get; set; }
        public IAllBattleParticipantsModel ParticipantsModel { get; set; }
        public GameObject GameObject { get; set; }
    }
}
