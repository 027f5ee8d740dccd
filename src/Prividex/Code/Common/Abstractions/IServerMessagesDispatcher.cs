/*
 * Raises OnMessageArriveEvent with each incoming server message as raw bytes.
 */
using System;

namespace Prividex.Code.Common.Abstractions
{
    public interface IServerMessagesDispatcher
    {
        event Action<byte[]> OnMessageArriveEvent;
    }
}
