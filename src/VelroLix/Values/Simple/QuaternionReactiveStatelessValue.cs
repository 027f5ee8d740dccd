/*
 * Asset type for a Quaternion on ReactiveStatelessValueBase, under menu ElteDex/Values/Reactive
 * Stateless/QuaternionReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "QuaternionReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "QuaternionReactiveStatelessValue", order = 0)]
    public class QuaternionReactiveStatelessValue : ReactiveStatelessValueBase<Quaternion>
    {
        
    }
}
