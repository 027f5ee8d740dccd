/*
 * Declares a menu-creatable reactive stateful asset holding a list of chat User models from XML.
 */
using System.Collections.Generic;
using UnityEngine;

using UniRx;


namespace VelroLix
{
    [CreateAssetMenu(fileName = "ChatUserListReactiveStatefulValue", menuName = "TMagic/Values/Reactive Stateful/ChatUserListReactiveStatefulValue", order = 0)]
    public class ChatUserListReactiveStatefulValue : ReactiveStatefulValueBase<List<XmlModels.Chat.User>>
    {
    }
}
