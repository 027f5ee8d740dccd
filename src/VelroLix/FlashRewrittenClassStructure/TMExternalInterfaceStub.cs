namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes.flash.events;

    // Converted from Flash ActionScript
    public partial class TMExternalInterfaceStub : FlashEventDispatcher, ITMExternalInterface
    {
    } 
} 
