/*
 * Accumulates incoming socket bytes in Buffer and cuts complete length-prefixed fragments off its
 * front. Each fragment's data, without the prefix, goes to OnPayloadReceive. Awake fixes the
 * prefix at 2 bytes, read as an unsigned 16-bit length, so the 4-byte branch is never taken.
 */
using System;
using System.Linq;
using Prividex.Code.Modules.Socket;
using System.IO;

namespace Prividex.Code.Modules.Battle.Client
{
    // Fragment structure: (2 or 4 bytes) data length + data.
    public class BattleSocketDataFragmentsProcessor : AbstractSocketDataFragmentsProcessor
    {
        private int indicatorLength;

        public override event Action<byte[]> OnPayloadReceive; 

        protected override void Awake()
        {
            base.Awake();
            this.indicatorLength = 2;
        }

        public override void ProcessBytes(byte[] cameBytes)
        {
            this.Buffer = this.Buffer.Concat(cameBytes).ToArray();

            // Drains every complete fragment in the buffer; bytes of an incomplete fragment remain
            // for the next call.
            while (this.EatCompleteFragment())
            {
                ;
            }
        }

        private bool EatCompleteFragment()
        {
            // The <= means a buffer holding exactly the prefix waits for more bytes, even when
            // that prefix announces zero-length data.
            if (this.Buffer.Length <= this.indicatorLength)
            {
                return false;
            }

            MemoryStream memoryStream = new MemoryStream(this.Buffer);
            BinaryReader binaryReader = new BinaryReader(memoryStream);
            // BinaryReader reads little-endian, so bytes 05 00 followed by five data bytes give a
            // 5-byte fragment, and 7 bytes are removed from Buffer.
            int length = this.indicatorLength == 2 ? binaryReader.ReadUInt16() : binaryReader.ReadInt32();

            long left = binaryReader.BaseStream.Length - binaryReader.BaseStream.Position;
            if (left < length)
            {
                //Not enough...bytes
                return false;
            }

            byte[] fragmentData = binaryReader.ReadBytes(length);
            binaryReader.Dispose();
            memoryStream.Dispose();
            this.OnPayloadReceive?.Invoke(fragmentData);
            this.Buffer = this.Buffer.Skip(this.indicatorLength + length).ToArray();

            return true;
        }
    }
}
