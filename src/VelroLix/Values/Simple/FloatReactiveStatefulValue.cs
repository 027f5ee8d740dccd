/*
 * Asset type for a float on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/FloatReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "FloatReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "FloatReactiveStatefulValue", order = 0)]
    public class FloatReactiveStatefulValue : ReactiveStatefulValueBase<float>
    {
        
    }
}
