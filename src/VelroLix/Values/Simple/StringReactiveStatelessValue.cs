/*
 * Asset type for a string on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/StringReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "StringReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "StringReactiveStatelessValue", order = 0)]
    public class StringReactiveStatelessValue : ReactiveStatelessValueBase<string>
    {
        
    }
}
