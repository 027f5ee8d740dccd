/*
 * Socket abstraction with two IEnumerator-returning Connect overloads, by Uri or by host and port,
 * plus byte send and receive, Close, Dispose, IsOpen and Error.
 */
using System;
using System.Collections;

namespace Prividex.Code.Common.Abstractions
{
    public interface ISocket
    {
        bool IsOpen { get; }
        string Error { get; }

        IEnumerator Connect( Uri uri );
        IEnumerator Connect( string host, int port );

        void Close();
        void SendBytes(byte[] bytes);
        byte[] ReceiveBytes();
        void Dispose();
    }
}
