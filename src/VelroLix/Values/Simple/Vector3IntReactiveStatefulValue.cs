/*
 * Asset type for a Vector3Int on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/Vector3IntReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector3IntReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "Vector3IntReactiveStatefulValue", order = 0)]
    public class Vector3IntReactiveStatefulValue : ReactiveStatefulValueBase<Vector3Int>
    {
        
    }
}
