/*
 * Asset type for a Vector3 on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/Vector3ReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "Vector3ReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "Vector3ReactiveStatelessValue", order = 0)]
    public class Vector3ReactiveStatelessValue : ReactiveStatelessValueBase<Vector3>
    {
        
    }
}
