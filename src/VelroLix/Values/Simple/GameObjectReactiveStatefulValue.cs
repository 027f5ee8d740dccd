/*
 * Asset type for a GameObject reference on ReactiveStatefulValueBase, under menu
 * ElteDex/Values/Reactive Stateful/GameObjectReactiveStatefulValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "GameObjectReactiveStatefulValue", menuName = AllScriptableObjectsValues.ReactiveStatefulValuesPrefix + "GameObjectReactiveStatefulValue", order = 0)]
    public class GameObjectReactiveStatefulValue : ReactiveStatefulValueBase<GameObject>
    {
        
    }
}
