/*
 * Reassembles length-prefixed messages from byte chunks that may split or merge them: ProcessBytes
 * appends to Buffer, then ProcessBuffer reads a two-byte little-endian length and, once that many
 * bytes follow, raises OnPayloadReceive and drops the frame from Buffer.
 */
using Prividex.Code.Modules.Socket.Abstractions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Prividex.Code.Modules.Locations.Transport {
  internal class LocationsSocketDataFragmentsProcessor: AbstractSocketDataFragmentsProcessor {
    private const int indicatorLength = 2;

    private MemoryStream   stream;
    private BinaryReader   reader;

    public override event Action<byte[]> OnPayloadReceive;

    public override void ProcessBytes(IEnumerable<byte> cameBytes) {
      Buffer = Buffer.Concat(cameBytes).ToArray();

      ProcessBuffer();
    }

    public override void Reset() {
      Buffer = Array.Empty<byte>();
    }

    private void ProcessBuffer() {
      CreateStreamAndReader();
      
      while (Buffer.Length > indicatorLength) {
        var payloadLength = reader.ReadUInt16();

        // A partial frame stops the loop with Buffer unchanged, so its prefix is read again on the
        // next call.
        if (reader.BaseStream.Length - reader.BaseStream.Position >= payloadLength) {
          byte[] payload = reader.ReadBytes(payloadLength);
          OnPayloadReceive?.Invoke(payload);

          // For example, a prefix of 5 removes 7 bytes; the reader is then rebuilt over the
          // shorter Buffer so reading restarts at its new first frame.
          Buffer = Buffer.Skip(indicatorLength + payloadLength).ToArray();
          DisposeStreamAndReader();
          CreateStreamAndReader();
        } else {
          break;
        }
      }

      DisposeStreamAndReader();
    }

    private void CreateStreamAndReader() {
      stream = new MemoryStream(Buffer);
      reader = new BinaryReader(stream);
    }

    private void DisposeStreamAndReader() {
      reader.Dispose();
      stream.Dispose();
    }
  }
}
