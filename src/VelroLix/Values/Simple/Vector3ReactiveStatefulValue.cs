/*
 * Asset type for a Vector3 on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/Vector3ReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector3ReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "Vector3ReactiveStatefulValue", order = 0)]
    public class Vector3ReactiveStatefulValue : ReactiveStatefulValueBase<Vector3>
    {
        
    }
}
