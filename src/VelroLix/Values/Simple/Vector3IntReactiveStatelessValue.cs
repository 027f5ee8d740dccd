/*
 * Asset type for a Vector3Int on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/Vector3IntReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector3IntReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "Vector3IntReactiveStatelessValue", order = 0)]
    public class Vector3IntReactiveStatelessValue : ReactiveStatelessValueBase<Vector3Int>
    {
        
    }
}
