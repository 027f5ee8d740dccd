/*
 * An event dispatcher with nothing beyond what it inherits.
 */
using FlashSubstitutes.flash.events;


namespace FlashSubstitutes.flash.display
{
    public class FlashLoaderInfo : FlashEventDispatcher
    {
    }
}
