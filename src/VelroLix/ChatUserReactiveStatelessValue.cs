/*
 * Reactive stateless value asset that carries a chat User between components.
 */
using UnityEngine;
using VelroLix.Chat;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "ChatUserReactiveStatelessValue", menuName = "TMagic/Values/Reactive Stateless/ChatUserReactiveStatelessValue", order = 0)]
    public class ChatUserReactiveStatelessValue : ReactiveStatelessValueBase<User>
    {
    }
}
