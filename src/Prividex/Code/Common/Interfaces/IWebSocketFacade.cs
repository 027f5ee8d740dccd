/*
 * Wraps a WebSocket connection: set UriString, run Connect, then send strings or bytes. Incoming
 * frames arrive as byte arrays, and errors arrive as strings.
 */
using System;
using System.Collections;

namespace Prividex.Code.Common.Interfaces
{
    public interface IWebSocketFacade
    {
        string UriString { get; set; }

        event Action OnOpenEvent;
        event Action OnCloseEvent;
        event Action<byte[]> OnMessageEvent;
        event Action<string> OnErrorEvent;

        /// <summary>
        /// Returns an IEnumerator, so a caller has to iterate it, for example as a Unity coroutine.
        /// </summary>
        IEnumerator Connect();
        void Disconnect();

        void SendString(string message);
        void SendBytes(byte[] bytes);
    }
}
