namespace VelroLix.FlashRewrittenClassStructure
{
    /// <summary>The Flash client's resource manager, shared through TMResourceManager.instance.</summary>
    public interface ITMResourceManager
    {
    }
}
