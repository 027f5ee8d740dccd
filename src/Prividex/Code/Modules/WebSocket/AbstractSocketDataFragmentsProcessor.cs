/*
 * Base for Unity components that hold received socket bytes in a shared buffer and raise an event
 * once a whole payload is assembled.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.WebSocket
{
    public abstract class AbstractSocketDataFragmentsProcessor : MonoBehaviour
    {
        protected byte[] Buffer;

        protected virtual void Awake()
        {
            this.Buffer = Array.Empty<byte>();
        }

        public abstract event Action<byte[]> OnPayloadReceive;

        public abstract void ProcessBytes(byte[] cameBytes);
    }
}
