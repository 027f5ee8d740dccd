/*
 * Wraps a websocket-sharp client for use from Unity coroutines. Connect attaches the handlers,
 * starts the connection on the thread pool and then yields every frame until the open callback
 * sets isConnected or an error is recorded. Messages are queued by the library's callback and
 * taken one at a time by polling RecvBytes or RecvString. IsOpen and Error are written from the
 * callbacks and read by the polling side.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;

using WebSocketErrorEventArgs = WebSocketSharp.ErrorEventArgs;

namespace Prividex.Code.Modules.WebSocket
{
    public class MyWebSocket
    {
        public bool IsOpen { get; private set; }

        private System.Uri uri;

        /// <summary>
        /// Filled by OnData and emptied by Recv; both lock it because the callback and the polling
        /// code may run on different threads.
        /// </summary>
        private readonly Queue<byte[]> messages = new Queue<byte[]>();
        private WebSocketSharp.WebSocket socket;

        private bool isConnected = false;

        public void SendString(string str)
        {
            Send(Encoding.UTF8.GetBytes(str));
        }

        public void SendBytes(byte[] bytes)
        {
            Send(bytes);
        }

        public string RecvString()
        {
            byte[] retval = Recv();
            // Null means the queue is empty, not that an empty message arrived.
            return retval == null ? null : Encoding.UTF8.GetString(retval);
        }

        public byte[] RecvBytes()
        {
            return Recv();
        }

        /// <summary>
        /// State is reset and all handlers are attached before the connect starts, so no callback
        /// is missed. The coroutine ends when OnOpen sets isConnected or when OnError or OnClose
        /// sets Error.
        /// </summary>
        public IEnumerator Connect(System.Uri newUri)
        {   
            this.uri = newUri;
            this.Error = null;
            this.isConnected = false;
            this.IsOpen = false;
            this.socket = new WebSocketSharp.WebSocket(this.uri.ToString())
            {
                Origin = "ws://standalone"
            };

            this.socket.OnMessage += this.OnData;
            this.socket.OnOpen += this.OnOpen;
            this.socket.OnError += this.OnError;
            this.socket.OnClose += this.OnClose;

            // ConnectAsync uses delegate BeginInvoke, which .NET does not support; Connect runs on the
            // thread pool instead.
            System.Threading.Tasks.Task.Run(this.socket.Connect);

            while (!this.isConnected && this.Error == null)
            {
                yield return null;
            }
        }

        private void Send(byte[] buffer)
        {
            this.socket.Send(buffer);
        }

        private byte[] Recv()
        {
            lock (this.messages)
            {
                // Returns null at once instead of waiting when nothing is queued.
                if (this.messages.Count == 0)
                {
                    return null;
                }

                return this.messages.Dequeue();
            }
        }

        public void Close()
        {
            this.socket.Close();
        }

        public string Error { get; private set; }

        // websocket //

        private void OnData(object sender, WebSocketSharp.MessageEventArgs e)
        {
            lock (messages)
            {
                messages.Enqueue(e.RawData);
            }
        }

        private void OnOpen(object sender, System.EventArgs e)
        {
            this.isConnected = true;
            this.IsOpen = true;
        }

        private void OnError(object sender, WebSocketErrorEventArgs e) => this.Error = e.Message;

        private void OnClose(object sender, WebSocketSharp.CloseEventArgs args)
        {
            // websocket-sharp reports a failed connect only by closing, so a close before the open
            // is the error that ends Connect's wait.
            if (!this.IsOpen && this.Error == null)
            {
                this.Error = $"Closed before opening: {args.Code} {args.Reason}";
            }

            // Clearing IsOpen is what lets a polling loop notice that the socket closed.
            this.isConnected = false;
            this.IsOpen = false;
        }
    }
}
