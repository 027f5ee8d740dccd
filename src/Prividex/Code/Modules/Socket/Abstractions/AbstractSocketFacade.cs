/*
 * Base Unity component for a socket connection: connect, disconnect and send bytes, plus events
 * for open, close, byte messages and error text.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Prividex.Code.Modules.Socket.Abstractions {
    public abstract class AbstractSocketFacade : MonoBehaviour {
        public abstract event Action OnOpenEvent;
        public abstract event Action OnCloseEvent;
        public abstract event Action<byte[]> OnMessageEvent;
        public abstract event Action<string> OnErrorEvent;

        /// <summary>
        /// Returns an IEnumerator, so callers run connecting as a coroutine.
        /// </summary>
        public abstract IEnumerator Connect(string protocol, string host, int port);
        public abstract void Disconnect();
        public abstract void SendBytes(byte[] bytes);
    }
}
