/*
 * Asset type for a Vector2Int on ReactiveStatefulValueBase, under menu ElteDex/Values/Reactive
 * Stateful/Vector2IntReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector2IntReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "Vector2IntReactiveStatefulValue", order = 0)]
    public class Vector2IntReactiveStatefulValue : ReactiveStatefulValueBase<Vector2Int>
    {
        
    }
}
