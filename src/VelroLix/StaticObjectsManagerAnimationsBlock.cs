/*
 * Adapts two delegates to the location data block interfaces. Creating and parsing a block call
 * CreateDataBlockFunction and ParseDataBlockFunction, which must be assigned first, and the block
 * always reports the Animations id.
 */
using System;
using VelroLix.FlashRewrittenClassStructure.locations.data;
using FlashSubstitutes.flash.utils;

namespace VelroLix
{
	public class StaticObjectsManagerAnimationsBlock : ILocationDataBlockWritable, ILocationDataBlock
	{
		internal Func<FlashByteArray> CreateDataBlockFunction;

		internal Action<FlashByteArray> ParseDataBlockFunction;

		FlashByteArray ILocationDataBlockWritable.CreateDataBlock()
		{
			return CreateDataBlockFunction();
		}
		
		public void ParseDataBlock(FlashByteArray data)
		{
			ParseDataBlockFunction(data);
		}
		
		public DataBlockId LocationDataBlockId
		{
			get
			{
				return DataBlockId.Animations;
			}
		}
	}
}
