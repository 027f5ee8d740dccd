/*
 * One recorded log entry: an Id, a Time offset compared against getTimer by LogPlayer, raw Data
 * bytes, and the IsOutput and IsSpecial flags that choose how it is replayed.
 */
namespace VelroLix.FlashRewrittenClassStructure.log
{
    using FlashSubstitutes.flash.utils;

    // Converted from Flash ActionScript
    public class LogPlayerItem
    {
        public int Id;

        public long Time;

        public FlashByteArray Data;

        public bool IsOutput;
        public bool IsSpecial;
        public void init() {}
    }
}
