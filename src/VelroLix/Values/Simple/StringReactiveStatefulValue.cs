/*
 * Asset type for a string on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/StringReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "StringReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "StringReactiveStatefulValue", order = 0)]
    public class StringReactiveStatefulValue : ReactiveStatefulValueBase<string>
    {
        
    }
}
