namespace VelroLix.FlashRewrittenClassStructure
{
    using FlashSubstitutes.flash.events;
    using io;

    // Converted from Flash ActionScript
    public partial class TMExternalInterfaceStub : FlashEventDispatcher, ITMExternalInterface
    {
    } 
} 
