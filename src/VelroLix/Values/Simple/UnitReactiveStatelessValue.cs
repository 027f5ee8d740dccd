/*
 * Stateless reactive asset carrying UniRx Unit, the payload with no data, so it only signals that
 * something happened.
 */
using UniRx;
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "UnitReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "UnitReactiveStatelessValue", order = 0)]
    public class UnitReactiveStatelessValue : ReactiveStatelessValueBase<Unit>
    {
        
    }
}
