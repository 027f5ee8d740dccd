/*
 * Handler for the Behaviour block: every payload byte becomes one unsigned entry in SurfaceData,
 * in order, and CreateDataBlock writes them back as one byte each.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockBehavior : ILocationDataBlock
    {
        public FlashArray SurfaceData { get; private set; }

        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.Behaviour;

        public DataBlockBehavior()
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
            // Each parse replaces the earlier array. SurfaceData stays null until a block is
            // parsed, so CreateDataBlock needs a parse first.
            SurfaceData = new FlashArray();
            while (data.BytesAreAvailable) SurfaceData.Push(data.ReadUnsignedByte());
        }
    }
}
