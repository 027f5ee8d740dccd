/*
 * Asset type for an int on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/IntReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "IntReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "IntReactiveStatelessValue", order = 0)]
    public class IntReactiveStatelessValue : ReactiveStatelessValueBase<int>
    {
        
    }
}
