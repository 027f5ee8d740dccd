using FlashSubstitutes.flash.utils;

namespace VelroLix.FlashRewrittenClassStructure.locations.data
{
    /// <summary>The blocks of a location's .map file, by the id byte before each block's body.</summary>
    public enum DataBlockId : byte
    {
        BuildTime = 1,
        Surface,
        Objects,
        Transitions,
        Flags,
        Neighbours,
        Animations,
        Behaviour,
    }

    /// <summary>A .map block's reader, which LocationDataParser hands the body of the block with its id.</summary>
    public interface ILocationDataBlock
    {
        DataBlockId LocationDataBlockId { get; }

        void ParseDataBlock(FlashByteArray data);
    }

    /// <summary>A block that can also write its body again (saving a map).</summary>
    public interface ILocationDataBlockWritable : ILocationDataBlock
    {
        FlashByteArray CreateDataBlock();
    }

    /// <summary>One transition of the transitions block: its cell and where it leads.</summary>
    public struct TransitionStruct
    {
        public byte Id;
        public byte X;
        public byte Y;
        public uint DestLocationId;
        public byte DestX;
        public byte DestY;
    }
}
