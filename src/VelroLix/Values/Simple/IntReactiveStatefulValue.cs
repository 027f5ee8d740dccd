/*
 * Asset type for an int on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/IntReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "IntReactiveStatefulValue", order = 0)]
    public class IntReactiveStatefulValue : ReactiveStatefulValueBase<int>
    {
        
    }
}
