/*
 * Stateful reactive ActorRace asset type; despite its Prividex namespace it is listed under the
 * Reactive Stateful menu folder.
 */
using UnityEngine;

namespace VelroLix.Values.Simple.Prividex
{
    [CreateAssetMenu(fileName = "ActorRaceReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "ActorRaceReactiveStatefulValue", order = 0)]
    public class ActorRaceReactiveStatefulValue : ReactiveStatefulValueBase<ActorRace>
    {
        
    }
}
