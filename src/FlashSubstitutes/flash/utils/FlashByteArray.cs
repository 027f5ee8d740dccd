/*
 * Keeps the bytes in a growable list with one cursor shared by reads and writes. Every typed read
 * goes through read, which checks the bytes left, moves Position and puts multi-byte values into
 * the machine's order. Every write goes through write, which overwrites from Position and appends
 * past the end. Compress and Uncompress replace the whole list and reset Position, so reading
 * after Uncompress starts at the first byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FlashSubstitutes.flash.utils
{
    /// <summary>
    /// The program's substitute for Flash's ByteArray: bytes with a read/write position and byte order (big endian
    /// by default, as in Flash); ReadBytes/WriteBytes copy into or from another array at an offset, a length of 0
    /// meaning all that is available; Compress/Uncompress use zlib, as Flash does.
    /// </summary>
    public class FlashByteArray
    {
        /// <summary>
        /// The content; Compress and Uncompress swap in a new list rather than edit this one.
        /// </summary>
        private List<byte> _bytes = new List<byte>();

        public FlashByteArray()
        {
        }

        public FlashByteArray(byte[] bytes)
        {
            if (bytes != null) _bytes.AddRange(bytes);
        }

        public uint Position { get; set; }

        public FlashEndian Endian { get; set; } = FlashEndian.BigEndian;

        public uint Length => (uint) _bytes.Count;

        /// <summary>
        /// Zero rather than a wrapped-around uint when Position has been set past the end, e.g.
        /// Position 12 on 10 bytes gives 0.
        /// </summary>
        public uint BytesAvailable => Position < Length ? Length - Position : 0;

        public bool BytesAreAvailable => BytesAvailable > 0;

        public byte[] ToArray() => _bytes.ToArray();

        public byte[] ToByteArray() => _bytes.ToArray();

        public void Uncompress()
        {
            // The whole content is decompressed regardless of Position; data that is not valid
            // zlib throws here, before the list is replaced, so the bytes stay unchanged.
            using (var input = new ZLibStream(new MemoryStream(_bytes.ToArray()), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                _bytes = new List<byte>(output.ToArray());
            }
            Position = 0;
        }

        public void Compress()
        {
            using (var output = new MemoryStream())
            {
                // The zlib stream must be disposed before output is read, because disposing
                // flushes its last block; hence the inner using.
                using (var zlib = new ZLibStream(output, CompressionLevel.Optimal))
                    zlib.Write(_bytes.ToArray(), 0, _bytes.Count);
                _bytes = new List<byte>(output.ToArray());
            }
            // Position goes to the end, as after a write, so further writes append to the
            // compressed bytes.
            Position = Length;
        }

        private byte[] read(int count)
        {
            // A failing read throws before Position is touched, so the cursor stays where it was.
            if (BytesAvailable < count) throw new EndOfStreamException("FlashByteArray: end of data");
            var result = _bytes.GetRange((int) Position, count).ToArray();
            Position += (uint) count;
            // This parses as (Endian == BigEndian) == IsLittleEndian: the bytes are reversed when
            // the stored order differs from the machine's, e.g. big-endian data on a little-endian
            // machine; single bytes never need it.
            if (Endian == FlashEndian.BigEndian == BitConverter.IsLittleEndian && count > 1) Array.Reverse(result);
            return result;
        }

        private void write(byte[] bytes, bool ordered = true)
        {
            // Same order test as in read; ordered is false for raw byte runs such as UTF-8 text
            // and copied arrays, which must keep their order.
            if (ordered && bytes.Length > 1 && Endian == FlashEndian.BigEndian == BitConverter.IsLittleEndian) Array.Reverse(bytes);
            for (var i = 0; i < bytes.Length; i++)
            {
                // Inside the content a byte is overwritten, and at the end it is appended, so a
                // write that straddles the end does both.
                if (Position < _bytes.Count) _bytes[(int) Position] = bytes[i];
                else _bytes.Add(bytes[i]);
                Position++;
            }
        }

        public byte ReadUnsignedByte() => read(1)[0];

        public sbyte ReadByte() => (sbyte) read(1)[0];

        public bool ReadBoolean() => read(1)[0] != 0;

        /// <summary>
        /// read has already put the bytes in the machine's order, so BitConverter decodes them
        /// natively; e.g. big-endian 0x01 0x02 gives 258.
        /// </summary>
        public ushort ReadUnsignedShort() => BitConverter.ToUInt16(read(2), 0);

        public short ReadShort() => BitConverter.ToInt16(read(2), 0);

        public uint ReadUnsignedInt() => BitConverter.ToUInt32(read(4), 0);

        public int ReadInt() => BitConverter.ToInt32(read(4), 0);

        public float ReadFloat() => BitConverter.ToSingle(read(4), 0);

        public double ReadDouble() => BitConverter.ToDouble(read(8), 0);

        /// <summary>A UTF-8 string after its length in an unsigned short.</summary>
        public string ReadUTF() => ReadUTFBytes(ReadUnsignedShort());

        /// <summary>
        /// length counts UTF-8 bytes, not characters.
        /// </summary>
        public string ReadUTFBytes(uint length)
        {
            if (BytesAvailable < length) throw new EndOfStreamException("FlashByteArray: end of data");
            var result = Encoding.UTF8.GetString(_bytes.GetRange((int) Position, (int) length).ToArray());
            Position += length;
            return result;
        }

        public void ReadBytes(FlashByteArray bytes, uint offset = 0, uint length = 0)
        {
            // A length of 0 copies everything from Position to the end.
            if (length == 0) length = BytesAvailable;
            if (BytesAvailable < length) throw new EndOfStreamException("FlashByteArray: end of data");
            var chunk = _bytes.GetRange((int) Position, (int) length).ToArray();
            Position += length;
            // The target's own Position is saved and restored, so copying in leaves its cursor
            // alone; only this array's Position advances.
            var position = bytes.Position;
            bytes.Position = offset;
            bytes.write(chunk, false);
            bytes.Position = position;
        }

        public void WriteByte(sbyte value) => write(new[] { (byte) value });

        public void WriteByte(byte value) => write(new[] { value });

        public void WriteByte(int value) => write(new[] { (byte) value });

        public void WriteBoolean(bool value) => write(new[] { (byte) (value ? 1 : 0) });

        public void WriteShort(int value) => write(BitConverter.GetBytes((short) value));

        public void WriteUnsignedInt(uint value) => write(BitConverter.GetBytes(value));

        public void WriteInt(int value) => write(BitConverter.GetBytes(value));

        public void WriteFloat(float value) => write(BitConverter.GetBytes(value));

        public void WriteDouble(double value) => write(BitConverter.GetBytes(value));

        public void WriteUTF(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? "");
            // The byte count goes first, as a 16-bit prefix in the current byte order, which
            // ReadUTF reads back with ReadUnsignedShort.
            WriteShort(bytes.Length);
            write(bytes, false);
        }

        public void WriteUTFBytes(string value) => write(Encoding.UTF8.GetBytes(value ?? ""), false);

        public void WriteBytes(FlashByteArray bytes, uint offset = 0, uint length = 0)
        {
            // The source's Position is neither used nor moved; with length 0 the copy runs from
            // offset to the source's end, e.g. offset 4 of 10 bytes copies 6.
            if (length == 0) length = bytes.Length - offset;
            write(bytes._bytes.GetRange((int) offset, (int) length).ToArray(), false);
        }

        public void Clear()
        {
            // Endian is kept as it was.
            _bytes.Clear();
            Position = 0;
        }
    }
}
