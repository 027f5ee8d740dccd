/*
 * Asset type for a bool on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/BoolReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "BoolReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "BoolReactiveStatefulValue", order = 0)]
    public class BoolReactiveStatefulValue : ReactiveStatefulValueBase<bool>
    {
        
    }
}
