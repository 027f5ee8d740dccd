namespace VelroLix.FlashRewrittenClassStructure
{
    /// <summary>The Flash client's bridge to the page (TMExternalInterface, or its stub when run locally).</summary>
    public interface ITMExternalInterface
    {
    }
}
