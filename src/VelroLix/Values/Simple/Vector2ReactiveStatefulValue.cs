/*
 * Asset type for a Vector2 on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/Vector2ReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector2ReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "Vector2ReactiveStatefulValue", order = 0)]
    public class Vector2ReactiveStatefulValue : ReactiveStatefulValueBase<Vector2>
    {
        
    }
}
