/*
 * Base Unity component for subclasses that take raw socket bytes through ProcessBytes and report
 * payloads through OnPayloadReceive, using a shared Buffer.
 */
using System;
using UnityEngine;

namespace Prividex.Code.Modules.Socket
{
    public abstract class AbstractSocketDataFragmentsProcessor : MonoBehaviour
    {
        protected byte[] Buffer;

        protected virtual void Awake()
        {
            // Starts empty rather than null; overriding Awake without calling base leaves Buffer
            // null.
            Buffer = new byte[] { };
        }

        public abstract event Action<byte[]> OnPayloadReceive;

        public abstract void ProcessBytes(byte[] cameBytes);
    }
}
