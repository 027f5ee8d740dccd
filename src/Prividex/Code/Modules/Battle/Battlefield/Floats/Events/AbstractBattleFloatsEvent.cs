// instead of using unity events enum every time there was new 'event' added i've created classes
// where we assign wait IEnumerator to do the same thing we did previously at 'case' of some random event 
namespace Prividex.Code.Modules.Battle.Battlefield.Floats.Events
{
    using System.Collections;

    /// <summary>
    /// Base record for a battle popup event; the derived class names the event kind, and Processor
    /// holds the coroutine that plays it.
    /// </summary>
    internal abstract class AbstractBattleFloatsEvent
    {
        internal int      Order     { get; set; }
        internal IEnumerator Processor { get; set; }
        internal string   Separator { get; set; }
    }
}
