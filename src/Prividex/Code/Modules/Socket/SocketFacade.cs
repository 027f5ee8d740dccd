/*
 * Connects over TCP inside a coroutine that polls the connect task each frame. A background thread
 * then queues each read while the coroutine drains the queue on the main thread, so every event
 * fires there. The client field marks the live connection; Connect, Closed and Disconnect compare
 * against it to tell a replaced or disconnected client from the current one.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Modules.Socket.Abstractions;
using UnityEngine;

namespace Prividex.Code.Modules.Socket
{
    /// <summary>
    /// The binary socket (a TCP connection to host:port; the protocol is not used): bytes are read on
    /// a background thread and handed, each frame, to the data fragments processor on the same object,
    /// whose whole payloads become the messages (without one, each read is a message).
    /// </summary>
    public class SocketFacade : AbstractSocketFacade, ISocketFacade
    {
        public override event Action OnOpenEvent;
        public override event Action OnCloseEvent;
        public override event Action<byte[]> OnMessageEvent;
        public override event Action<string> OnErrorEvent;

        private TcpClient client;
        private readonly ConcurrentQueue<byte[]> received = new ConcurrentQueue<byte[]>();
        private Abstractions.AbstractSocketDataFragmentsProcessor fragmentsProcessor;
        private AbstractSocketDataFragmentsProcessor legacyFragmentsProcessor;

        private void Awake()
        {
            fragmentsProcessor = GetComponent<Abstractions.AbstractSocketDataFragmentsProcessor>();
            legacyFragmentsProcessor = GetComponent<AbstractSocketDataFragmentsProcessor>();
            if (fragmentsProcessor) fragmentsProcessor.OnPayloadReceive += Dispatch;
            if (legacyFragmentsProcessor) legacyFragmentsProcessor.OnPayloadReceive += Dispatch;
        }

        public override IEnumerator Connect(string protocol, string host, int port)
        {
            // The field is overwritten at once, so a newer Connect or a Disconnect during the wait
            // makes current differ from client.
            var current = client = new TcpClient();
            var connecting = current.ConnectAsync(host, port);
            while (!connecting.IsCompleted)
            {
                yield return null;
            }

            if (connecting.IsFaulted || current != client)
            {
                // A connect that was replaced rather than faulted has no exception and reports the
                // fixed text.
                OnErrorEvent?.Invoke(connecting.Exception?.GetBaseException().Message ?? "Connection dropped.");
                Closed(current);
                yield break;
            }

            fragmentsProcessor?.Reset();
            OnOpenEvent?.Invoke();
            var stream = current.GetStream();
            var closed = false;
            new Thread(() =>
            {
                var buffer = new byte[8192];
                try
                {
                    // The range copies the bytes into a new array, so reusing the buffer on the
                    // next read cannot change a queued message. Read returns 0 when the peer
                    // closes and fails once the client is closed locally; both end the loop.
                    int count;
                    while ((count = stream.Read(buffer, 0, buffer.Length)) > 0) received.Enqueue(buffer[..count]);
                }
                catch (Exception) { }
                // Set only after the last enqueue, so once the coroutine sees it true, every
                // remaining read is already in the queue.
                closed = true;
            }) { IsBackground = true }.Start();

            while (true)
            {
                // The bytes read so far go first, so nothing that came before the close is lost.
                while (received.TryDequeue(out var bytes))
                {
                    // Only one target gets the bytes: the Abstractions processor first, then the
                    // other one, then direct dispatch.
                    if (fragmentsProcessor) fragmentsProcessor.ProcessBytes(bytes);
                    else if (legacyFragmentsProcessor) legacyFragmentsProcessor.ProcessBytes(bytes);
                    else Dispatch(bytes);
                }

                if (closed && received.IsEmpty)
                {
                    break;
                }
                yield return null;
            }

            Closed(current);
        }

        /// <summary>
        /// A connection that a newer one has replaced ends quietly.
        /// </summary>
        private void Closed(TcpClient current)
        {
            current.Close();
            // Disconnect clears the field first, so an explicit disconnect still raises
            // OnCloseEvent here.
            if (client == null || client == current)
            {
                client = null;
                OnCloseEvent?.Invoke();
            }
        }

        public override void Disconnect()
        {
            // Clearing before closing lets Closed see a null field and raise OnCloseEvent; closing
            // ends the blocking read, which stops the thread and then the coroutine.
            var current = client;
            client = null;
            current?.Close();
        }

        public override void SendBytes(byte[] bytes)
        {
            // Writes synchronously on the calling thread; with no client the bytes are dropped.
            client?.GetStream().Write(bytes, 0, bytes.Length);
        }

        private void Dispatch(byte[] bytes) => OnMessageEvent?.Invoke(bytes);

        private void OnDestroy() => Disconnect();
    }
}
