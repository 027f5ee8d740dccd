/*
 * Registers the Flags id so that such a block parses successfully. Its payload is not read.
 */
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockFlags : ILocationDataBlock
    {
        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.Flags;

        public DataBlockFlags()
        {
        }

        void ILocationDataBlock.ParseDataBlock(FlashByteArray data)
        {
        }
    }
}
