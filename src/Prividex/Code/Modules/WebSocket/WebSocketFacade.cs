/*
 * Unity component that exposes a websocket connection through events. Connect runs the client's
 * connect coroutine, raises OnOpenEvent on success and then starts a per-frame loop that reports
 * errors, passes on queued messages and raises OnCloseEvent once the socket is closed. When a
 * fragments processor sits on the same object, raw frames go through it and only the payloads it
 * assembles reach OnMessageEvent; otherwise each frame is raised as it is. Sends throw until the
 * open has been seen.
 */
using System;
using System.Collections;
using Prividex.Code.Common.Interfaces;
using Prividex.Code.Common.Utils;
using com.rensavik.Unity.Converged;
using UnityEngine;

namespace Prividex.Code.Modules.WebSocket
{
    public class WebSocketFacade : ConvergedMonoBehaviour, IWebSocketFacade, ISocketFacade
    {
        [SerializeField] private string uriString = null;
        public string UriString { get => this.uriString; set => this.uriString = value; }

        /// <summary>
        /// Set only after a successful open and cleared on close; SendString and SendBytes check
        /// it.
        /// </summary>
        private bool isOpen = false;

        public event Action OnOpenEvent;
        public event Action OnCloseEvent;
        public event Action<byte[]> OnMessageEvent;
        public event Action<string> OnErrorEvent;

        private MyWebSocket socket;
        private Uri uri;

        private AbstractSocketDataFragmentsProcessor fragmentsProcessor;

        protected override void Awake()
        {
            base.Awake();

            this.socket = new MyWebSocket();

            // Optional; when missing, CheckWhileOpen dispatches frames directly.
            this.fragmentsProcessor = this.GetComponent<AbstractSocketDataFragmentsProcessor>();
            if (this.fragmentsProcessor)
            {
                this.fragmentsProcessor.OnPayloadReceive += this.DispatchMessage;
            }
        }

        public IEnumerator Connect()
        {
            this.Trace("WebSocket connecting to:", this.uriString);
            yield return this.StartCoroutine(this.socket.Connect(new Uri(this.uriString)));
            
            if (this.socket.Error == null)
            {
                if (this.socket.IsOpen)
                {
                    this.isOpen = true;
                    this.OnOpenEvent?.Invoke();
                }
            }

            // Started even after a failed connect, so on its first frame the loop raises the
            // stored error and, since the socket is not open, the close event.
            this.StartCoroutine(this.CheckWhileOpen());
        }

        /// <summary>
        /// Connects to protocol://host:port, for clients that reach the socket as an ISocketFacade.
        /// </summary>
        public IEnumerator Connect(string protocol, string host, int port)
        {
            this.uriString = $"{protocol}://{host}:{port}";
            return this.Connect();
        }

        public void Disconnect()
        {
            // Only an open socket is closed; its close callback then clears IsOpen, and the loop
            // raises the close event.
            if (this.socket.IsOpen)
            {
                this.socket.Close();
            }
        }

        /// <summary>
        /// Runs once per frame. It reports errors, drains every queued frame, and stops after raising
        /// the close event when the socket is not open.
        /// </summary>
        private IEnumerator CheckWhileOpen()
        {
            while (true)
            {
                // The client never clears Error after setting it, so the same error is raised
                // again on every frame until the socket is no longer open.
                if (this.socket.Error != null)
                {
                    this.HandleError();
                }

                byte[] bytes;
                // Empties the whole queue every frame so messages do not pile up between frames.
                while ((bytes = this.socket.RecvBytes()) != null)
                {
                    if (this.fragmentsProcessor)
                    {
                        this.fragmentsProcessor.ProcessBytes(bytes);
                    }
                    else
                    {
                        this.DispatchMessage(bytes);
                    }
                }

                if (!this.socket.IsOpen)
                {
                    this.HandleClose();
                    yield break;
                }

                yield return null;
            }
        }

        private void DispatchMessage(byte[] bytes)
        {
            this.OnMessageEvent?.Invoke(bytes);
        }

        private void HandleClose()
        {
            this.isOpen = false;
            this.OnCloseEvent?.Invoke();
        }

        private void HandleError()
        {
            this.OnErrorEvent?.Invoke(this.socket.Error);
        }

        public void SendString(string message)
        {
            if (!this.isOpen)
            {
                throw new System.Exception("Cannot send to socket as it is not open. Sorry.");
            }

            this.socket.SendString(message);
        }

        public void SendBytes(byte[] bytes)
        {
            if (!this.isOpen)
            {
                throw new System.Exception("Cannot send to socket as it is not open. Sorry.");
            }

            this.socket.SendBytes(bytes);
        }
    }
}
