/*
 * Asset type for a uint on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/UintReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "UintReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "UintReactiveStatelessValue", order = 0)]
    public class UintReactiveStatelessValue : ReactiveStatelessValueBase<uint>
    {
        
    }
}
