/*
 * Low-level socket whose Connect, by uri or by host and port, returns an IEnumerator for the
 * caller to step. Bytes then go out through SendBytes and come back from ReceiveBytes, and IsOpen
 * and Error expose the socket's state.
 */
using System;
using System.Collections;

namespace Prividex.Code.Common.Interfaces {
    public interface ISocket {
        Boolean IsOpen { get; }
        String Error { get; }

        IEnumerator Connect(Uri uri);
        IEnumerator Connect(String host, Int32 port);
        void Close();
        void SendBytes(byte[] bytes);
        byte[] ReceiveBytes();

        void Dispose();
    }
}
