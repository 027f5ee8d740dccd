/*
 * Returns the GameObject that holds the chat.
 */
using UnityEngine;

namespace Prividex.Code.Common.Interfaces.UI
{
    public interface IChatContainerProvider
    {
        GameObject GetChatContainer();
    }
}
