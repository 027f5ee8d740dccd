/*
 * Base Unity component that takes byte chunks through ProcessBytes and raises payloads through
 * OnPayloadReceive, with Buffer as storage shared with subclasses.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prividex.Code.Modules.Socket.Abstractions {
    public abstract class AbstractSocketDataFragmentsProcessor : MonoBehaviour {
        protected byte[] Buffer;

        public abstract event Action<byte[]> OnPayloadReceive;

        public abstract void ProcessBytes(IEnumerable<byte> cameBytes);

        public abstract void Reset();

        protected virtual void Awake() {
            // Awake sets this, so Buffer is non-null before Start and later callbacks.
            Buffer = Array.Empty<byte>();
        }
    }
}
