/*
 * Returns the GameObject that serves as the chat container.
 */
using UnityEngine;

namespace Prividex.Code.Common.Abstractions.UI
{
    public interface IChatContainerProvider
    {
        GameObject GetChatContainer();
    }
}
