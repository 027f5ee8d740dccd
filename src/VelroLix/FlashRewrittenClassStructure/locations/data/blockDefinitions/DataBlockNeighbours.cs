/*
 * Handler for the Neighbours block, which reads exactly eight big-endian uints (32 bytes).
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockNeighbours : ILocationDataBlock
    {
        public FlashVector<uint> Neighbours { get; private set; }

        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.Neighbours;

        public DataBlockNeighbours()
        {
        }

        void ILocationDataBlock.ParseDataBlock(FlashByteArray data)
        {
            Neighbours = new FlashVector<uint>(null);
            // Fixed count: any bytes past the eighth value are left unread, and a shorter payload
            // runs out of data.
            for (var i = 0; i < 8; i++)
            {
                Neighbours.Push(data.ReadUnsignedInt());
            }
        }
    }
}
