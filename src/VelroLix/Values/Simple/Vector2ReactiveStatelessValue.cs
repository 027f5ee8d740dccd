/*
 * Asset type for a Vector2 on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/Vector2ReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector2ReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "Vector2ReactiveStatelessValue", order = 0)]
    public class Vector2ReactiveStatelessValue : ReactiveStatelessValueBase<Vector2>
    {
        
    }
}
