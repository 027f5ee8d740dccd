/*
 * Asset type for a bool on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/BoolReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "BoolReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "BoolReactiveStatelessValue", order = 0)]
    public class BoolReactiveStatelessValue : ReactiveStatelessValueBase<bool>
    {
        
    }
}
