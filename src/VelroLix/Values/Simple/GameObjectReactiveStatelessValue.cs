/*
 * Asset type for a GameObject reference on ReactiveStatelessValueBase, under menu
 * ElteDex/Values/Reactive Stateless/GameObjectReactiveStatelessValue.
 */
using UnityEngine;

namespace VelroLix.Values.Simple
{
    [CreateAssetMenu(fileName = "GameObjectReactiveStatelessValue", menuName = AllScriptableObjectsValues.ReactiveStatelessValuesPrefix + "GameObjectReactiveStatelessValue", order = 0)]
    public class GameObjectReactiveStatelessValue : ReactiveStatelessValueBase<GameObject>
    {
        
    }
}
