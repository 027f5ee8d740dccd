/*
 * Declares a menu-creatable reactive stateful asset that holds the deserialized chat actions
 * document.
 */
using UnityEngine;

using UniRx;


namespace VelroLix
{
    [CreateAssetMenu(fileName = "ChatActsReactiveStatefuleValue", menuName = "TMagic/Values/Reactive Stateful/ChatActsReactiveStatefuleValue", order = 0)]
    public class ChatActsReactiveStatefuleValue : ReactiveStatefulValueBase<XmlModels.ChatActs.Root> { }
}
