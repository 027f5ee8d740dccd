/*
 * Handler for the Surface block: one unsigned byte per entry, read in order into SurfaceData and
 * written back the same way by CreateDataBlock.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockSurface : ILocationDataBlock
    {
        public FlashArray SurfaceData { get; private set; }

        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.Surface;

        public DataBlockSurface()
        {
        }

        public FlashByteArray CreateDataBlock()
        {
            var data = new FlashByteArray();
            for (uint i = 0; i < SurfaceData.Length; i++) data.WriteByte((sbyte) SurfaceData[i]);
            return data;
        }

        void ILocationDataBlock.ParseDataBlock(FlashByteArray data)
        {
            // Replaces the array on each parse. SurfaceData is null until then, so CreateDataBlock
            // requires an earlier parse.
            SurfaceData = new FlashArray();
            while (data.BytesAreAvailable) SurfaceData.Push(data.ReadUnsignedByte());
        }
    }
}
