/*
 * Decodes a location's binary data into block handlers registered by id. The data is big-endian: a
 * uint total length, then blocks, each a uint length followed by that many bytes whose first byte
 * is the block id. parseBlock looks that id up in DataBlocks, which AddDataBlock must fill
 * beforehand, and passes the rest of the block to the handler. ParseData does this in one call,
 * and ParseDataCoroutine spreads it over frames. Both build generated data when given null, and
 * createDataForSaveNew writes the same layout back from writable blocks.
 */
using System.Collections;
using System.Linq;
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;
using UnityEngine;

namespace VelroLix.FlashRewrittenClassStructure.locations.data
{
    public class LocationDataParser
    {
        /// <summary>
        /// Indexed by block id. An id with no registered handler reads as null, which parseBlock
        /// reports as an error.
        /// </summary>
        public FlashArray DataBlocks { get; private set; }

        /// <summary>
        /// Becomes true only once the last block of the input has been parsed, and is reset to
        /// false at the start of each parse.
        /// </summary>
        private bool _isReady;
        /// <summary>
        /// Reset before each parseBlock call, which sets it only on success; the callers check it
        /// to stop at the first block that failed.
        /// </summary>
        private bool _isBlockParsed;

        public LocationDataParser()
        {
            DataBlocks = new FlashArray();
        }

        public void AddDataBlock(ILocationDataBlock block)
        {
            // A second handler with the same id replaces the first. The id goes through sbyte, so
            // it must be in 0..127 to match the unsigned byte parseBlock reads back: 200 would
            // become the uint 4294967240.
            DataBlocks[(uint) (sbyte) block.LocationDataBlockId] = block;
        }

        public IEnumerator ParseDataCoroutine(FlashByteArray data, int id = -1)
        {
            // Generated data is built uncompressed, so only real input goes through Uncompress.
            // The rewind is needed because building leaves the position at the end.
            if (data == null)
            {
                data = createFakeData();
                data.Position = 0;
            }
            else data.Uncompress();

            data.Endian = FlashEndian.BigEndian;
            _isReady = false;

            // Needs at least the 4-byte total-length header. Failure is signalled by yielding
            // false and ending the enumeration.
            if (data.BytesAvailable < 4)
            {
                yield return false;
                yield break;
            }

            var totalBytes = data.ReadUnsignedInt();
            // The header must equal exactly the number of bytes after it, so any trailing or
            // missing bytes reject the whole input.
            if (data.BytesAvailable != totalBytes)
            {
                yield return false;
                yield break;
            }

            // An input with a valid header but no blocks counts as a failure here.
            if (data.BytesAvailable == 0)
            {
                yield return false;
                yield break;
            }

            while (data.BytesAvailable != 0)
            {
                if (data.BytesAvailable < 4)
                {
                    TMLogger.instance.error("ERR: not eught data for block length");
                    yield return false;
                    yield break;
                }

                // Example: the generated build-time block has length 5, one id byte plus a 4-byte
                // uint, so 5 bytes are copied out below.
                var blockBytes = data.ReadUnsignedInt();
                if (data.BytesAvailable < blockBytes)
                {
                    TMLogger.instance.error("ERR: not eught data in block");
                    yield return false;
                    yield break;
                }

                var curBlock = new FlashByteArray();
                data.ReadBytes(curBlock, 0, blockBytes);
                _isBlockParsed = false;
                parseBlock(curBlock);
                if (!_isBlockParsed)
                {
                    yield return false;
                    yield break;
                }

                if (data.BytesAvailable == 0) _isReady = true;

                // One block per frame. The caller gets a wait object after each block and true
                // only after the loop has drained all the data.
                yield return WaitTill.NextFrame;
            }

            yield return true;
        }

        /// <summary>
        /// Synchronous form of ParseDataCoroutine with the same header checks; the loop over blocks
        /// is the recursion in readNextBlock.
        /// </summary>
        public bool ParseData(FlashByteArray data)
        {
            if (data == null)
            {
                data = createFakeData();
                data.Position = 0;
            }
            else data.Uncompress();

            data.Endian = FlashEndian.BigEndian;
            _isReady = false;
            if (data.BytesAvailable < 4) return false;

            var totalBytes = data.ReadUnsignedInt();
            if (data.BytesAvailable != totalBytes) return false;

            // An empty body passes the header check and then fails in readNextBlock because no
            // block length can be read.
            return readNextBlock(data);
        }

        /// <summary>
        /// Parses one block and recurses while bytes remain, so call depth grows by one per block.
        /// Returns false at the first short or unparsed block.
        /// </summary>
        private bool readNextBlock(FlashByteArray data)
        {
            if (data.BytesAvailable < 4)
            {
                TMLogger.instance.error("ERR: not eught data for block length");
                return false;
            }

            var blockBytes = data.ReadUnsignedInt();
            if (data.BytesAvailable < blockBytes)
            {
                TMLogger.instance.error("ERR: not eught data in block");
                return false;
            }

            var curBlock = new FlashByteArray();
            data.ReadBytes(curBlock, 0, blockBytes);
            _isBlockParsed = false;
            parseBlock(curBlock);
            if (!_isBlockParsed) return false;

            if (data.BytesAvailable != 0) return readNextBlock(data);
            else _isReady = true;

            return true;
        }

        /// <summary>
        /// Reads the id byte and gives the handler the same array positioned after it, so the
        /// handler sees only its payload.
        /// </summary>
        private void parseBlock(FlashByteArray data)
        {
            if (data.BytesAvailable < 1)
            {
                TMLogger.instance.error("LocationDataParser.parseBlock : not enough data for block id length");
                return;
            }

            var blockId = data.ReadUnsignedByte();
            var block = DataBlocks[(int) blockId] as ILocationDataBlock;
            if (block == null)
            {
                TMLogger.instance.error($"LocationDataParser.parseBlock : no block defined when parse: {blockId}");
                return;
            }

            block.ParseDataBlock(data);
            _isBlockParsed = true;
        }

        /// <summary>
        /// Writes the registered blocks in ascending id order, skipping those for which IsTrue does
        /// not hold and logging those that are not writable. Each length prefix is the payload
        /// length plus one for the id byte, and a total-length header wraps the result.
        /// </summary>
        private FlashByteArray createDataForSaveNew()
        {
            var blocks = DataBlocks.OrderBy(b => ((ILocationDataBlock) b).LocationDataBlockId).Select(b => b as ILocationDataBlock).ToList();

            var blocksData = new FlashByteArray();
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].IsTrue())
                {
                    if (blocks[i] is ILocationDataBlockWritable)
                    {
                        var writableBlock = blocks[i] as ILocationDataBlockWritable;
                        var blockData = writableBlock.CreateDataBlock();
                        blockData.Position = 0;
                        blocksData.WriteUnsignedInt(blockData.Length + 1);
                        blocksData.WriteByte((sbyte) writableBlock.LocationDataBlockId);
                        blocksData.WriteBytes(blockData);
                    }
                    else
                    {
                        TMLogger.instance.error("LocationDataParser.createDataForSaveNew: location data block not writable: " + blocks[i]);
                    }
                }
            }

            blocksData.Position = 0;
            var result = new FlashByteArray();
            result.WriteUnsignedInt(blocksData.Length);
            result.WriteBytes(blocksData);

            return result;
        }

        /// <summary>
        /// Builds a two-block input. Block 1 holds the current Unix time in seconds, and block 2
        /// holds GlobalSettings.FieldS random values from 0 to 15, since integer Random.Range
        /// excludes 16. Each block array starts with its id byte, so the length prefixes already
        /// include it.
        /// </summary>
        private FlashByteArray createFakeData()
        {
            var buildTimeBlock = new FlashByteArray();
            buildTimeBlock.WriteByte((sbyte) 1);
            var buildTime = default(uint);
            var now = System.DateTime.Now;
            now = now.ToUniversalTime();
            buildTime = System.Convert.ToUInt32(now.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc)).TotalMilliseconds / 1000d);
            buildTimeBlock.WriteUnsignedInt(buildTime);
            buildTimeBlock.Position = 0;
            var surfaceData = new FlashByteArray();
            for (var i = 0; i < GlobalSettings.FieldS; i++) surfaceData.WriteByte((sbyte) UnityEngine.Random.Range(0, 16));
            surfaceData.Position = 0;
            var surfaceBlock = new FlashByteArray();
            surfaceBlock.WriteByte((sbyte) 2);
            surfaceBlock.WriteBytes(surfaceData);
            var blocksData = new FlashByteArray();
            blocksData.WriteUnsignedInt(buildTimeBlock.Length);
            blocksData.WriteBytes(buildTimeBlock);
            blocksData.WriteUnsignedInt(surfaceBlock.Length);
            blocksData.WriteBytes(surfaceBlock);
            blocksData.Position = 0;
            var result = new FlashByteArray();
            result.WriteUnsignedInt(blocksData.Length);
            result.WriteBytes(blocksData);
            return result;
        }
    }
}
