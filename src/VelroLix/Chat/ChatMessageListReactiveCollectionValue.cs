/*
 * Scriptable object asset holding a ReactiveCollection of ChatMessage, created from the editor's
 * asset menu.
 */
using UnityEngine;
using UniRx;

namespace VelroLix.Chat {
    [CreateAssetMenu(fileName = "ChatMessageListReactiveCollectionValue", menuName = "TMagic/Values/Simple/ChatMessageListReactiveCollectionValue", order = 0)]
    public class ChatMessageListReactiveCollectionValue : ValueBase<ReactiveCollection<ChatMessage>> {}
}
