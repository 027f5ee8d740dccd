namespace VelroLix.FlashRewrittenClassStructure.net
{
    /// <summary>The types of a locations command's arguments in Protocol's tables, as CommandDataParser reads them.</summary>
    public enum CommandDataType
    {
        Byte,
        Short,
        Int,
        Uint,
        String,
        MapGetMapCells,
    }
}
