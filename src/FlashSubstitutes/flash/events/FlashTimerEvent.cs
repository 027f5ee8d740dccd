/*
 * An event that adds only the timer type name constants.
 */
namespace FlashSubstitutes.flash.events
{
    public class FlashTimerEvent : FlashEvent
    {
        public const string Timer = "timer";
        public const string TimerComplete = "timerComplete";
    }
}
