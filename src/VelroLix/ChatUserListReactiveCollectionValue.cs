/*
 * Declares a menu-creatable asset that holds a reactive collection of ExtendedUser chat users.
 */
using UnityEngine;

using UniRx;


namespace VelroLix
{
    [CreateAssetMenu(fileName = "ChatUserListReactiveCollectionValue", menuName = "TMagic/Values/Simple/ChatUserListReactiveCollectionValue", order = 0)]
    public class ChatUserListReactiveCollectionValue : ValueBase<ReactiveCollection<Chat.ExtendedUser>>
    {
    }
}
