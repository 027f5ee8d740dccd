namespace VelroLix.FlashRewrittenClassStructure.locations.statics
{
    /// <summary>A static object's access: from any cell, or from its access zone's cells.</summary>
    public enum StaticObjectAccessType : sbyte
    {
        All,
        Area,
    }
}
