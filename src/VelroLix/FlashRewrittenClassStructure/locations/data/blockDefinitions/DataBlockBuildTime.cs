/*
 * Handler for the build-time block, stored as a uint count of seconds since the Unix epoch in UTC.
 */
using System;
using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data.blockDefinitions
{
    public class DataBlockBuildTime : ILocationDataBlock
    {
        public DateTime Date { get; private set; }

        DataBlockId ILocationDataBlock.LocationDataBlockId => DataBlockId.BuildTime;

        public DataBlockBuildTime()
        {
        }

        public void CreateDataBlock(FlashByteArray data)
        {
            data.WriteUnsignedInt(DateTimeExtensions.Get1970Seconds(DateTime.Now));
        }

        public void ParseDataBlock(FlashByteArray data)
        {
            var buildTimeSeconds = data.ReadUnsignedInt();
            // The payload must hold at least 4 bytes. Example: 86400 gives a Date exactly one day
            // after the epoch, in UTC.
            Date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(buildTimeSeconds);
        }
    }
}
