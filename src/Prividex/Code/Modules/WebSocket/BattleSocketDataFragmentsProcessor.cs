/*
 * Rebuilds length-prefixed packets from byte chunks of any size. ProcessBytes appends each chunk
 * to the buffer, then repeatedly cuts out complete packets, raising OnPayloadReceive for each one
 * and keeping any partial remainder.
 */
using System;
using System.IO;
using System.Linq;

namespace Prividex.Code.Modules.WebSocket
{
    public class BattleSocketDataFragmentsProcessor : AbstractSocketDataFragmentsProcessor
    {
        /// <summary>
        /// Width of the length prefix in bytes; 2 reads an unsigned 16-bit length, and any other
        /// value reads a 32-bit one.
        /// </summary>
        private int indicatorLength;

        protected override void Awake()
        {
            base.Awake();

            this.indicatorLength = 2;
        }

        public override event Action<byte[]> OnPayloadReceive;

        public override void ProcessBytes(byte[] cameBytes)
        {
            this.Buffer = this.Buffer.Concat(cameBytes).ToArray();

            // Repeats until no full packet is left, so a chunk carrying several packets dispatches
            // all of them.
            while (this.DispatchEventsIfEnoughLength()) {}
        }

        private bool DispatchEventsIfEnoughLength()
        {
            if (this.Buffer.Length <= this.indicatorLength)
            {
                return false;
            }

            var memoryStream = new MemoryStream(this.Buffer);
            var binaryReader = new BinaryReader(memoryStream);

            int packetLength = this.indicatorLength == 2 ? binaryReader.ReadUInt16() : binaryReader.ReadInt32();
            // BinaryReader reads little-endian, so a prefix of 0x05 0x00 means 5 bytes; a 6-byte
            // buffer has only 4 left after the prefix, so it waits for more data.
            if (binaryReader.BaseStream.Length - binaryReader.BaseStream.Position < packetLength)
            {
                return false;
            }

            var payloadBuffer = binaryReader.ReadBytes(packetLength);

            binaryReader.Dispose();
            memoryStream.Dispose();

            this.OnPayloadReceive?.Invoke(payloadBuffer);

            // Drops the prefix and payload just sent, e.g. 2 + 5 = 7 bytes.
            this.Buffer = this.Buffer.Skip(this.indicatorLength + packetLength).ToArray();

            return true;
        }
    }
}
