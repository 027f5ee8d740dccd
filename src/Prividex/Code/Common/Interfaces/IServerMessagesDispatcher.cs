/*
 * Raises an event with the raw bytes of an arriving server message.
 */
using System;

namespace Prividex.Code.Common.Interfaces {
    public interface IServerMessagesDispatcher {
        event Action<byte[]> OnMessageArriveEvent;
    }
}
