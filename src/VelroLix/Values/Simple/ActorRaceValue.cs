/*
 * Asset type storing an ActorRace, under menu ElteDex/Values/Simple/ActorRaceValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "ActorRaceValue", menuName = AllScriptableObjectsValues.ValuesPrefix + "ActorRaceValue", order = 0)]
    public class ActorRaceValue : ValueBase<ActorRace>
    {
    }
}
