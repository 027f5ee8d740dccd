/*
 * Asset type for a float on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/FloatReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "FloatReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "FloatReactiveStatelessValue", order = 0)]
    public class FloatReactiveStatelessValue : ReactiveStatelessValueBase<float>
    {
        
    }
}
