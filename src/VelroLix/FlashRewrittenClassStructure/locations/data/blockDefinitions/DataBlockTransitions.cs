/*
 * Handler for the Transitions block: a count byte, then that many 9-byte records.
 */
using FlashSubstitutes;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockTransitions : ILocationDataBlock
    {
        public FlashArray LoadedTransitionsData { get; private set; }

        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.Transitions;

        public DataBlockTransitions()
        {
        }

        void ILocationDataBlock.ParseDataBlock(FlashByteArray data)
        {
            LoadedTransitionsData = new FlashArray();
            // The count is one byte, so at most 255 records; the byte loop counter cannot overflow
            // before reaching it.
            var count = data.ReadUnsignedByte();
            for (byte i = 0; i < count; i++)
            {
                // Record layout is id, x and y bytes, a uint destination location, then
                // destination x and y bytes: 1+1+1+4+1+1 = 9. Example: a count of 2 means a
                // 19-byte payload.
                var transitionStruct = default(TransitionStruct);
                transitionStruct.Id = data.ReadUnsignedByte();
                transitionStruct.X = data.ReadUnsignedByte();
                transitionStruct.Y = data.ReadUnsignedByte();
                transitionStruct.DestLocationId = data.ReadUnsignedInt();
                transitionStruct.DestX = data.ReadUnsignedByte();
                transitionStruct.DestY = data.ReadUnsignedByte();
                LoadedTransitionsData.Push(transitionStruct);
            }
        }
    }
}
