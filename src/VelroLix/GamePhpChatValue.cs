/*
 * Plain value asset holding a deserialized game PHP chat Root model.
 */
using VelroLix.XmlModels.GamePhpChat;
using UnityEngine;

namespace VelroLix
{
    [CreateAssetMenu(fileName = "GamePhpChatValue", menuName = "TMagic/Values/Simple/GamePhpChatValue", order = 0)]
    public class GamePhpChatValue : ValueBase<Root>
    {
    }
}
