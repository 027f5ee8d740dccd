/*
 * Asset type for a uint on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/UintReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "UintReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "UintReactiveStatefulValue", order = 0)]
    public class UintReactiveStatefulValue : ReactiveStatefulValueBase<uint>
    {
        
    }
}
