/*
 * Objects-id block whose parsing and creation are forwarded to delegates. StaticObjectsManager
 * assigns these delegates in its constructor, and both must be set before the block is used.
 */
using System;
using FlashSubstitutes.flash.utils;
using VelroLix.FlashRewrittenClassStructure.locations.statics;

namespace VelroLix.FlashRewrittenClassStructure.locations.data
{
    public class StaticObjectsManagerObjectsBlock : ILocationDataBlockWritable
    {
        public DataBlockId LocationDataBlockId => DataBlockId.Objects;

        public void ParseDataBlock(FlashByteArray data)
        {
            ParseDataBlockFunction(data);
        }

        FlashByteArray ILocationDataBlockWritable.CreateDataBlock()
        {
            return CreateDataBlockFunction();
        }

        /// <summary>
        /// Reached only through the explicit interface call, so it runs only when the block is
        /// handled as writable.
        /// </summary>
        internal Func<FlashByteArray> CreateDataBlockFunction;
        internal Action<FlashByteArray> ParseDataBlockFunction;
    }
}
