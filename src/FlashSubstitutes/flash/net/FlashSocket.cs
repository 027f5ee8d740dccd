/*
 * connect begins an asynchronous connect and subscribes a callback to every engine frame, so
 * events are dispatched on the main thread. That callback waits for the connect task, then starts
 * a background reader thread and drains the packets it queues. Before each "socketData", the
 * callback swaps in a new _in so handlers read that packet through ReadBytes. The _closed flag is
 * set by the reader thread or by close, and it ends the subscription. Writes collect in _out until
 * Flush.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Sockets;
using System.Threading;
using FlashSubstitutes.flash.events;
using FlashSubstitutes.flash.utils;
using UniRx;

namespace FlashSubstitutes.flash.net
{
    /// <summary>
    /// The program's substitute for Flash's Socket: a TCP connection (a host given as "scheme://host" is taken without
    /// the scheme). Bytes are written into a buffer and sent on Flush; the bytes read come as one "socketData" each
    /// packet of the 2-byte length framing its writers use (in the socket's byte order), dispatched in the engine's
    /// frames, as are "connect", "close" and "ioError".
    /// </summary>
    public class FlashSocket : FlashEventDispatcher
    {
        public FlashEndian endian = FlashEndian.BigEndian;

        private TcpClient _client;
        private IDisposable _frames;
        private readonly ConcurrentQueue<byte[]> _received = new ConcurrentQueue<byte[]>();
        private volatile bool _closed;
        private FlashByteArray _in = new FlashByteArray();
        private FlashByteArray _out = new FlashByteArray();

        public bool connected => _client != null && _client.Connected && !_closed;

        public void connect(string host, int port)
        {
            // Disposes any earlier subscription and client so a reconnect does not leave two frame
            // loops running.
            close();
            var client = _client = new TcpClient();
            // close has just set the flag, so without this reset the first frame would report a
            // close.
            _closed = false;
            var hostName = host.Contains("://") ? new Uri(host).Host : host;
            var connecting = client.ConnectAsync(hostName, port);
            var opened = false;
            _frames = Observable.EveryUpdate().Subscribe(_ =>
            {
                // `opened` is captured per call, so each connection waits for its own connect
                // task.
                if (!opened)
                {
                    if (!connecting.IsCompleted) return;
                    // A failed connect dispatches only "ioError", never "close".
                    if (connecting.IsFaulted)
                    {
                        stopFrames();
                        dispatchEvent(new FlashIOErrorEvent(FlashIOErrorEvent.IoError, false, false, connecting.Exception?.GetBaseException().Message));
                        return;
                    }
                    opened = true;
                    read(client.GetStream());
                    dispatchEvent(new FlashEvent(FlashEvent.Connect, false));
                }
                // A handler must read during its event: the next packet replaces _in.
                while (_received.TryDequeue(out var packet))
                {
                    _in = new FlashByteArray(packet) { Endian = endian };
                    dispatchEvent(new FlashEvent("socketData", false));
                }
                // Checked after draining, so packets queued before the reader stopped are still
                // delivered before "close".
                if (_closed)
                {
                    stopFrames();
                    dispatchEvent(new FlashEvent(FlashEvent.Close, false));
                }
            });
        }

        private void read(NetworkStream stream)
        {
            new Thread(() =>
            {
                var header = new byte[2];
                try
                {
                    while (readFully(stream, header))
                    {
                        // Header bytes 0x01 0x02 give 258 in big-endian and 513 in little-endian,
                        // so packets hold at most 65535 bytes.
                        var length = endian == FlashEndian.LittleEndian ? header[0] | header[1] << 8 : header[0] << 8 | header[1];
                        var packet = new byte[length];
                        if (!readFully(stream, packet)) break;
                        _received.Enqueue(packet);
                    }
                }
                catch (Exception) { }
                // Reached on end of stream, a packet cut short, or a read error, such as the
                // stream closed by close().
                _closed = true;
            }) { IsBackground = true }.Start();
        }

        private static bool readFully(NetworkStream stream, byte[] buffer)
        {
            for (var read = 0; read < buffer.Length;)
            {
                var count = stream.Read(buffer, read, buffer.Length - read);
                // Read returning 0 means the peer closed the connection.
                if (count <= 0) return false;
                read += count;
            }
            return true;
        }

        private void stopFrames()
        {
            _frames?.Dispose();
            _frames = null;
        }

        public void close()
        {
            // The frames stop first, so a close made by the caller dispatches no "close" event.
            stopFrames();
            _client?.Close();
            _client = null;
            _closed = true;
        }

        public void ReadBytes(FlashByteArray bytes, uint offset = 0, uint length = 0) => _in.ReadBytes(bytes, offset, length);

        public void WriteShort(int value)
        {
            // The byte order is applied at each write, so a change to endian affects the next
            // short written.
            _out.Endian = endian;
            _out.WriteShort(value);
        }

        public void WriteBytes(FlashByteArray bytes, uint offset = 0, uint length = 0) => _out.WriteBytes(bytes, offset, length);

        public void Flush()
        {
            // The buffer is swapped before sending; with no client, the bytes are dropped.
            var bytes = _out.ToArray();
            _out = new FlashByteArray();
            _client?.GetStream().Write(bytes, 0, bytes.Length);
        }
    }
}
