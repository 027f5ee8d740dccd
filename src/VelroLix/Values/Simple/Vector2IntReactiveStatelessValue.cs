/*
 * Asset type for a Vector2Int on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/Vector2IntReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector2IntReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "Vector2IntReactiveStatelessValue", order = 0)]
    public class Vector2IntReactiveStatelessValue : ReactiveStatelessValueBase<Vector2Int>
    {
        
    }
}
