/*
 * Event-driven socket wrapper. Connect takes a protocol, host and port and returns an IEnumerator
 * to step. Open, close, message and error are then reported through events rather than read.
 */
using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Prividex.Code.Common.Interfaces {
    public interface ISocketFacade {
        event Action OnOpenEvent;
        event Action OnCloseEvent;
        event Action<byte[]> OnMessageEvent;
        event Action<String> OnErrorEvent;

        IEnumerator Connect(String protocol, String host, Int32 port);
        void Disconnect();
        void SendBytes(byte[] bytes);
    }
}
